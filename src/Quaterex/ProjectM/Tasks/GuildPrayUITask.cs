/*
 * Drives the guild prayer screen through its network round trips. DoNetworkBeforeSetup puts the
 * prayer info in a static field that every instance shares. That info fills the view on the first
 * load and supplies the week's best until a prayer's answer replaces it. OnStart subscribes to the
 * pray, purchase and rank answers and OnStop removes them, so these answers reach the screen only
 * between start and stop. A prayer runs click, animation, request, answer, and then an icon reload
 * before the week's best is drawn again, with input blocked through each request.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The guild prayer: DoNetworkBeforeSetup fetches the prayer info before the caller goes on.
    /// The screen shows the prayers left and today's points, prays (after the prayer animation),
    /// buys more prayers for gold and shows the prayer ranking; back returns to the screen that
    /// opened it.
    /// </summary>
    public class GuildPrayUITask : UITaskBase
    {
        /// <summary>
        /// Static, so it outlives any one task. Each info answer sets it, and it is read when the
        /// layer first loads and when icons are gathered.
        /// </summary>
        private static GuildPrayInfoAck _lastPrayInfo;
        private Action _returnAction;
        /// <summary>
        /// The week's best from the latest prayer answer. When set, it takes precedence over the
        /// one in _lastPrayInfo. SetupForStart clears it, so a new start draws from the info answer
        /// again.
        /// </summary>
        private GuildPrayAck.BestPrayResultOfWeek _prayBest;

        public GuildPrayUITask() : base(typeof(GuildPrayUITask).Name)
        {
        }

        /// <summary>
        /// Asks the server for the prayer info; its answer (kept in GuildCtx) runs setup(srcTask).
        /// </summary>
        public static void DoNetworkBeforeSetup(UITaskBase srcTask, Action<UITaskBase> setup)
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // Declared null first so the lambda can refer to itself and unsubscribe on its first
            // call. Without that, every later info answer would run setup again.
            Action<GuildPrayInfoAck> onAck = null;
            onAck = ack =>
            {
                ctx.EventOnGuildPrayAck -= onAck;
                _lastPrayInfo = ack;
                setup(srcTask);
            };
            // The handler is subscribed before the request goes out.
            ctx.EventOnGuildPrayAck += onAck;
            ctx.OnGuildPrayInfoReq();
        }

        public void SetupForStart(Action returnAction)
        {
            _returnAction = returnAction;
            _prayBest = null;
        }

        private GuildPrayUIController _prayCtrl
        {
            get { return _uiCtrl as GuildPrayUIController; }
        }

        private static int PurchaseGold
        {
            // Read from the configurable constants on each use, so the cost shown in the purchase
            // box and the cost checked against gold come from the same entry.
            get { return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.GuildPrayCountPurchaseGold).Value; }
        }

        protected override bool OnStart()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventProcessGuildPrayAck += OnGuildPrayAck;
            ctx.EventGuildPrayCountPurchaseAck += OnGuildPrayCountPurchaseAck;
            ctx.EventOnGuildPrayRankListAck += OnGuildPrayRankListAck;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventProcessGuildPrayAck -= OnGuildPrayAck;
            ctx.EventGuildPrayCountPurchaseAck -= OnGuildPrayCountPurchaseAck;
            ctx.EventOnGuildPrayRankListAck -= OnGuildPrayRankListAck;
            base.OnStop();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("GuildPrayUIPrefab", ScreenLayerType.UI, ResourcePathHelper.GetResPath("GuildPrayUIPrefab"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// The icons of the martial arts in the week's best prayer.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // Uses the latest prayer's best, then the info answer's best, and otherwise an empty
            // list, which asks for no icons.
            List<int> kongfuList = _prayBest != null ? _prayBest.KongfuList
                : _lastPrayInfo != null && _lastPrayInfo.BestResult != null ? _lastPrayInfo.BestResult.KongfuList : new List<int>();
            foreach (int kongfuId in kongfuList)
            {
                string iconPath, itemName;
                bool isFragment = false;
                // Icons are added only for martial arts whose detail lookup succeeds. The
                // ContainsKey check stops a martial art listed twice from adding its path twice,
                // which Dictionary.Add would reject with an exception.
                if (PlayerContext.GetDetailFromItemIdAndType(ItemType.Kongfu, kongfuId, out iconPath, out itemName, ref isFragment) && !spriteDict.ContainsKey(iconPath))
                {
                    spriteDict.Add(iconPath, new SpriteInfo(iconPath));
                }
            }
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            // Always true, so the icons follow whichever best result is current after each prayer.
            return true;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            // Handlers are wired once per controller; a later load only refreshes the view.
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<GuildPrayUIController>(true)[0];
                _prayCtrl.EventOnBackButtonClick += OnBackButtonClick;
                _prayCtrl.EventOnMainScceneButtonClick += OnUIMainUIButtonClick;
                _prayCtrl.EventOnExplainButtonClick += OnExplainButtonClick;
                _prayCtrl.EventOnPrayButtonClick += OnPrayButtonClick;
                _prayCtrl.EventOnAniTimeOut += OnPrayAnimationEnd;
                _prayCtrl.EventOnBuyButtonClick += OnBuyButtonClick;
                _prayCtrl.EventOnRankingButtonClick += OnRankingButtonClick;
                _prayCtrl.GetPrayCountRoot.EventOnConfirmButtonClick += OnBuyConfirmButtonClick;
                _prayCtrl.GetPrayCountRoot.EventOnCancelButtonClick += _prayCtrl.GetPrayCountRoot.Hide;
                // Rank type buttons send the request directly, and its answer arrives through
                // OnGuildPrayRankListAck.
                _prayCtrl.ContributionRankingRoot.EventOnRankTypeButtonClick += GameClient.instance.playerContext.OnGuildPrayRankListReq;
                _prayCtrl.ContributionRankingRoot.EventOnCloseButtonClick += () => _prayCtrl.ContributionRankingRoot.gameObject.SetActive(false);
                // The result, ranking, purchase and explain panels start hidden.
                _prayCtrl.TodayKongFuRoot.gameObject.SetActive(false);
                _prayCtrl.ContributionRankingRoot.gameObject.SetActive(false);
                _prayCtrl.GetPrayCountRoot.Hide();
                _prayCtrl.InfoRoot.SetActive(false);
                // With no info answer stored, InitForStart is skipped and the counters are left
                // untouched.
                if (_lastPrayInfo != null)
                {
                    _prayCtrl.InitForStart(_lastPrayInfo);
                }
            }
            UpdateDynamicDataToView(_storedUpdateViewParam);
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            if (_prayBest != null)
            {
                _prayCtrl.WeekBestRoot.SetUpForStart(_prayBest, _spriteDict);
            }
            else if (_lastPrayInfo != null)
            {
                _prayCtrl.WeekBestRoot.SetUpForStart(_lastPrayInfo.BestResult, _spriteDict);
            }
        }

        private void OnBackButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // Pauses first. With no return action set, the screen is paused and nothing else
            // starts.
            Pause();
            if (_returnAction != null)
            {
                _returnAction();
            }
        }

        private void OnExplainButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            _prayCtrl.ShowGuildPrayInfo(!_prayCtrl.InfoRoot.activeSelf);
        }

        /// <summary>
        /// The prayer is sent when its animation ends.
        /// </summary>
        private void OnPrayButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // A count of zero or less gives a tip and starts no animation and no request.
            if (GameClient.instance.playerContext.GuildCtx.releasePrayBuyCount <= 0)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPray_NoCountLeft", "GuildPray_NoCountLeft").Value);
                return;
            }
            // Input stays blocked through the animation and the request; OnGuildPrayAck unblocks
            // it.
            BlockUIInput();
            _prayCtrl.ShownAllAni();
        }

        private void OnPrayAnimationEnd()
        {
            // The prayer request goes out only when the animation reports its timeout.
            GameClient.instance.playerContext.OnProcessGuildPrayReq();
        }

        private void OnGuildPrayAck(GuildPrayAck ack)
        {
            // Unblocked first, so a failed answer leaves the screen usable.
            UnblockUIInput();
            if (ack.Result != 0)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                return;
            }
            _prayCtrl.InitForStart(ack);
            _prayCtrl.TodayKongFuRoot.SetPrayResult(ack.KongfuList, ack.PrayPoint);
            // Stores the new best, then blocks input again while StartLoadDynamicRes reloads the
            // icons for its martial arts.
            _prayBest = ack.BestResult;
            BlockUIInput();
            StartLoadDynamicRes(OnDynamicResLoadFinished);
        }

        private void OnBuyButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            _prayCtrl.GetPrayCountRoot.Show(PurchaseGold);
        }

        private void OnBuyConfirmButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // The box hides before the gold check. With too little gold, CheckGold gets Resume as
            // its callback and no request is sent.
            _prayCtrl.GetPrayCountRoot.Hide();
            if (UITaskManager.CheckGold(PurchaseGold, this, () => Resume()))
            {
                // Stays blocked until the purchase answer arrives.
                BlockUIInput();
                GameClient.instance.playerContext.OnGuildPrayCountPurchaseReq();
            }
        }

        private void OnGuildPrayCountPurchaseAck(GuildPrayCountPurchaseAck ack)
        {
            UnblockUIInput();
            if (ack.Result != 0)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                return;
            }
            // Only the remaining-prayers label is updated from the answer.
            _prayCtrl.SetTodayParyNumberRemainLabel(ack.PrayCountLeft.ToString());
        }

        private void OnRankingButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // Passes true; the rank type buttons send the same request with their own argument.
            GameClient.instance.playerContext.OnGuildPrayRankListReq(true);
        }

        private void OnGuildPrayRankListAck(GuildPrayRankListAck ack)
        {
            // The answer to either request fills the ranking panel.
            _prayCtrl.ContributionRankingRoot.ShowRankList(ack.RankList);
        }
    }
}
