/*
 * Runs the tabbed activity screen, where each tab is one sub-activity: meals, recharge and
 * consumption rewards, time-limited gacha, monthly card, treasure hunt, the merchant, VIP profit
 * and a discount shop. Loading happens in stages. StartLoadLayerRes opens two layers. The Collect
 * methods gather atlases and prefab paths for the activities the player context reports as open.
 * OnDynamicResLoadFinished caches the prefabs, and OnLoadResComplete attaches the sub-UIs, wires
 * their events and renders. UpdateDynamicDataToViewImpl reconciles _mode with the open activities
 * before it refreshes the chosen tab. Most click handlers ignore input while blocked or not
 * running, send a net task with input blocked, unblock in onStop, then show the result or a tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Quaterex;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.CommonUtility;

namespace Quaterex.ProjectM.Tasks {
    /// <summary>
    /// Extends the base loading task. _uiLayer, _uiCtrl, _spriteDict, _isDynamicResLoaded and the
    /// input blocking calls are inherited, since they are not declared here. The overrides below
    /// fill in each loading and rendering hook for this screen.
    /// </summary>
    public class GameActivityUITask : UITaskBaseWithLoading {

        /// <summary>
        /// The tab the screen shows. It is set from outside through SetupForStartByCustomTabType,
        /// changed by tab clicks and the gacha confirm button, and forced back to Messhall by
        /// UpdateActivityModeAndButtons whenever it names the tab of an activity that is not open.
        /// </summary>
        GameActivityUIController.ActivityType _mode = GameActivityUIController.ActivityType.Messhall;
        /// <summary>
        /// One-shot request to re-lay out the tab grid. UpdateActivityModeAndButtons passes it to
        /// RepositionTabItemsGrid and then clears it, so one SetupForStartUpdateTabItem call
        /// affects only the next render.
        /// </summary>
        private bool _isNeedUpdateRepositionTabItems = false;
        /// <summary>
        /// True from OnStart until the first render after it. UpdateDynamicDataToViewImpl clears
        /// it, so the meal sound can play on a fresh start but not after a resume, a tab switch or
        /// a data refresh.
        /// </summary>
        private bool _updateViewForStart = false;
        /// <summary>
        /// Typed view of the inherited _uiCtrl. The getter uses as, so it returns null before
        /// OnLoadResComplete assigns it and also whenever _uiCtrl holds some other controller type.
        /// OnTick relies on that null check.
        /// </summary>
        protected GameActivityUIController _gameActivityUiCtrl {
            get { return _uiCtrl as GameActivityUIController; }
            set { _uiCtrl = value; }
        }

        /// <summary>
        /// Registers under its own type name. The same string, typeof(GameActivityUITask).Name, is
        /// what the restart callbacks below pass to StartUITask and what the user-guide lookups use
        /// as their location key.
        /// </summary>
        public GameActivityUITask() : base(typeof(GameActivityUITask).Name) {
        }

        /// <summary>
        /// Chooses the tab to open on. Callers use it inside StartUITask setup callbacks. If that
        /// activity has closed by render time, UpdateActivityModeAndButtons replaces the choice
        /// with Messhall.
        /// </summary>
        public void SetupForStartByCustomTabType(GameActivityUIController.ActivityType mode) {
            _mode = mode;
        }

        /// <summary>
        /// Asks the next render to reposition the tab grid once.
        /// </summary>
        public void SetupForStartUpdateTabItem() {
            _isNeedUpdateRepositionTabItems = true;
        }

        protected override bool OnStart() {
            Debug.Log("GameActivityUITask::OnStart");
            // Set before the base start runs, so the first render can tell it follows a start
            // rather than a resume.
            _updateViewForStart = true;
            return base.OnStart();
        }

        protected override void OnStop() {
            // The buy-count controller exists only after a discount purchase click, and the select
            // layer only after StartLoadLayerRes, hence the two null checks. Destroying the layer
            // pairs with FindOrCreateLayer, so a later start creates it again.
            if (_selectBuyUICtrl != null) {
                _selectBuyUICtrl.ClearContext();
            }
            if (_selectMultiItemUILayer != null) {
                SceneManager sm = SceneManager.instance;
                sm.DestroyLayer(_selectMultiItemUILayer);
            }
            Debug.Log("GameActivityUITask::OnStop");
            // Drops any pending user-guide actions, so a stale subscription cannot pause the guide
            // task after this screen has stopped. OnPause does the same.
            eventOnUserGuideEnd = null;
            base.OnStop();
        }

        protected override bool OnResume() {
            Debug.Log("GameActivityUITask::OnResume");
            // Clears a leftover draw-again request, so the next single gacha draw after returning
            // plays the normal reveal rather than the quick one.
            isAgain = false;
            return base.OnResume();
        }

        protected override void OnPause() {
            Debug.Log("GameActivityUITask::OnPause");
            eventOnUserGuideEnd = null;
            base.OnPause();
        }

        /// <summary>
        /// Cached sub-activity prefabs. Each stays null until OnDynamicResLoadFinished stores it.
        /// Once set, CollectAllOthersResPathForLoadDynamicRes stops requesting its path and
        /// OnLoadResComplete can attach it. The cache lasts as long as this task object.
        /// </summary>
        private GameObject _accumulatedRechargeUIPrefab = null;
        private GameObject _firstRechargeUIPrefab = null;
        private GameObject _timeLimitedRechargeUIPrefab = null;
        private GameObject _monthVIPUIPrefab = null;
        private GameObject _biaojuProfitUIPrefab = null;
        private GameObject _treasureHuntUIPrefab = null;
        private GameObject _fightPowerGiftUIPrefab = null;
        private GameObject _dailyRechargeUIPrefab = null;
        private GameObject _cumulativeConsumeUIPrefab = null;
        private GameObject _remindActivityUIPrefab = null;
        private GameObject _mysteryBussinessmanUIPrefab = null;
        private GameObject _vipProfitUIPrefab = null;
        private GameObject _shortTermRechargeUIPrefab = null;
        private GameObject _timeLimitedDiscountUIPrefab = null;

        /// <summary>
        /// Asset paths for the prefabs above. Each string is used twice: once to request the asset
        /// and once as the key into loadedAssets, so both uses must stay identical.
        /// </summary>
        private string _accumulatedRechargeUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityAccumulatedRechargeUIPrefab.prefab";
        private string _firstRechargeUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityFirstRechargeUIPrefab.prefab";
        private string _timeLimitedRechargeUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityTimeLimitedGachaUIPrefab.prefab";
        private string _monthVIPUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityMonthVIPUIPrefab.prefab";
        private string _biaojuProfitUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityBiaojuProfitUIPrefab.prefab";
        private string _treasureHuntUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityTreasureHuntUIPrefab.prefab";
        private string _fightPowerGiftUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityFightPowerGiftUIPrefab.prefab";
        private string _dailyRechargeUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityDailyRechargeUIPrefab.prefab";
        private string _cumulativeConsumeUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityCumulativeConsumeUIPrefab.prefab";
        private string _remindActivityUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityActivityRemindUIPrefab.prefab";
        private string _mysteryBussinessmanUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityMysteryBussinessmanUIPrefab.prefab";
        private string _vipProfitUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityVIPProfitUIPrefab.prefab";
        private string _shortTermRechargeUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityShortTermRechargeActiveUIPrefab.prefab";
        private string _timeLimitedDiscountUIPrefabPath = "Assets/ArtistAssets/Prefabs/UI/GameActivity/GameActivityTimeLimitedDiscountActiveUIPrefab.prefab";

        /// <summary>
        /// Discount purchase state: the item controller from the last purchase click and the count
        /// picked in the buy-count window. OnUpdateSelectBuyNumButtonClick keeps the count between
        /// 1 and the remaining cap or the affordable amount.
        /// </summary>
        private GameActivityTimeLimitedDiscountItemController currentDiscountItemUIController = null;
        private int selectBuyNum = 0;
        /// <summary>
        /// Second layer holding the buy-count window. It is loaded with the main layer, and a
        /// purchase click pushes it onto the scene stack. The confirm and cancel handlers remove
        /// it.
        /// </summary>
        private QuaterexScreenLayer _selectMultiItemUILayer = null;
        private SelectMultiItemFactoryController _selectUIFactoryCtrl = null;
        /// <summary>
        /// Single-draw results. The OnGachaClick callback fills them, and OnGetOneFinished
        /// completes them with atlases and shows them.
        /// </summary>
        private SpriteInfo getOneNormalSpriteInfo = null;
        private SpriteInfo getOneCutInSpriteInfo = null;
        private ClientCardInfo getOneCardInfo = null;
        /// <summary>
        /// Set by the draw-again button just before OnGachaClick. OnGetOneFinished reads and clears
        /// it to choose the quick reveal, and OnResume clears it too.
        /// </summary>
        private bool isAgain = false;
        /// <summary>
        /// Ten-draw results in server order, with their atlases keyed by atlas path so cards that
        /// share an atlas load it once. Both are cleared at the start of each successful draw.
        /// </summary>
        private List<ClientCardInfo> tenGetCardInfoList = new List<ClientCardInfo>();
        private Dictionary<string, SpriteInfo> _TLGCardListSpriteInfoDict = new Dictionary<string, SpriteInfo>();

        /// <summary>
        /// Final load step. It runs once the layers, prefabs and atlases are ready. It attaches the
        /// sub-UI of each open activity, pushes the layer and renders, and unblocks input only
        /// after that.
        /// </summary>
        protected override void OnLoadResComplete() {
            Debug.Log("GameActivityUITask::OnLoadResComplete");

            // ui controller
            if (_gameActivityUiCtrl == null) {
                // The search includes inactive children. The lookup and the event wiring below run
                // only while no controller is cached, so reloading dynamic resources does not
                // subscribe the handlers a second time. A layer without the controller throws.
                GameActivityUIController[] ctrls = _uiLayer.GetComponentsInChildren<GameActivityUIController>(true);
                if (ctrls.Length == 0) {
                    throw new Exception("GameActivityUIController can not find");
                }
                _gameActivityUiCtrl = ctrls[0];
                _gameActivityUiCtrl.EventOnButtonMainSceneClick += this.OnUIMainUIButtonClick;
                _gameActivityUiCtrl.EventOnActivityTabItemClick += this.OnActivityTabItemClick;
                _gameActivityUiCtrl.MesshallUICtrl.EventOnButtonHaveLunchClick += this.OnHaveLunchButtonClick;
                _gameActivityUiCtrl.MesshallUICtrl.EventOnButtonHaveSupperClick += this.OnHaveSupperButtonClick;
                _gameActivityUiCtrl.MysteryBussinessmanIntoUICtrl.EventOnIntoButtonClick += this.OnMysteryBussinessmanIntoButtonClick;
                _gameActivityUiCtrl.MysteryBussinessmanIntoUICtrl.EventOnCloseButtonClick += this.OnMysteryBussinessmanIntoCloseButtonClick;
            }

            //sub activity
            PlayerContext ctx = GameClient.instance.playerContext;

            // Each sub-activity block uses the same condition as its entries in
            // CollectAllOthersResPathForLoadDynamicRes and OnDynamicResLoadFinished, so the prefab
            // passed here was requested and cached under the same test. The null check on the
            // sub-controller keeps a reload from attaching a duplicate. Changing one condition
            // means changing all three.
            if (ctx.RechargeActivityCtx.CurrentActivityId != 0 &&
                _gameActivityUiCtrl.AccumulatedRechargeUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_accumulatedRechargeUIPrefab, "GameActivityAccumulatedRechargeUIController");
                _gameActivityUiCtrl.AccumulatedRechargeUICtrl.EventOnButtonGoToRechargeClick += this.OnGoToRechargeButtonClick;
                _gameActivityUiCtrl.AccumulatedRechargeUICtrl.EventOnAccumulatedRechargeRewardItemClick += this.OnAccumulatedRechargeItemSpriteClick;
                _gameActivityUiCtrl.AccumulatedRechargeUICtrl.EventOnButtonGetRewardClick += this.OnAccumulatedRechargeRewardButtonClick;
            }

            // Attached only while TotalRechargeNum is zero, so once any recharge is recorded the
            // block is skipped. UpdateActivityModeAndButtons disables the tab separately.
            if (ctx.RechargeActivityCtx.TotalRechargeNum == 0 && 
                _gameActivityUiCtrl.FirstRechargeUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_firstRechargeUIPrefab, "GameActivityFirstRechargeUIController");
                _gameActivityUiCtrl.FirstRechargeUICtrl.EventOnButtonGoToRechargeClick += this.OnGoToRechargeButtonClick;
                _gameActivityUiCtrl.FirstRechargeUICtrl.EventOnFirstRechargeBonusItemClick += this.OnFirstRechargeBonusItemClick;
            }

            // The gacha sub-UI takes six click events. It also takes a score-box handler, which is
            // registered through a method rather than an event.
            if (ctx.IsTimeLimitedGachaOpen &&
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_timeLimitedRechargeUIPrefab, "GameActivityTimeLimitedGachaUIController");
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.EventOnSuperRareGachaOneGetButtonClick += this.OnSuperRareGachaOneGetButtonClick;
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.EventOnSuperRareGachaTenGetButtonClick += this.OnSuperRareGachaTenGetButtonClick;
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.EventOnOneGetAgainButtonClick += this.OnSuperRareGachaGetAgainButtonClick;
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.EventOnGachaGetConfirmClick += this.OnTimeLimitedGachaGetConfirmButtonClick;
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.EventOnSuperCardSpriteClick += this.OnSuperCardSpriteClick;
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.EventOnTLGRefreshButtonClick += this.OnTLGRefreshButtonClick;
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.RegScoreBonusBoxItemClickEvent(OnTLGScoreRewardBoxItemClick);
            }

            // The MonthVIP and BiaojuProfit sub-UIs have no activity condition, so both are
            // attached on the first load regardless of player state.
            if(_gameActivityUiCtrl.MonthVIPUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_monthVIPUIPrefab, "GameActivityMonthVIPUIController");
                _gameActivityUiCtrl.MonthVIPUICtrl.EventOnMonthVIPGetBonus += this.OnMonthVIPGetBonus;
                _gameActivityUiCtrl.MonthVIPUICtrl.EventOnButtonGoToRechargeClick += this.OnGoToRechargeButtonClick;
            }

            if (null == _gameActivityUiCtrl.BiaojuProfitUICtrl) {
                _gameActivityUiCtrl.AttachSubActivityUI(_biaojuProfitUIPrefab, "GameActivityBiaoJuProfitUIController");
                _gameActivityUiCtrl.BiaojuProfitUICtrl.EventOnBiaoJuProfitGetItemAction += this.OnProfitGetItemButtonClick;
            }

            if (ctx.IsTreasureHuntActive() &&
                _gameActivityUiCtrl.TreasureHuntUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_treasureHuntUIPrefab, "GameActivityTreasureHuntUIController");
                _gameActivityUiCtrl.TreasureHuntUICtrl.eventOnBeginButtonClick += this.OnBeginTreasureHuntButtonClick;
                _gameActivityUiCtrl.TreasureHuntUICtrl.eventOnRewardItemClick += this.OnTreasureHuntRewardItemClick;
            }

            if (ctx.IsOpenFightPowerGift &&
                _gameActivityUiCtrl.FightPowerGiftUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_fightPowerGiftUIPrefab, "GameActivityFightPowerGiftUIController");
                _gameActivityUiCtrl.FightPowerGiftUICtrl.EventOnFightPowerGiftButtonClick += this.OnFightPowerGiftButtonClick;
                _gameActivityUiCtrl.FightPowerGiftUICtrl.EventOnFightPowerGiftItemSpriteClick += this.OnFightPowerGiftItemSpriteClick;
            }

            if (ctx.IsOpenDailyRechargeReward() &&
                _gameActivityUiCtrl.DailyRechargeUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_dailyRechargeUIPrefab, "GameActivityDailyRechargeUIController");
                _gameActivityUiCtrl.DailyRechargeUICtrl.EventOnDailyRechargeRewardButtonClick += this.OnDailyRechargeRewardButtonClick;
                _gameActivityUiCtrl.DailyRechargeUICtrl.EventOnDailyRechargeRewardItemSpriteClick += this.OnDailyRechargeItemSpriteClick;
                _gameActivityUiCtrl.DailyRechargeUICtrl.EventOnGoToRechargeButtonClick += this.OnGoToRechargeButtonClick;
            }

            if (ctx.IsConsumeActivityOpen() &&
                _gameActivityUiCtrl.CumulativeConsumeUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_cumulativeConsumeUIPrefab, "GameActivityCumulativeConsumeUIController");
                _gameActivityUiCtrl.CumulativeConsumeUICtrl.EventOnButtonGetRewardClick += this.OnCumulativeConsumeRewardButtonClick;
                _gameActivityUiCtrl.CumulativeConsumeUICtrl.EventOnCumulativeConsumeRewardItemClick += this.OnCumulativeConsumeItemSpriteClick;
                _gameActivityUiCtrl.CumulativeConsumeUICtrl.EventOnButtonGoToRechargeClick += this.OnGoToRechargeButtonClick;
            }

            if(ctx.IsRemindActivityOpen() && 
                _gameActivityUiCtrl.RemindActivityUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_remindActivityUIPrefab,"GameActivityActivityRemindUIController");
                _gameActivityUiCtrl.RemindActivityUICtrl.EventOnGoButtonClick += this.OnRemindActivityButtonClick;
            }

            // The arrival card's events were wired together with the main controller. Only the
            // shop-entry and forever-summon buttons are wired here.
            if(ctx.isOpenMysteryBussiness() && _gameActivityUiCtrl.MysteryBussinessmanUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_mysteryBussinessmanUIPrefab, "GameActivityMysteryBussinessmanUIController");
                _gameActivityUiCtrl.MysteryBussinessmanUICtrl.EventOnEnterButtonClick += MysteryBussinessmanUICtrl_EventOnEnterButtonClick;
                _gameActivityUiCtrl.MysteryBussinessmanUICtrl.EventOnForeverButtonClick += MysteryBussinessmanUICtrl_EventOnForeverButtonClick;
            }

            if (ctx.IsOpenVIPProfit() && _gameActivityUiCtrl.VIPProfitUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_vipProfitUIPrefab, "GameActivityVIPProfitGiftUIController");
                _gameActivityUiCtrl.VIPProfitUICtrl.eventOnVIPProfitFunctionBuyButtonClick += this.OnVIPProfitFunctionBuyButtonClick;
                _gameActivityUiCtrl.VIPProfitUICtrl.eventOnGItemMsgConfirmButtonClick += this.OnGItemMsgConfirmButtonClick;
                _gameActivityUiCtrl.VIPProfitUICtrl.eventOnRechargeButtonClick += this.OnGoToRechargeButtonClick;
            }

            // Short-term recharge is gated like accumulated recharge: on a non-zero
            // CurrentActivityId in its own context.
            if (ctx.ShortTermRechargeActivityCtx.CurrentActivityId != 0 &&
                _gameActivityUiCtrl.ShortTermRechargeUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_shortTermRechargeUIPrefab, "GameActivityShortTermRechargeUIController");
                _gameActivityUiCtrl.ShortTermRechargeUICtrl.EventOnButtonGoToRechargeClick += this.OnGoToRechargeButtonClick;
                _gameActivityUiCtrl.ShortTermRechargeUICtrl.EventOnShortTermRechargeRewardItemClick += this.OnShortTermRechargeItemSpriteClick;
                _gameActivityUiCtrl.ShortTermRechargeUICtrl.EventOnButtonGetRewardClick += this.OnShortTermRechargeRewardButtonClick;
            }

            if (ctx.IsTimeLimitedDiscountActivityOpen() &&
                _gameActivityUiCtrl.TimeLimitedDiscountUICtrl == null) {
                _gameActivityUiCtrl.AttachSubActivityUI(_timeLimitedDiscountUIPrefab, "GameActivityTimeLimitedDiscountUIController");
                _gameActivityUiCtrl.TimeLimitedDiscountUICtrl.EventOnTimeLimitedDiscountItemPurchaseButtonClick += this.OnTimeLimitedDiscountItemPurchaseButtonClick;
                _gameActivityUiCtrl.TimeLimitedDiscountUICtrl.EventOnTimeLimitedDiscountItemSpirteClick += this.OnTimeLimitedDiscountItemSpirteClick;
            }

            //Select num ui layer
            if (ctx.IsTimeLimitedDiscountActivityOpen() && _selectUIFactoryCtrl == null) {
                // The buy-count controller is looked up only while the discount activity is open,
                // since only discount purchases use it. The layer itself is loaded either way. A
                // layer without the controller throws.
                SelectMultiItemFactoryController[] controllers = _selectMultiItemUILayer.GetComponentsInChildren<SelectMultiItemFactoryController>(true);
                if (controllers.Length == 0) {
                    throw new Exception("SelectMultiItemFactoryController can not find");
                }
                _selectUIFactoryCtrl = controllers[0];
            }

            // GetDepthInStack returns -1 when the layer is not on the stack. The check keeps a
            // reload from pushing the layer twice.
            if (SceneManager.instance.GetDepthInStack(_uiLayer) == -1) {
                SceneManager.instance.PushStack(_uiLayer);//把背景推到堆栈里
            }

            // Rendering runs before UnblockUIInput, so no click lands on a half-filled view.
            UpdateDynamicDataToView();

            UnblockUIInput();
        }

        /// <summary>
        /// Both layers report to the same handler. CheckLoadResComplete requires both, so loading
        /// completes only after the main layer and the buy-count layer have each loaded.
        /// </summary>
        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished) {
            SceneManager sm = SceneManager.instance;
            _uiLayer = sm.FindOrCreateLayer("GameActivityUI", ScreenLayerType.UI, new string[] { ResourcePathHelper.GetResPath("GameActivityUI") });
            _uiLayer.events += OnLayerLoadFinished;
            _selectMultiItemUILayer = sm.FindOrCreateLayer("SelectItemNumPrefab", ScreenLayerType.UI, new string[] { ResourcePathHelper.GetResPath("SelectItemNumPrefab") });
            _selectMultiItemUILayer.events += OnLayerLoadFinished;
        }

        protected override void OnLayerLoadFinished(string layerName,string eventName,string param) {
            Debug.Log("GameActivityUITask::OnLayerLoadFinished");
            // The buy-count layer's subscription is removed once that layer reports LoadOk while
            // the task is not stopped. The main layer keeps its subscription. Every event still
            // reaches the base handler.
            if (layerName == _selectMultiItemUILayer.name && eventName == ScreenLayerEvent.LoadOk && this.state != TaskState.Stopped) {
                _selectMultiItemUILayer.events -= this.OnLayerLoadFinished;
            }
            base.OnLayerLoadFinished(layerName, eventName, param);
        }

        protected override bool CheckLoadResComplete() {
            // Completion needs all three: both layers loaded and the inherited dynamic-resource
            // flag set.
            return _uiLayer.isLoaded && _selectMultiItemUILayer.isLoaded && _isDynamicResLoaded;
        }

        protected override bool IsNeedReloadDynamicRes() {
            // Returns true unconditionally. The null checks in
            // CollectAllOthersResPathForLoadDynamicRes keep an already cached prefab from being
            // requested again.
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache() {
            // Returns false, and UpdateDynamicDataCacheImpl is empty. This screen keeps no data
            // cache of its own and reads the player context when it renders.
            return false;
        }

        protected override void UpdateDynamicDataCacheImpl() {

        }

        /// <summary>
        /// Fills spriteDict with one SpriteInfo for each atlas the visible rewards need. Each
        /// section is gated like its sub-UI and skips items whose helper returns no atlas. Each add
        /// checks ContainsKey because Dictionary.Add throws on a duplicate key. Example: three
        /// rewards in one atlas and one in another give two entries.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict) {
            // 首充
            PlayerContext currCtx = GameClient.instance.playerContext;
            if (currCtx.RechargeActivityCtx.TotalRechargeNum == 0) {
                IEnumerable<KeyValuePair<int, ConfFirstRechargeGiftBox>> configs = LogicDataHelper.ConfigDataLoader.GetFirstRechargeGfitBoxMap();
                foreach (KeyValuePair<int, ConfFirstRechargeGiftBox> kvp in configs) {
                    string _spriteAtlasCachedIndex_ = null;
                    string _spriteName_ = null;
                    bool _isShowCount_ = false;
                    // Only the atlas index is used here. The sprite name and show-count outputs
                    // are discarded.
                    PlayerContext.GetDetailFromItemIdAndType(kvp.Value.ItemType, (int)kvp.Value.ItemId, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);

                    if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                        continue;

                    if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                        spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                    }
                }
            }

            // 累充
            if (currCtx.RechargeActivityCtx.CurrentActivityId != 0) {
                // Walks every gift box of the running accumulated-recharge activity and every drop
                // item inside each box.
                foreach (RechargeActiveInfoAck.GiftBoxInfo giftBoxInfo in currCtx.RechargeActivityCtx.ActiveGiftBoxInfoList) {
                    for (int i = 0; i < giftBoxInfo.BoxContent.Count; i++) {
                        ProDropItemInfo dropInfo = giftBoxInfo.BoxContent[i];

                        string _spriteAtlasCachedIndex_ = null;
                        string _spriteName_ = null;
                        bool _isShowCount_ = false;
                        PlayerContext.GetDetailFromDropItemInfo(dropInfo, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);

                        if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                            continue;

                        if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                            spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                        }
                    }
                }
            }

            //限时扭蛋
            if (currCtx.IsTimeLimitedGachaOpen) {
                // Gacha cards are keyed by NormalPicRes, the card picture resource, rather than by
                // an atlas index from the drop-item helper.
                List<int> confCardIdList = currCtx.TimeLimitedGachaCardList;
                foreach (int cardInfoId in confCardIdList) {
                    ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(cardInfoId);
                    ConfCardPictureInfo picInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId);

                    SpriteInfo spriteInfo = new SpriteInfo(picInfo.NormalPicRes);
                    if (!spriteDict.ContainsKey(picInfo.NormalPicRes)) {
                        spriteDict.Add(picInfo.NormalPicRes, spriteInfo);
                    }
                }
            }

            // 月卡
            List<ProDropItemInfo> currDropItemInfoList = currCtx.MonthVIPDailyBonus;
            // Monthly card bonus icons are gathered with no activity condition, matching that
            // tab's unconditional attach.
            foreach (ProDropItemInfo currDropItemInfo in currDropItemInfoList) {
                string _spriteAtlasCachedIndex_ = null;
                string _spriteName_ = null;
                bool _isShowCount_ = false;
                PlayerContext.GetDetailFromDropItemInfo(currDropItemInfo, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);

                if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                    continue;

                if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                    spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                }
            }

            // 寻宝
            if (!string.IsNullOrEmpty(currCtx.treasureHuntContext.RewardItemIconPath) &&
                !spriteDict.ContainsKey(currCtx.treasureHuntContext.RewardItemIconPath)) {
                // The treasure-hunt icon is added whenever the context holds a non-empty path,
                // independent of IsTreasureHuntActive.
                spriteDict.Add(currCtx.treasureHuntContext.RewardItemIconPath, new SpriteInfo(currCtx.treasureHuntContext.RewardItemIconPath));
            }

            //战力礼包
            if (currCtx.IsOpenFightPowerGift) {
                // Fight power gifts keep their contents in the config static box. The lookup
                // therefore goes by item type and id, not by drop item info.
                List<PlayerContext.FightPowerGiftInfo> fightPowerGiftInfoList = currCtx.FightPowerGiftInfoList;
                foreach (PlayerContext.FightPowerGiftInfo tmpInfo in fightPowerGiftInfoList) {
                    List<StaticBoxContent> giftList = tmpInfo.ConfStaticBox.Content;
                    foreach (StaticBoxContent boxContent in giftList) {
                        string _spriteAtlasCachedIndex_ = null;
                        string _spriteName_ = null;
                        bool _isShowCount_ = false;
                        PlayerContext.GetDetailFromItemIdAndType(boxContent.Type, boxContent.Id, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);

                        if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                            continue;

                        if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                            spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                        }
                    }
                }
            }

            // 每日充值
            if (currCtx.IsOpenDailyRechargeReward()) {
                // Same collection pattern as accumulated recharge, over the daily recharge reward
                // boxes and their GiftContent lists.
                foreach (DailyRechargeActiveInfoAck.GiftInfo giftBoxInfo in currCtx.DailyRechargeActivityCtx.ActivityRewardBoxInfoList) {
                    for (int i = 0; i < giftBoxInfo.GiftContent.Count; i++) {
                        ProDropItemInfo dropInfo = giftBoxInfo.GiftContent[i];

                        string _spriteAtlasCachedIndex_ = null;
                        string _spriteName_ = null;
                        bool _isShowCount_ = false;
                        PlayerContext.GetDetailFromDropItemInfo(dropInfo, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);

                        if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                            continue;
                        if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                            spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                        }
                    }
                }
            }

            //累计消费
            if (currCtx.IsConsumeActivityOpen()) {
                // Same pattern again, over the cumulative consumption gift boxes.
                foreach (ConsumeActiveInfoAck.GiftInfo giftBoxInfo in currCtx.ConsumeActivityCtx.ActivityGiftBoxInfoList) {
                    for (int i = 0; i < giftBoxInfo.GiftContent.Count;i++ ) {
                        ProDropItemInfo dropInfo = giftBoxInfo.GiftContent[i];

                        string _spriteAtlasCachedIndex_ = null;
                        string _spriteName_ = null;
                        bool _isShowCount_ = false;
                        PlayerContext.GetDetailFromDropItemInfo(dropInfo, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);

                        if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                            continue;
                        if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                            spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                        }
                    }
                }
            }

            //神秘商人
            if(currCtx.isOpenMysteryBussiness()) {
                // Shop items shown by the merchant come from the merchant context. The arrival
                // card's pictures are collected below, so ShowMysteryBussinessmanIntoOnArrival
                // finds them in _spriteDict.
                List<ProDropItemInfo> dropInfoList = GameClient.instance.playerContext.MysteryBussinessmanCtx.ShowItemList;
                foreach(ProDropItemInfo dropInfo in dropInfoList) {
                    string _spriteAtlasCachedIndex_ = null;
                    string _spriteName_ = null;
                    bool _isShowCount_ = false;
                    PlayerContext.GetDetailFromDropItemInfo(dropInfo, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);
                    if(string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                        continue;
                    if(!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                        spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                    }
                }
                // The arrival card's pictures, keyed by icon as the card reads them.
                foreach (int cardId in currCtx.MysteryBussinessmanCtx.ShowCardIDList) {
                    string iconRes, cardName;
                    PlayerContext.GetDetailIconPicFromCardID(cardId, out iconRes, out cardName);
                    if (!spriteDict.ContainsKey(iconRes)) {
                        spriteDict.Add(iconRes, new SpriteInfo(iconRes));
                    }
                }
            }

            //vip特权
            if (currCtx.IsOpenVIPProfit()) {
                // Each VIP profit gift holds one drop item. The list is first flattened, then
                // resolved like the other drop items.
                List<ProDropItemInfo> itemInfoList = new List<ProDropItemInfo>();
                List<VIPProfitProfitInfoAck.GiftInfo> giftInfoList = GameClient.instance.playerContext.VIPProfitGiftList;
                foreach (VIPProfitProfitInfoAck.GiftInfo info in giftInfoList) {
                    itemInfoList.Add(info.GiftContent);
                }

                foreach (ProDropItemInfo dropInfo in itemInfoList) {
                    string _spriteAtlasCachedIndex_ = null;
                    string _spriteName_ = null;
                    bool _isShowCount_ = false;
                    PlayerContext.GetDetailFromDropItemInfo(dropInfo, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);
                    if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                        continue;
                    if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                        spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                    }
                }
            }

            // Short-term recharge boxes, gated on a non-zero activity id like their sub-UI.
            if (currCtx.ShortTermRechargeActivityCtx.CurrentActivityId != 0) {
                foreach (ShortTermRechargeActiveInfoAck.GiftBoxInfo giftBoxInfo in currCtx.ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList) {
                    for (int i = 0; i < giftBoxInfo.BoxContent.Count; i++) {
                        ProDropItemInfo dropInfo = giftBoxInfo.BoxContent[i];

                        string _spriteAtlasCachedIndex_ = null;
                        string _spriteName_ = null;
                        bool _isShowCount_ = false;
                        PlayerContext.GetDetailFromDropItemInfo(dropInfo, out _spriteAtlasCachedIndex_, out _spriteName_, ref _isShowCount_);

                        if (string.IsNullOrEmpty(_spriteAtlasCachedIndex_))
                            continue;

                        if (!spriteDict.ContainsKey(_spriteAtlasCachedIndex_)) {
                            spriteDict.Add(_spriteAtlasCachedIndex_, new SpriteInfo(_spriteAtlasCachedIndex_));
                        }
                    }
                }
            }

            if (currCtx.IsTimeLimitedDiscountActivityOpen()) {
                foreach (ClientMallItemInfo itemInfo in currCtx.DiscountItemList) {
                    // Discount items already carry an icon resource, which is used directly as the
                    // key. Items with an empty icon are skipped.
                    if (!string.IsNullOrEmpty(itemInfo.IconRes) &&
                        !spriteDict.ContainsKey(itemInfo.IconRes)) {
                        spriteDict.Add(itemInfo.IconRes, new SpriteInfo(itemInfo.IconRes));
                    }
                }
            }
                
        }

        /// <summary>
        /// Adds a prefab path only when its activity is open and the prefab is not cached yet, so a
        /// later pass asks for nothing already held. The MonthVIP and BiaojuProfit paths are
        /// requested until cached, regardless of activity state.
        /// </summary>
        protected override void CollectAllOthersResPathForLoadDynamicRes(HashSet<string> resPaths) {
            PlayerContext currCtx = GameClient.instance.playerContext;

            if (currCtx.RechargeActivityCtx.CurrentActivityId != 0 &&
                _accumulatedRechargeUIPrefab == null &&
                !resPaths.Contains(_accumulatedRechargeUIPrefabPath)) {
                resPaths.Add(_accumulatedRechargeUIPrefabPath);
            }

            if (currCtx.RechargeActivityCtx.TotalRechargeNum == 0 &&
                _firstRechargeUIPrefab == null &&
                !resPaths.Contains(_firstRechargeUIPrefabPath)) {
                resPaths.Add(_firstRechargeUIPrefabPath);
            }

            if (currCtx.IsTimeLimitedGachaOpen &&
                _timeLimitedRechargeUIPrefab == null &&
                !resPaths.Contains(_timeLimitedRechargeUIPrefabPath)) {
                resPaths.Add(_timeLimitedRechargeUIPrefabPath);
            }

            if (_monthVIPUIPrefab == null &&
                !resPaths.Contains(_monthVIPUIPrefabPath)) {
                resPaths.Add(_monthVIPUIPrefabPath);
            }

            if (null == _biaojuProfitUIPrefab && !resPaths.Contains(_biaojuProfitUIPrefabPath)) {
                resPaths.Add(_biaojuProfitUIPrefabPath);
            }

            if (currCtx.IsTreasureHuntActive() &&
                _treasureHuntUIPrefab == null &&
                !resPaths.Contains(_treasureHuntUIPrefabPath)) {
                resPaths.Add(_treasureHuntUIPrefabPath);
            }

            if (currCtx.IsOpenFightPowerGift &&
                _fightPowerGiftUIPrefab == null &&
                !resPaths.Contains(_fightPowerGiftUIPrefabPath)) {
                resPaths.Add(_fightPowerGiftUIPrefabPath);
            }

            if (currCtx.IsOpenDailyRechargeReward() &&
                _dailyRechargeUIPrefab == null &&
                !resPaths.Contains(_dailyRechargeUIPrefabPath)) {
                resPaths.Add(_dailyRechargeUIPrefabPath);
            }

            if (currCtx.IsConsumeActivityOpen() &&
                _cumulativeConsumeUIPrefab == null &&
                !resPaths.Contains(_cumulativeConsumeUIPrefabPath)) {
                resPaths.Add(_cumulativeConsumeUIPrefabPath);
            }

            if(currCtx.IsRemindActivityOpen() &&
                _remindActivityUIPrefab == null &&
                !resPaths.Contains(_remindActivityUIPrefabPath)) {
                resPaths.Add(_remindActivityUIPrefabPath);
            }

            if(currCtx.isOpenMysteryBussiness() &&
                null == _mysteryBussinessmanUIPrefab && !resPaths.Contains(_mysteryBussinessmanUIPrefabPath)) {
                resPaths.Add(_mysteryBussinessmanUIPrefabPath);
            }

            if (currCtx.IsOpenVIPProfit() &&
                    null == _vipProfitUIPrefab && !resPaths.Contains(_vipProfitUIPrefabPath)) {
                resPaths.Add(_vipProfitUIPrefabPath);
            }

            if (currCtx.ShortTermRechargeActivityCtx.CurrentActivityId != 0 &&
                _shortTermRechargeUIPrefab == null &&
                !resPaths.Contains(_shortTermRechargeUIPrefabPath)) {
                resPaths.Add(_shortTermRechargeUIPrefabPath);
            }

            if (currCtx.IsTimeLimitedDiscountActivityOpen() &&
                _timeLimitedDiscountUIPrefab == null &&
                !resPaths.Contains(_timeLimitedDiscountUIPrefabPath)) {
                resPaths.Add(_timeLimitedDiscountUIPrefabPath);
            }

        }

        protected override void OnDynamicResLoadFinished(Core.Task task) {
            // Only a LoadAssetsTask carries loadedAssets. Any other task is logged, and the method
            // returns without calling the base handler.
            LoadAssetsTask comp = task as LoadAssetsTask;
            if (comp == null) {
                Debug.LogError("Unexpected task.");
                return;
            }
            PlayerContext currCtx = GameClient.instance.playerContext;

            // Each block below repeats the request condition from
            // CollectAllOthersResPathForLoadDynamicRes, so it reads back exactly the paths
            // requested in this pass.
            if (currCtx.RechargeActivityCtx.CurrentActivityId != 0 && _accumulatedRechargeUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_accumulatedRechargeUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _accumulatedRechargeUIPrefabPath);
                }
                // In this block and the next, the cast runs even after a failed lookup. obj is
                // then null, the field stays null, and the path is requested again on the next
                // load.
                _accumulatedRechargeUIPrefab = obj as GameObject;
            }

            // short term recharge
            if(currCtx.ShortTermRechargeActivityCtx.CurrentActivityId != 0 && _shortTermRechargeUIPrefab == null)
            {
                UnityEngine.Object obj = null;
                if(!comp.loadedAssets.TryGetValue(_shortTermRechargeUIPrefabPath,out obj)) {
                    Debug.LogError("can not load res " + _shortTermRechargeUIPrefabPath);
                }
                _shortTermRechargeUIPrefab = obj as GameObject;
            }

            // From here on a field is assigned only when the lookup succeeds. A failure is logged,
            // and the field stays null for the next pass.
            if (currCtx.RechargeActivityCtx.TotalRechargeNum == 0 && _firstRechargeUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_firstRechargeUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _firstRechargeUIPrefabPath);
                } else {
                    _firstRechargeUIPrefab = obj as GameObject;
                }
            }

            if (currCtx.IsTimeLimitedGachaOpen && _timeLimitedRechargeUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_timeLimitedRechargeUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _timeLimitedRechargeUIPrefabPath);
                } else {
                    _timeLimitedRechargeUIPrefab = obj as GameObject;
                }
            }

            //月卡
            if (_monthVIPUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_monthVIPUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _monthVIPUIPrefabPath);
                } else {
                    _monthVIPUIPrefab = obj as GameObject;
                }
            }

            //涨富演习
            if (null == _biaojuProfitUIPrefab) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_biaojuProfitUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _biaojuProfitUIPrefabPath);
                } else {
                    _biaojuProfitUIPrefab = obj as GameObject;
                }
            }

            //寻宝
            if (currCtx.IsTreasureHuntActive() && _treasureHuntUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_treasureHuntUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _treasureHuntUIPrefabPath);
                } else {
                    _treasureHuntUIPrefab = obj as GameObject;
                }
            }

            //战力礼包
            if (currCtx.IsOpenFightPowerGift && _fightPowerGiftUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_fightPowerGiftUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _fightPowerGiftUIPrefabPath);
                } else {
                    _fightPowerGiftUIPrefab = obj as GameObject;
                }
            }

            //每日充值
            if (currCtx.IsOpenDailyRechargeReward() && _dailyRechargeUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_dailyRechargeUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _dailyRechargeUIPrefabPath);
                } else {
                    _dailyRechargeUIPrefab = obj as GameObject;
                }
            }

            //累计消费
            if (currCtx.IsConsumeActivityOpen() && _cumulativeConsumeUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_cumulativeConsumeUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _cumulativeConsumeUIPrefabPath);
                } else {
                    _cumulativeConsumeUIPrefab = obj as GameObject;
                }
            }

            //活动提醒  
            if(currCtx.IsRemindActivityOpen() && _remindActivityUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_remindActivityUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _remindActivityUIPrefabPath);
                } else {
                    _remindActivityUIPrefab = obj as GameObject;
                }
            }

            //神秘商人
            if(currCtx.isOpenMysteryBussiness()&&null == _mysteryBussinessmanUIPrefab) {
                UnityEngine.Object obj = null;
                if(!comp.loadedAssets.TryGetValue(_mysteryBussinessmanUIPrefabPath,out obj)) {
                    Debug.LogError("can not load res " + _mysteryBussinessmanUIPrefabPath);
                } else {
                    _mysteryBussinessmanUIPrefab = obj as GameObject;
                }
            }

            //VIP特权
            if (currCtx.IsOpenVIPProfit() && null == _vipProfitUIPrefab) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_vipProfitUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _vipProfitUIPrefabPath);
                } else {
                    _vipProfitUIPrefab = obj as GameObject;
                }
            }

            // time limited discount
            if (currCtx.IsTimeLimitedDiscountActivityOpen() && _timeLimitedDiscountUIPrefab == null) {
                UnityEngine.Object obj = null;
                if (!comp.loadedAssets.TryGetValue(_timeLimitedDiscountUIPrefabPath, out obj)) {
                    Debug.LogError("can not load res " + _timeLimitedDiscountUIPrefabPath);
                } else {
                    _timeLimitedDiscountUIPrefab = obj as GameObject;
                }
            }

            // The base call comes last, after every prefab requested in this pass has been stored.
            base.OnDynamicResLoadFinished(task);
        }

        /// <summary>
        /// Renders the current tab in a fixed order. Tab enabling may reset _mode. The controller
        /// then switches to the resulting mode, and the tab's sub-UI is refreshed from the player
        /// context and the loaded sprites. Tags are updated next, and the start sound and the
        /// loading-activated user guide are handled last.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "") {
            // Must run before SwitchMode, because it moves _mode back to Messhall when the
            // selected activity has closed.
            UpdateActivityModeAndButtons();

            if (_gameActivityUiCtrl.CurrMode != _mode) {
                _gameActivityUiCtrl.SwitchMode(_mode);
            }
            PlayerContext playerContext = GameClient.instance.playerContext;
            switch (_mode) {
                case GameActivityUIController.ActivityType.Messhall: {
                        // The Messhall tab tag follows HasNewTag_Messhall before the meal info is
                        // redrawn.
                        _gameActivityUiCtrl.MesshallTabItem.ShowNewEventTag(playerContext.HasNewTag_Messhall());
                        _gameActivityUiCtrl.MesshallUICtrl.UpdateMesshallInfo();
                        break;
                    }
                case GameActivityUIController.ActivityType.AccumulatedRecharge: {
                        _gameActivityUiCtrl.AccumulatedRechargeTabItem.ShowNewEventTag(playerContext.HasNewTag_TotalRecharge());
                        // Sub-UIs receive _spriteDict, the atlases gathered by
                        // CollectAllSpriteForLoadDynamicRes, to draw reward icons.
                        _gameActivityUiCtrl.AccumulatedRechargeUICtrl.UpdateRechargeInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.ShortTermRecharge: {
                        _gameActivityUiCtrl.ShortTermRechargeTabItem.ShowNewEventTag(playerContext.HasNewTag_ShortTermRecharge());
                        _gameActivityUiCtrl.ShortTermRechargeUICtrl.UpdateShortTermRechargeInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.FirstRecharge: {
                        _gameActivityUiCtrl.FirstRechargeUICtrl.UpdateFirstRechargeInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.TimeLimitedGacha: {
                        // The gacha tab tag shows while free draws remain: 1 left shows it, 0
                        // hides it.
                        _gameActivityUiCtrl.TimeLimitedGachaTabItem.ShowNewEventTag(playerContext.TimeLimitedGachaCountLeft > 0);
                        _gameActivityUiCtrl.TimeLimitedGachaUICtrl.UpdateTimeLimitedGachaState(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.MonthVIP: {
                        _gameActivityUiCtrl.MonthVIPTabItem.ShowNewEventTag(playerContext.HasNewTag_MonthVIP());
                        _gameActivityUiCtrl.MonthVIPUICtrl.UpdateMonthVIPInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.BiaoJuProfit: {
                        _gameActivityUiCtrl.BiaojuProfitUICtrl.UpdateBiaoJuProfitInfo(10);
                        break;
                    }
                case GameActivityUIController.ActivityType.TreasureHunt: {
                        _gameActivityUiCtrl.TreasureHuntUICtrl.UpdateTreasureHuntInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.FightPowerGift: {
                        // Gift states are recomputed from the current fight power before the gift
                        // list is drawn, so the list reflects the latest value.
                        UpdateFightPoweGiftInfoState();
                        _gameActivityUiCtrl.FightPowerGiftTabItem.gameObject.SetActive(true);
                        _gameActivityUiCtrl.FightPowerGiftUICtrl.UpdateFightPowerGiftInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.DailyRecharge: {
                        _gameActivityUiCtrl.DailyRechargeTabItem.gameObject.SetActive(true);
                        _gameActivityUiCtrl.DailyRechargeUICtrl.UpdateDailyRechargeInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.CumulativeConsume: {
                        _gameActivityUiCtrl.CumulativeConsumeTabItem.gameObject.SetActive(true);
                        _gameActivityUiCtrl.CumulativeConsumeUICtrl.UpdateConsumeInfo(_spriteDict);
                        break;
                    }
                case GameActivityUIController.ActivityType.RemindActivity: {
                        _gameActivityUiCtrl.RemindActivityTabItem.gameObject.SetActive(true);
                        _gameActivityUiCtrl.RemindActivityUICtrl.UpdateRemindActivityInfo(playerContext.RemindActivityCtx.RemindActivityInfoList);
                        break;
                    }
                case GameActivityUIController.ActivityType.MysteryBussinessman: {
                        // Opening the merchant tab clears its tag. The arrival card is then
                        // offered, at most once per visit.
                        _gameActivityUiCtrl.MysteryBussinessmanTabItem.ShowNewEventTag(false);
                        _gameActivityUiCtrl.MysteryBussinessmanUICtrl.gameObject.SetActive(true);
                        _gameActivityUiCtrl.MysteryBussinessmanUICtrl.UpdateGetItemAndInfo(_spriteDict);
                        ShowMysteryBussinessmanIntoOnArrival();
                        break;
                    }
                case GameActivityUIController.ActivityType.VIPProfit: {
                        _gameActivityUiCtrl.VIPProfitUICtrl.gameObject.SetActive(true);
                        _gameActivityUiCtrl.VIPProfitUICtrl.SetCurrMoney(GameClient.instance.playerContext.goldMoney);
                        _gameActivityUiCtrl.VIPProfitUICtrl.SetTitleExplainInfo(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitTitleTipsInfo, String.Empty).Value);

                        // The VIP profit panel takes one of four states, tested in this order:
                        // first stage affordable, second stage affordable, second stage already
                        // owned, or none of these. Only the first two enable the buy button and
                        // show a price and a VIP level read from configurable constants.
                        if (GameClient.instance.playerContext.IsEnoughToBuyFirstStageGift()) {
                            int firstGiftPrice = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_FirstStage_BuyNeedGold).Value;
                            int firstGiftNeedVIPLevel = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_FirstStage_BuyNeedVIPLevel).Value;
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetNeedVIPLevelLabelValid(true);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetBuyButtonValid(true);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetBuyPriceNumber(firstGiftPrice);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetTitleExplainInfo(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitBuyFirstStageInfo, String.Empty).Value);
                            // String.Format puts the needed level into the text's {0} placeholder.
                            // Text without a placeholder shows unchanged.
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetNeedVIPLevelInfo(String.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitNeedVIPLevelInfo, String.Empty).Value,firstGiftNeedVIPLevel.ToString()));
                        } else if (GameClient.instance.playerContext.IsEnoughToBuySecondStageGift()) {
                            int secondGiftPrice = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_SecondStage_BuyNeedGold).Value;
                            int secondGiftNeedVIPLevel = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_SecondStage_BuyNeedVIPLevel).Value;
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetNeedVIPLevelLabelValid(true);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetBuyButtonValid(true);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetBuyPriceNumber(secondGiftPrice);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetTitleExplainInfo(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitBuyFirstStageInfo, String.Empty).Value);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetNeedVIPLevelInfo(String.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitNeedVIPLevelInfo, String.Empty).Value, secondGiftNeedVIPLevel.ToString()));
                        } else if (GameClient.instance.playerContext.SecondStageVIP) {
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetNeedVIPLevelLabelValid(false);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetBuyButtonValid(false);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetTitleExplainInfo(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitBuySecondStageInfo, String.Empty).Value);
                        } else {
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetNeedVIPLevelLabelValid(false);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetBuyButtonValid(false);
                            _gameActivityUiCtrl.VIPProfitUICtrl.SetTitleExplainInfo(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitBuyFirstStageInfo, String.Empty).Value);
                        }
                        // GetResidualVIPProfitGiftList supplies the rows. Each row's get button
                        // calls OnVIPProfitItemGetButtonClick.
                        _gameActivityUiCtrl.VIPProfitUICtrl.UpdateProfitItemList(GameClient.instance.playerContext.GetResidualVIPProfitGiftList(), _spriteDict,OnVIPProfitItemGetButtonClick);
                        break;
                }
                case GameActivityUIController.ActivityType.TimeLimitedDiscount: {
                        _gameActivityUiCtrl.TimeLimitedDiscountUICtrl.gameObject.SetActive(true);
                        _gameActivityUiCtrl.TimeLimitedDiscountUICtrl.UpdateTimeLimitedDiscountState(_spriteDict);

                        break;
                    }
                default:
                    break;
            }
            // Runs after the per-tab refresh, so the tags reflect any state that refresh changed.
            _gameActivityUiCtrl.UpdateNewEventTag();

            // Only the first render after OnStart can play the sound, and only on the Messhall tab
            // while a meal tag is pending.
            if (_updateViewForStart) {
                _updateViewForStart = false;
                if (_mode == GameActivityUIController.ActivityType.Messhall && GameClient.instance.playerContext.HasNewTag_Messhall()) {
                    PMCommonUtility.PlaySoundWithID("TakeFood");
                }

            }

            // If the guide for this screen's location is set to activate on loading, it is
            // launched with callbacks that block and unblock this task's input. A pending action
            // is also queued, so the next OnUserGuideEnd pauses the guide task.
            ConfUserGuideData gData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(GameActivityUITask).Name));
            if (gData != null && gData.IsActivateByUILoading) {
                UserGuideUITask.LaunchUserGuide(gData, null, () => {
                    this.BlockUIInput();
                }, () => {
                    this.UnblockUIInput();
                });
                eventOnUserGuideEnd += () => {
                    UITaskManager.Instance.PauseUITask(UserGuideUITask.TaskName);
                };
            }
        }

        /// <summary>
        /// Moves each gift's state between 0 and 2 according to its fight power threshold, leaving
        /// any other state value unchanged. Example: with a threshold of 5000, fight power 6000
        /// turns state 0 into 2, and a later fight power of 4000 turns state 2 back to 0.
        /// </summary>
        private void UpdateFightPoweGiftInfoState() {
            int currFightPower = GameClient.instance.playerContext.fightPower;
            List<PlayerContext.FightPowerGiftInfo> fightPowerGiftInfoList = GameClient.instance.playerContext.FightPowerGiftInfoList;
            foreach (PlayerContext.FightPowerGiftInfo tmpInfo in fightPowerGiftInfoList) {
                if (currFightPower >= tmpInfo.ConfPlayerFightPowerGift.FightPower) {
                    if (tmpInfo.State == 0) {
                        tmpInfo.State = 2;
                    }
                } else {
                    if (tmpInfo.State == 2) {
                        tmpInfo.State = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Enables each tab from its activity's open test and falls back to Messhall when the
        /// current mode's tab is disabled. Example: _mode is TreasureHunt and IsTreasureHuntActive
        /// returns false, so the tab is disabled and Messhall is shown. Messhall, MonthVIP and
        /// BiaoJuProfit are enabled unconditionally.
        /// </summary>
        private void UpdateActivityModeAndButtons() {
            PlayerContext currCtx = GameClient.instance.playerContext;

            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.Messhall, true);
            // The first-recharge tab keys off MallRechargeNumTotal. Its sub-UI attach and resource
            // collection use RechargeActivityCtx.TotalRechargeNum instead.
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.FirstRecharge, currCtx.MallRechargeNumTotal == 0);
            if (currCtx.MallRechargeNumTotal != 0 && _mode == GameActivityUIController.ActivityType.FirstRecharge) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.AccumulatedRecharge, currCtx.RechargeActivityCtx.CurrentActivityId != 0);
            if (currCtx.RechargeActivityCtx.CurrentActivityId == 0 && _mode == GameActivityUIController.ActivityType.AccumulatedRecharge) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.TimeLimitedGacha, currCtx.IsTimeLimitedGachaOpen);
            if (!currCtx.IsTimeLimitedGachaOpen && _mode == GameActivityUIController.ActivityType.TimeLimitedGacha) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.MonthVIP, true);
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.BiaoJuProfit, true);
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.TreasureHunt, currCtx.IsTreasureHuntActive());
            if (!currCtx.IsTreasureHuntActive() && _mode == GameActivityUIController.ActivityType.TreasureHunt) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.FightPowerGift, currCtx.IsOpenFightPowerGift);
            if (!currCtx.IsOpenFightPowerGift && _mode == GameActivityUIController.ActivityType.FightPowerGift) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.DailyRecharge, currCtx.IsOpenDailyRechargeReward());
            if (!currCtx.IsOpenDailyRechargeReward() && _mode == GameActivityUIController.ActivityType.DailyRecharge) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.CumulativeConsume, currCtx.IsConsumeActivityOpen());
            if (!currCtx.IsConsumeActivityOpen() && _mode == GameActivityUIController.ActivityType.CumulativeConsume) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.RemindActivity, currCtx.IsRemindActivityOpen());
            if (!currCtx.IsRemindActivityOpen() && _mode == GameActivityUIController.ActivityType.RemindActivity) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.MysteryBussinessman, currCtx.isOpenMysteryBussiness());
            if (!currCtx.isOpenMysteryBussiness() && _mode == GameActivityUIController.ActivityType.MysteryBussinessman) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.VIPProfit,currCtx.IsOpenVIPProfit());

            // short term recharge
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.ShortTermRecharge,currCtx.ShortTermRechargeActivityCtx.CurrentActivityId != 0);
            if (currCtx.ShortTermRechargeActivityCtx.CurrentActivityId == 0 && _mode == GameActivityUIController.ActivityType.ShortTermRecharge) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }
            
            _gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.TimeLimitedDiscount, currCtx.IsTimeLimitedDiscountActivityOpen());
            if(!currCtx.IsTimeLimitedDiscountActivityOpen() && _mode == GameActivityUIController.ActivityType.TimeLimitedDiscount) {
                _mode = GameActivityUIController.ActivityType.Messhall;
            }

            // The reposition flag is consumed here, so it applies to one render only.
            _gameActivityUiCtrl.RepositionTabItemsGrid(_isNeedUpdateRepositionTabItems);
            _isNeedUpdateRepositionTabItems = false;
        }

        /// <summary>
        /// Time.time of the last countdown refresh. It starts at 0.
        /// </summary>
        private float _lastTickTime = 0;

        /// <summary>
        /// Refreshes the current tab's countdown label at most once per second. Example: with the
        /// last refresh at 10.0, a Time.time of 10.6 returns early, and 11.0 refreshes and stores
        /// 11.0. _lastTickTime advances only once the controller exists, so early ticks keep
        /// retrying. Every path returns true.
        /// </summary>
        protected override bool OnTick() {
            float time = Time.time;
            if (time - _lastTickTime < 1) {
                return true;
            }

            if (_gameActivityUiCtrl != null) {
                switch (_mode) {
                    case GameActivityUIController.ActivityType.DailyRecharge: {
                            DateTime currTime = GameClient.instance.playerContext.CurrentServerTime;
                            DateTime currDate = currTime.Date;
                            // On the activity's last day the countdown runs to its end time; on
                            // other days it runs to the next server midnight. Example: at 14:00 on
                            // day 5, with the activity ending on day 7, it counts to 00:00 of day
                            // 6. On day 7 it counts to the end time.
                            if (currDate.CompareTo(GameClient.instance.playerContext.DailyRechargeActivityCtx.ActivityEndTime.Date) == 0) {
                                _gameActivityUiCtrl.DailyRechargeUICtrl.SetCountDownTimer(GameClient.instance.playerContext.GetCountDownTimeString(GameClient.instance.playerContext.DailyRechargeActivityCtx.ActivityEndTime));
                            } else {
                                _gameActivityUiCtrl.DailyRechargeUICtrl.SetCountDownTimer(GameClient.instance.playerContext.GetCountDownTimeString(GameClient.instance.playerContext.CurrentServerTime.Date.AddDays(1)));
                            }
                            break;
                        }
                    case GameActivityUIController.ActivityType.AccumulatedRecharge: {
                            _gameActivityUiCtrl.AccumulatedRechargeUICtrl.SetRechargeCountDownTime(GameClient.instance.playerContext.GetCountDownTimeString(GameClient.instance.playerContext.RechargeActivityCtx.ActivityEndTime));
                            break; 
                    }
                    case GameActivityUIController.ActivityType.CumulativeConsume: {
                        _gameActivityUiCtrl.CumulativeConsumeUICtrl.SetConsumeCountDownTime(GameClient.instance.playerContext.GetCountDownTimeString(GameClient.instance.playerContext.ConsumeActivityCtx.ActivityEndTime));
                        break;
                    }
                    case GameActivityUIController.ActivityType.MysteryBussinessman: {
                        // The merchant sub-UI works out its own timeout label.
                        _gameActivityUiCtrl.MysteryBussinessmanUICtrl.SetTimeOutLabel();
                        break;
                    }
                    case GameActivityUIController.ActivityType.ShortTermRecharge: {
                        _gameActivityUiCtrl.ShortTermRechargeUICtrl.SetRechargeCountDownTime(GameClient.instance.playerContext.GetCountDownTimeString(GameClient.instance.playerContext.ShortTermRechargeActivityCtx.ActivityEndTime));
                    } break;
                    case GameActivityUIController.ActivityType.TimeLimitedDiscount: {
                        _gameActivityUiCtrl.TimeLimitedDiscountUICtrl.SetDiscountCountDownTime(GameClient.instance.playerContext.GetCountDownTimeString(GameClient.instance.playerContext.TimeLimitedDiscountEndTime));
                    }
                        break;
                }
                _lastTickTime = time;
            }
            return true;
        }

        protected override void OnUIMainUIButtonClick() {
            // Ends any guide step, pauses rather than stops this task so it can resume later, and
            // starts the main scene.
            if (!this.IsBlockUIInput() && state == TaskState.Running) {
                PMCommonUtility.PlaySoundWithID("CommonButton");
                OnUserGuideEnd();
                this.Pause();
                UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
            }
        }

        /// <summary>
        /// A tab click must pass the input guard and then the level gates for TreasureHunt and
        /// FightPowerGift. It is ignored when that tab is already shown.
        /// </summary>
        private void OnActivityTabItemClick(GameActivityUIController.ActivityType type) {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();
            switch (type) {
                case GameActivityUIController.ActivityType.TreasureHunt: {
                        // These tabs compare bjLevel against the configured NeedLevel. Below it,
                        // the configured low-level text is shown instead of switching.
                        ConfMainSceneUIFunctionLevelRequirement conf = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.TreasureHunt);
                        if (GameClient.instance.playerContext.bjLevel < conf.NeedLevel) {
                            TipsBoxTask.Show(conf.LowerLevelInfo, TipsBoxTask.TipsBoxLevel.Low);
                            return;
                        }
                    }
                break;
                case GameActivityUIController.ActivityType.FightPowerGift: {
                        ConfMainSceneUIFunctionLevelRequirement conf = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.FightPowerGift);
                        if (GameClient.instance.playerContext.bjLevel < conf.NeedLevel) {
                            TipsBoxTask.Show(conf.LowerLevelInfo, TipsBoxTask.TipsBoxLevel.Low);
                            return;
                        }
                    }
                    break;
            }

            if (_mode == type) {
                return;
            }

            _mode = type;

            // CumulativeConsume fetches fresh data before its view is built. Input is blocked
            // through the field directly and cleared first thing in onStop, so both outcomes
            // release it. Only success refreshes the view; on failure _mode already holds the new
            // tab.
            if (type == GameActivityUIController.ActivityType.CumulativeConsume) {
                _isBlockUIInput = true;
                CumulativeConsumeInfoReqNetTask netTask = new CumulativeConsumeInfoReqNetTask();
                netTask.onStop += (task) => {
                    _isBlockUIInput = false;

                    CumulativeConsumeInfoReqNetTask s = task as CumulativeConsumeInfoReqNetTask;
                    if (s.isSuccess == false) {
                        if (s.isRelogin) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        }
                        return;
                    }
                    UpdateDynamicDataAndView();
                };
                netTask.Start();
            } else {
                UpdateDynamicDataAndView();
            }
        }

        /// <summary>
        /// Actions queued for the end of the current guide step. OnUserGuideEnd fires them once and
        /// clears the list; OnStop and OnPause also clear it.
        /// </summary>
        event Action eventOnUserGuideEnd;
        /// <summary>
        /// Most handlers call this before acting. Firing and clearing the queued actions comes
        /// first, so the action a click-activated guide queues below survives until the next call.
        /// </summary>
        protected override void OnUserGuideEnd() {
            if (eventOnUserGuideEnd != null) {
                eventOnUserGuideEnd();
                eventOnUserGuideEnd = null;
            }

            var gData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(GameActivityUITask).Name));
            if (gData != null && gData.IsActivateByUIClicked) {
                UserGuideUITask.LaunchUserGuide(gData, null, () => {
                    this.BlockUIInput();
                }, () => {
                    this.UnblockUIInput();
                });
                eventOnUserGuideEnd += () => {
                    UITaskManager.Instance.PauseUITask(UserGuideUITask.TaskName);
                };
            }
        }

        protected void OnProfitGetItemButtonClick(GameActivityBiaoJuProfitItemController sender) {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            // Checks run on the client first. A level below NeedLevel, or a reward already
            // collected, shows a tip without sending a request. The server's -1 and -2 results
            // reuse the same two tips.
            if (sender.ProfitData.NeedLevel > GameClient.instance.playerContext.bjLevel) {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.BiaoJuProfitGetLevelNotEnough,String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
            } else if (sender.isGotReward){
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.BiaoJuProfitGetFinished, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
            } else {
                this.BlockUIInput();
                PlayerLevelProfitGetReqNetTask netTask = new PlayerLevelProfitGetReqNetTask(sender.ProfitData.Index);
                // onStop runs after both success and failure, so input is unblocked before any
                // branch returns.
                netTask.onStop += (task) => {
                    this.UnblockUIInput();

                    PlayerLevelProfitGetReqNetTask returnNet = task as PlayerLevelProfitGetReqNetTask;
                    if (returnNet.isSuccess) {
                        // Marks the row as collected without reloading the tab, then recomputes
                        // only the tab tag.
                        sender.SetRewardGetState(1);
                        _gameActivityUiCtrl.BiaoJuProfitTabItem.ShowNewEventTag(GameClient.instance.playerContext.HasNewTag_BiaoJuProfit());
                        // The reward popup is built locally as one gold-money entry holding the
                        // configured GoldMoneyNum, not from the server reply.
                        ProDropItemInfo itemInfo = new ProDropItemInfo();
                        itemInfo.Type = (int)ItemType.GoldMoney;
                        itemInfo.Num = sender.ProfitData.GoldMoneyNum;
                        UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) => {
                            GetItemUITask _getItemTask = getItemTask as GetItemUITask;
                            List<ProDropItemInfo> itemInfoList = new List<ProDropItemInfo>();
                            itemInfoList.Add(itemInfo);
                            _getItemTask.SetupForStart(itemInfoList, null);
                        });

                    } else {
                        if (returnNet.isRelogin) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                            return;
                        }
                        // A failure that carries no message shows the generic failure tip before
                        // Result is read.
                        if (null == returnNet.Msg) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                            return;
                        }
                        if (returnNet.Msg.Result == -1) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.BiaoJuProfitGetFinished, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else if (returnNet.Msg.Result == -2) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.BiaoJuProfitGetLevelNotEnough, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        }
                    }
                };
                netTask.Start();
            }
        }

        /// <summary>
        /// Claims the cumulative-consume reward at threshold achieveNum. Success opens the reward
        /// popup with the returned Content and reloads data and view. On failure, Result -1 and -2
        /// map to specific tips and any other value to a retry tip.
        /// </summary>
        private void OnCumulativeConsumeRewardButtonClick(int achieveNum) {
            Debug.Log("GameActivityUITask::OnCumulativeConsumeRewardButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            this.BlockUIInput();
            OnUserGuideEnd();

            CumulativeConsumeRewardReqNetTask netTask = new CumulativeConsumeRewardReqNetTask(achieveNum);
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                CumulativeConsumeRewardReqNetTask onStopNetTask = task as CumulativeConsumeRewardReqNetTask;
                // Success sets up the popup with the reply's items and then reloads, so the
                // claimed row shows its new state behind the popup.
                if (onStopNetTask.isSuccess) {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) => {
                        (getItemTask as GetItemUITask).SetupForStart(onStopNetTask.Msg.Content);
                    });
                    UpdateDynamicDataAndView();
                } else {
                    if (onStopNetTask.Msg.Result == -1) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_AlreadyGotBonus, StringTableKeyId.GameActivityUI_AlreadyGotBonus).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (onStopNetTask.Msg.Result == -2) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NotEnoughConsume, StringTableKeyId.GameActivityUI_NotEnoughConsume).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRetry, StringTableKeyId.NetTaskFailRetry).Value, TipsBoxTask.TipsBoxLevel.Low);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Shows the item's details. The return callback handed to ShowProDropItem restarts this
        /// task on the CumulativeConsume tab.
        /// </summary>
        private void OnCumulativeConsumeItemSpriteClick(CommonDropItemUIController ctr) {
            Debug.Log("GameActivityUITask::OnCumulativeConsumeItemSpriteClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            UITaskManager.ShowProDropItem(ctr.DropItemInfo, () => {
                UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) => {
                    (returnTask as GameActivityUITask).SetupForStartByCustomTabType(GameActivityUIController.ActivityType.CumulativeConsume);
                });
            });
        }

        /// <summary>
        /// Same flow as the cumulative-consume claim, for daily recharge tier achieveNum. The
        /// reward list is read from GiftContent.
        /// </summary>
        private void OnDailyRechargeRewardButtonClick(int achieveNum) {
            Debug.Log("GameActivityUITask::OnDailyRechargeRewardButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            this.BlockUIInput();
            OnUserGuideEnd();

            DailyRechargeRewardReqNetTask netTask = new DailyRechargeRewardReqNetTask(achieveNum);
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                DailyRechargeRewardReqNetTask onStopNetTask = task as DailyRechargeRewardReqNetTask;
                if (onStopNetTask.isSuccess) {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) => {
                        (getItemTask as GetItemUITask).SetupForStart(onStopNetTask.Msg.GiftContent);
                    });
                    UpdateDynamicDataAndView();
                } else {
                    if (onStopNetTask.Msg.Result == -1) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_AlreadyGotBonus, StringTableKeyId.GameActivityUI_AlreadyGotBonus).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (onStopNetTask.Msg.Result == -2) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NotEnoughRecharge, StringTableKeyId.GameActivityUI_NotEnoughRecharge).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRetry, StringTableKeyId.NetTaskFailRetry).Value, TipsBoxTask.TipsBoxLevel.Low);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Item details for a daily recharge reward. The return callback reopens the DailyRecharge
        /// tab.
        /// </summary>
        private void OnDailyRechargeItemSpriteClick(CommonDropItemUIController ctr) {
            Debug.Log("GameActivityUITask::OnFightPowerGiftItemSpriteClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            UITaskManager.ShowProDropItem(ctr.DropItemInfo, () => {
                UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) => {
                    (returnTask as GameActivityUITask).SetupForStartByCustomTabType(GameActivityUIController.ActivityType.DailyRecharge);
                });
            });
        }

        /// <summary>
        /// Claims the fight power gift at index and reads the reward list from ItemGet. Result -1
        /// and -2 map to the already-collected and not-enough-power tips.
        /// </summary>
        private void OnFightPowerGiftButtonClick(int index) {
            Debug.Log("GameActivityUITask::OnFightPowerGiftButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            this.BlockUIInput();
            OnUserGuideEnd();

            FighPowerGiftReqNetTask netTask = new FighPowerGiftReqNetTask(index);
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                FighPowerGiftReqNetTask onStopNetTask = task as FighPowerGiftReqNetTask;
                if (onStopNetTask.isSuccess) {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) => {
                        (getItemTask as GetItemUITask).SetupForStart(onStopNetTask.Msg.ItemGet);
                    });
                    UpdateDynamicDataAndView();
                } else {
                    if (onStopNetTask.Msg.Result == -1) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.FightPowerGiftIsGeted, StringTableKeyId.FightPowerGiftIsGeted).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (onStopNetTask.Msg.Result == -2) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.FightPowerGiftPowerIsLack, StringTableKeyId.FightPowerGiftPowerIsLack).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRetry, StringTableKeyId.NetTaskFailRetry).Value, TipsBoxTask.TipsBoxLevel.Low);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Item details for a fight power gift. The return callback reopens the FightPowerGift tab.
        /// </summary>
        private void OnFightPowerGiftItemSpriteClick(CommonDropItemUIController ctr) {
            Debug.Log("GameActivityUITask::OnFightPowerGiftItemSpriteClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            UITaskManager.ShowProDropItem(ctr.DropItemInfo, () => {
                UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) => {
                    (returnTask as GameActivityUITask).SetupForStartByCustomTabType(GameActivityUIController.ActivityType.FightPowerGift);
                });
            });
        }

        /// <summary>
        /// Shared by the recharge buttons of several sub-UIs. This task is stopped, not paused, and
        /// _mode is first copied into a local. The recharge screen's return action can then restart
        /// this task on the tab the player left from.
        /// </summary>
        protected void OnGoToRechargeButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();
            this.Stop();
            GameActivityUIController.ActivityType mode = _mode;
            UITaskManager.Instance.StartUITask<RechargeUITask>(typeof(RechargeUITask).Name, (uiTask) => {
                (uiTask as RechargeUITask).SetupForStart("Recharge", () => UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) => {
                    (returnTask as GameActivityUITask).SetupForStartByCustomTabType(mode);
                }));
            });
        }

        /// <summary>
        /// _idx is a position in the enumeration order of the first-recharge config map, so the
        /// loop walks that many entries to find the box. Equip and Jueji open equipment details.
        /// BattleSoul and CampSoul open kongfu details, Prop opens item info, and any other type
        /// does nothing.
        /// </summary>
        protected void OnFirstRechargeBonusItemClick(int _idx) {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            IEnumerable<KeyValuePair<int, ConfFirstRechargeGiftBox>> configs = LogicDataHelper.ConfigDataLoader.GetFirstRechargeGfitBoxMap();
            int idx = 0;
            ConfFirstRechargeGiftBox bonusBox = null;
            foreach (KeyValuePair<int, ConfFirstRechargeGiftBox> kvp in configs) {
                if (idx == _idx) {
                    bonusBox = kvp.Value;
                    break;
                }
                idx++;
            }

            switch (bonusBox.ItemType) {
                case ItemType.Equip: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetEquipInfo((int)bonusBox.ItemId), null, null);
                        });
                    }
                    break;
                case ItemType.Jueji: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetEquipInfo((int)bonusBox.ItemId), null, null);
                        });
                    }
                    break;
                case ItemType.BattleSoul: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetKongfuInfo((int)bonusBox.ItemId), null, null);
                        });
                    }
                    break;
                case ItemType.CampSoul: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetKongfuInfo((int)bonusBox.ItemId), null, null);
                        });
                    }
                    break;
                case ItemType.Prop: {
                        ConfItem itemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo((int)bonusBox.ItemId);

                        UITaskManager.Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, (task) => {
                            (task as ItemInfoUITask).SetupForStart(itemInfo);
                        });
                    }
                    break;
            }
        }

        protected void OnHaveLunchButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();
            // Arrive and Packed both send the lunch request. NonArrival and Eated only show a tip.
            switch (this._gameActivityUiCtrl.MesshallUICtrl.LunchState) {
                case GameActivityMesshallUIController.MealState.Arrive:
                case GameActivityMesshallUIController.MealState.Packed: {
                        BlockUIInput();
                        MesshallMealReqNetTask netTask = new MesshallMealReqNetTask();
                        netTask.onStop += (task) => {
                            this.UnblockUIInput();

                            MesshallMealReqNetTask returnTask = task as MesshallMealReqNetTask;
                            if (netTask.isSuccess) {
                                _gameActivityUiCtrl.MesshallTabItem.ShowNewEventTag(GameClient.instance.playerContext.HasNewTag_Messhall());
                                _gameActivityUiCtrl.MesshallUICtrl.UpdateLunchState();
                                // IsPacked in the reply selects the packed or the normal strength
                                // tip.
                                if (returnTask.Msg.IsPacked) {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_PackedStrengthAdd, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                } else {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NormalStrengthAdd, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                }
                            }
                            else {
                                if(returnTask.isRelogin) {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                } else {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                    return;
                                }
                            }
                        };
                        // IsLunch chooses lunch over supper in the shared meal request. It is set
                        // before Start.
                        netTask.IsLunch = true;
                        netTask.Start();
                    }
                    break;
                case GameActivityMesshallUIController.MealState.NonArrival:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NonArrival, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    break;
                case GameActivityMesshallUIController.MealState.Eated:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_Eated, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    break;
            }
        }

        protected void OnHaveSupperButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Supper mirrors lunch: the same states, the same tips, and IsLunch false in the
            // request.
            switch (this._gameActivityUiCtrl.MesshallUICtrl.SupperState) {
                case GameActivityMesshallUIController.MealState.Arrive:
                case GameActivityMesshallUIController.MealState.Packed: {
                        BlockUIInput();
                        MesshallMealReqNetTask netTask = new MesshallMealReqNetTask();
                        netTask.onStop += (task) => {
                            this.UnblockUIInput();

                            MesshallMealReqNetTask returnTask = task as MesshallMealReqNetTask;
                            if (returnTask.isSuccess) {
                                _gameActivityUiCtrl.MesshallTabItem.ShowNewEventTag(GameClient.instance.playerContext.HasNewTag_Messhall());
                                // Only the supper state is redrawn; the lunch row keeps its
                                // current display.
                                _gameActivityUiCtrl.MesshallUICtrl.UpdateSupperState();
                                if (returnTask.Msg.IsPacked) {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_PackedStrengthAdd, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                } else {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NormalStrengthAdd, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                }
                            }
                            else {
                                if(returnTask.isRelogin) {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                } else {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                    return;
                                }
                            }
                        };
                        netTask.IsLunch = false;
                        netTask.Start();
                    }
                    break;
                case GameActivityMesshallUIController.MealState.NonArrival:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NonArrival, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    break;
                case GameActivityMesshallUIController.MealState.Eated:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_Eated, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    break;
            }
        }

        /// <summary>
        /// Claims today's monthly card bonus. A MonthVIPExpireDayNum of zero shows the purchase
        /// prompt, and a bonus already taken today shows a tip; both return before any request.
        /// </summary>
        public void OnMonthVIPGetBonus() {
            if (this.state != TaskState.Running || IsBlockUIInput()) {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            PlayerContext currCtx = GameClient.instance.playerContext;

            if (currCtx.MonthVIPExpireDayNum == 0) {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_PurchaseMonthCard, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                return;
            }

            if (currCtx.IsTodayMonthVIPBonusTaken) {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_AlreadyGotToday, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                return;
            }

            this.BlockUIInput();
            MonthVIPDailyBonusReqNetTask netTask = new MonthVIPDailyBonusReqNetTask();
            netTask.onStop += (bonusTask) => {
                this.UnblockUIInput();

                MonthVIPDailyBonusReqNetTask returnTask = bonusTask as MonthVIPDailyBonusReqNetTask;
                if (returnTask.isSuccess) {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getitemTask) => {
                        (getitemTask as GetItemUITask).SetupForStart(returnTask.Msg.Bonus);
                    });

                    // Success re-renders with UpdateDynamicDataToView after opening the reward
                    // popup.
                    UpdateDynamicDataToView();
                } else {
                    if (returnTask.isRelogin) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        return;
                    }
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    return;
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Opens the merchant shop. When the context asks for a fresh shop list, that request runs
        /// first and the reply's leave time is checked; otherwise the cached LeaveTime is used. A
        /// leave time earlier than the server time shows the departed tip. Otherwise this task
        /// pauses and the shop list opens for the merchant.
        /// </summary>
        private void MysteryBussinessmanUICtrl_EventOnEnterButtonClick() {
            Debug.Log("GameActivityUITask::MysteryBussinessmanUICtrl_EventOnEnterButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            if (GameClient.instance.playerContext.NeedSendMysteryBussinessmanShopListReq()) {
                BlockUIInput();
                MysteryBussinessShopListReqTask _netTask = new MysteryBussinessShopListReqTask();
                _netTask.onStop += (task) => {
                    UnblockUIInput();
                    MysteryBussinessShopListReqTask onStopTask = task as MysteryBussinessShopListReqTask;
                    if (onStopTask.isSuccess) {
                        // The fresh reply's leave time is compared here, not the context's
                        // LeaveTime.
                        if (onStopTask.MysteryBussinessmanLevaeTime < GameClient.instance.playerContext.CurrentServerTime) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("MysteryBussinessmanLeave", "MysteryBussinessmanLeave").Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else {
                            Pause();
                            UITaskManager.Instance.StartUITask<ShopListUITask>(typeof(ShopListUITask).Name, (shopTask) => {
                                (shopTask as ShopListUITask).SetupForStart("MysteryBussinessman");
                            });
                        }
                    } else {
                        if (onStopTask.isRelogin) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                            return;
                        }
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        return;
                    }
                };
                _netTask.Start();
            } else {
                if (GameClient.instance.playerContext.MysteryBussinessmanCtx.LeaveTime < GameClient.instance.playerContext.CurrentServerTime) {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("MysteryBussinessmanLeave", "MysteryBussinessmanLeave").Value, TipsBoxTask.TipsBoxLevel.Low);
                } else {
                    Pause();
                    UITaskManager.Instance.StartUITask<ShopListUITask>(typeof(ShopListUITask).Name, (shopTask) => {
                        (shopTask as ShopListUITask).SetupForStart("MysteryBussinessman");
                    });
                }
            }
        }

        /// <summary>
        /// Leave time of the visit whose arrival card was last shown. It stays MinValue until the
        /// first showing.
        /// </summary>
        private DateTime _mysteryBussinessmanIntoShownFor = DateTime.MinValue;

        /// <summary>
        /// The merchant's arrival card shows once per visit (per leave time) while he is here and
        /// not summoned for ever.
        /// </summary>
        private void ShowMysteryBussinessmanIntoOnArrival() {
            // Returns early when the leave time is MaxValue, already past, or equal to the one
            // last shown. Example: a leave time of 18:00 is stored on the first display, and later
            // renders with 18:00 skip; a new visit with a leave time of 21:00 shows the card
            // again.
            PlayerContext ctx = GameClient.instance.playerContext;
            DateTime leaveTime = ctx.MysteryBussinessmanCtx.LeaveTime;
            if (leaveTime == DateTime.MaxValue || leaveTime < ctx.CurrentServerTime || leaveTime == _mysteryBussinessmanIntoShownFor) {
                return;
            }
            _mysteryBussinessmanIntoShownFor = leaveTime;
            _gameActivityUiCtrl.MysteryBussinessmanIntoUICtrl.gameObject.SetActive(true);
            // The card pictures come from _spriteDict, where CollectAllSpriteForLoadDynamicRes
            // stored them under each card's icon resource.
            _gameActivityUiCtrl.MysteryBussinessmanIntoUICtrl.UpdateShowCard(ctx.MysteryBussinessmanCtx.ShowCardIDList, _spriteDict);
        }

        private void OnMysteryBussinessmanIntoCloseButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            _gameActivityUiCtrl.MysteryBussinessmanIntoUICtrl.gameObject.SetActive(false);
        }

        /// <summary>
        /// The card's enter button hides the card and reuses the tab's shop-entry handler, guard
        /// included.
        /// </summary>
        private void OnMysteryBussinessmanIntoButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            _gameActivityUiCtrl.MysteryBussinessmanIntoUICtrl.gameObject.SetActive(false);
            MysteryBussinessmanUICtrl_EventOnEnterButtonClick();
        }

        /// <summary>
        /// Asks for confirmation in a tips window. Its confirm action runs
        /// MysteryBussinessmanForeverBuyImp.
        /// </summary>
        private void MysteryBussinessmanUICtrl_EventOnForeverButtonClick() {
            Debug.Log("GameActivityUITask::MysteryBussinessmanUICtrl_EventOnEnterButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name, (task) => {
                (task as TipsWindowUITask).SetupForMysteryBussinessmanForeverBuy();
                (task as TipsWindowUITask).SetEventOnConfirm(MysteryBussinessmanForeverBuyImp);
            });
        }

        /// <summary>
        /// Checks the VIP level requirement on the client first and formats the required level into
        /// the tip. UITaskManager.CheckGold then rules on the price before the summon request is
        /// sent. Server results -1, -2 and -3 are only logged; other failures show the generic tip.
        /// </summary>
        private void MysteryBussinessmanForeverBuyImp() {
            if (GameClient.instance.playerContext.MysteryBussinessmanCtx.ForeverBuyVIPLevel > GameClient.instance.playerContext.VIPLevel) {
                string tipString = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("MysteryBussinessmanVIPLevelLimit", "MysteryBussinessmanVIPLevelLimit{0}").Value;
                TipsBoxTask.Show(string.Format(tipString, GameClient.instance.playerContext.MysteryBussinessmanCtx.ForeverBuyVIPLevel.ToString()), TipsBoxTask.TipsBoxLevel.Low);
                return;
            }

            // Action handed to CheckGold: it pauses this task and restarts it on the merchant tab.
            Action covenienceMall = () => {
                Pause();
                UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) => {
                    (returnTask as GameActivityUITask).SetupForStartByCustomTabType(GameActivityUIController.ActivityType.MysteryBussinessman);
                });
            };

            if (UITaskManager.CheckGold(GameClient.instance.playerContext.MysteryBussinessmanCtx.ForeverBuyPrice,
                this, covenienceMall)) {
                MysteryBussinessmanForeverSummonReqNetTask netTask = new MysteryBussinessmanForeverSummonReqNetTask();
                netTask.onStop += (task) => {
                    // The block field is cleared directly when the request ends. Success reloads
                    // data and view so the merchant tab shows the new state.
                    _isBlockUIInput = false;
                    MysteryBussinessmanForeverSummonReqNetTask netTask1 = task as MysteryBussinessmanForeverSummonReqNetTask;
                    if (netTask1.isSuccess) {
                        UpdateDynamicDataAndView();
                    } else {
                        if (netTask1.isRelogin) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, StringTableKeyId.NetTaskFailRelogin).Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else if (netTask1.Result == -1) {
                            Debug.LogError("GameActivityMysteryBussiness::MysteryBussinessmanUICtrl_EventOnForeverButtonClick   Need Gold");
                        } else if (netTask1.Result == -2) {
                            Debug.LogError("GameActivityMysteryBussiness::MysteryBussinessmanUICtrl_EventOnForeverButtonClick   Need VIPLevel");
                        } else if (netTask1.Result == -3) {
                            Debug.LogError("GameActivityMysteryBussiness::MysteryBussinessmanUICtrl_EventOnForeverButtonClick   Is Have");
                        } else {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, StringTableKeyId.NetTaskFail).Value, TipsBoxTask.TipsBoxLevel.Low);
                        }
                    }
                };
                netTask.Start();
            }
        }

        /// <summary>
        /// Claims an accumulated-recharge tier. AchieveNum is set before Start. Success shows
        /// BoxContent and reloads; failures map -1 and -2 to the already-collected and
        /// not-enough-recharge tips.
        /// </summary>
        private void OnAccumulatedRechargeRewardButtonClick(int achieveNum) {
            Debug.Log("GameActivityUITask::OnAccumulatedRechargeRewardButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            this.BlockUIInput();
            OnUserGuideEnd();

            RechargeBonusOpenReqNetTask netTask = new RechargeBonusOpenReqNetTask();
            netTask.AchieveNum = achieveNum;
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                RechargeBonusOpenReqNetTask onStopNetTask = task as RechargeBonusOpenReqNetTask;
                if (onStopNetTask.isSuccess) {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) => {
                        (getItemTask as GetItemUITask).SetupForStart(onStopNetTask.Msg.BoxContent);
                    });
                    UpdateDynamicDataAndView();
                } else {
                    if (onStopNetTask.Msg.Result == -1) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_AlreadyGotBonus, StringTableKeyId.GameActivityUI_AlreadyGotBonus).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (onStopNetTask.Msg.Result == -2) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NotEnoughRecharge, StringTableKeyId.GameActivityUI_NotEnoughRecharge).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRetry, StringTableKeyId.NetTaskFailRetry).Value, TipsBoxTask.TipsBoxLevel.Low);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Item details for an accumulated-recharge reward. The return callback reopens that tab.
        /// </summary>
        private void OnAccumulatedRechargeItemSpriteClick(CommonDropItemUIController ctr) {
            Debug.Log("GameActivityUITask::OnAccumulatedRechargeItemSpriteClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            UITaskManager.ShowProDropItem(ctr.DropItemInfo, () => {
                UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) => {
                    (returnTask as GameActivityUITask).SetupForStartByCustomTabType(GameActivityUIController.ActivityType.AccumulatedRecharge);
                });
            });
        }

        /// <summary>
        /// Return path handed to the ChuangWangBaoZang screen. It acts on srcTask, the screen being
        /// left, not on this task: it blocks srcTask's input and fetches Juxianzhuang info. On
        /// success it pauses srcTask and opens PVEEventUITask with the reply.
        /// </summary>
        private void ReturnBack(UITaskBase srcTask) {
            srcTask.BlockUIInput();
            var returnNetTask = new JuxianzhuangActiveInfoReqNetTask();
            returnNetTask.onStop += (returnNetTaskStop) => {
                JuxianzhuangActiveInfoReqNetTask subActualTask = returnNetTaskStop as JuxianzhuangActiveInfoReqNetTask;
                srcTask.UnblockUIInput();
                if (subActualTask.isSuccess) {
                    srcTask.Pause();
                    UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name, (returnUIStartTask) => {
                        returnUIStartTask.SetupForStart(subActualTask.Msg);
                    });
                } else {
                    if (returnNetTask.isRelogin) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        return;
                    }
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                }
            };
            returnNetTask.Start();
        }

        /// <summary>
        /// index picks a row of RemindActivityInfoList, the list the remind sub-UI draws, and the
        /// row's FunctionType is cast to UIFunctionType. Only ChuangWangBaoZang and InstanceHouXin
        /// are handled, each behind a level requirement. Other types do nothing.
        /// </summary>
        private void OnRemindActivityButtonClick(int index) {
            Debug.Log("OnRemindActivityButtonClick index is" + index );
            PlayerContext playerContext = GameClient.instance.playerContext;
            ActivityRemindInfoAck.RemindItem currItem = playerContext.RemindActivityCtx.RemindActivityInfoList[index];
            switch((UIFunctionType)currItem.FunctionType) {
                case UIFunctionType.ChuangWangBaoZang: {
                        ConfMainSceneUIFunctionLevelRequirement conf = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.ChuangWangBaoZang);
                        if (GameClient.instance.playerContext.bjLevel < conf.NeedLevel) {
                            TipsBoxTask.Show(conf.LowerLevelInfo, TipsBoxTask.TipsBoxLevel.Low);
                            return;
                        }
                        this.BlockUIInput();
                        // The instance info must arrive before the ChuangWangBaoZang screen opens.
                        // On success this task pauses, and the new screen gets ReturnBack as its
                        // exit action.
                        ActiveInstanceReqNetTask  netTask = new ActiveInstanceReqNetTask();
                        netTask.onStop += (task) => {
                            this.UnblockUIInput();
                            ActiveInstanceReqNetTask returnTask = task as ActiveInstanceReqNetTask;
                            if (returnTask.isSuccess) {
                                Pause();
                                UITaskManager.Instance.StartUITask<ChuangWangBaoZangUITask>(typeof(ChuangWangBaoZangUITask).Name, (uiTask) => {
                                    ChuangWangBaoZangUITask chuangWangBaoZangTask = uiTask as ChuangWangBaoZangUITask;
                                    chuangWangBaoZangTask.SetupForStart(returnTask.Msg, () => {
                                        this.ReturnBack(uiTask);
                                    });
                                });
                            } else {
                                if (returnTask.isRelogin) {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                    return;
                                }
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                            }
                        };
                        netTask.Start();
                     }
                    break;
                case UIFunctionType.InstanceHouXin: {
                        ConfMainSceneUIFunctionLevelRequirement conf = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.InstanceHouXin);
                        if (GameClient.instance.playerContext.bjLevel < conf.NeedLevel) {
                            TipsBoxTask.Show(conf.LowerLevelInfo, TipsBoxTask.TipsBoxLevel.Low);
                            return;
                        }
                        this.BlockUIInput();
                        // The Juxianzhuang info must arrive first. On success this task pauses and
                        // JuXianZhuangWeiRenUITask opens.
                        JuxianzhuangActiveInfoReqNetTask netTask = new JuxianzhuangActiveInfoReqNetTask();
                        netTask.onStop += (task) => {
                            JuxianzhuangActiveInfoReqNetTask returnTask = task as JuxianzhuangActiveInfoReqNetTask;
                            this.UnblockUIInput();
                            if (returnTask.isSuccess) {
                                Pause();
                                UITaskManager.Instance.StartUITask<JuXianZhuangWeiRenUITask>(typeof(JuXianZhuangWeiRenUITask).Name, (newTask) => {
                                    // Uses DefaultActive when present, otherwise DynamicActive.
                                    // isDefaultActive tells the next screen which one it received.
                                    ProJuxianzhuangActiveInfo info = (returnTask.Msg.DefaultActive == null) ? returnTask.Msg.DynamicActive:returnTask.Msg.DefaultActive;
                                    bool isDefaultActive = (returnTask.Msg.DefaultActive == null) ? false : true;
                                    (newTask as JuXianZhuangWeiRenUITask).SetupForStart(info,isDefaultActive);
                                });
                            } else {
                                if (returnTask.isRelogin) {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                                    return;
                                }
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                            }
                        };
                        netTask.Start();
                    }
                    break;
            }
        }

        /// <summary>
        /// Claims a short-term recharge tier with the same flow and result mapping as the
        /// accumulated-recharge claim.
        /// </summary>
        private void OnShortTermRechargeRewardButtonClick(int achieveNum) {
            Debug.Log("GameActivityUITask::OnShortTermRechargeRewardButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            this.BlockUIInput();
            OnUserGuideEnd();

            ShortTermRechargeBonusOpenReqNetTask netTask = new ShortTermRechargeBonusOpenReqNetTask();
            netTask.AchieveNum = achieveNum;
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                ShortTermRechargeBonusOpenReqNetTask onStopNetTask = task as ShortTermRechargeBonusOpenReqNetTask;
                if (onStopNetTask.isSuccess) {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) => {
                        (getItemTask as GetItemUITask).SetupForStart(onStopNetTask.Msg.BoxContent);
                    });
                    UpdateDynamicDataAndView();
                } else {
                    if (onStopNetTask.Msg.Result == -1) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_AlreadyGotBonus, StringTableKeyId.GameActivityUI_AlreadyGotBonus).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (onStopNetTask.Msg.Result == -2) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_NotEnoughRecharge, StringTableKeyId.GameActivityUI_NotEnoughRecharge).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRetry, StringTableKeyId.NetTaskFailRetry).Value, TipsBoxTask.TipsBoxLevel.Low);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Item details for a short-term recharge reward. The return callback reopens that tab.
        /// </summary>
        private void OnShortTermRechargeItemSpriteClick(CommonDropItemUIController ctr) {
            Debug.Log("GameActivityUITask::OnShortTermRechargeItemSpriteClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            UITaskManager.ShowProDropItem(ctr.DropItemInfo, () => {
                UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) => {
                    (returnTask as GameActivityUITask).SetupForStartByCustomTabType(GameActivityUIController.ActivityType.ShortTermRecharge);
                });
            });
        }

        /// <summary>
        /// Starts a discount purchase. The item is matched by MallItemID across DiscountItemList,
        /// and the last match wins. A non-zero TotalBuyCountMax is a cap: reaching it returns
        /// silently, as with a max of 5 and 5 bought. Zero means no cap. Otherwise the window is
        /// prepared, its layer pushed, and the count starts at 1.
        /// </summary>
        private void OnTimeLimitedDiscountItemPurchaseButtonClick(GameActivityTimeLimitedDiscountItemController ctrl) {
            currentDiscountItemUIController = ctrl;
            ClientMallItemInfo currItemInfo = null;
            foreach (var itemInfo in GameClient.instance.playerContext.DiscountItemList) {
                if (itemInfo.MallItemID == currentDiscountItemUIController.MallItemId) {
                    currItemInfo = itemInfo;
                }
            }
            if (currItemInfo.TotalBuyCountMax != 0 && currItemInfo.TotalBuyCountMax <= currItemInfo.TotalBuyCount) {
                return;
            }

            ResetSelectItemUIInfo(SelectMultiItemFactoryController.OperationType.BuyItem);
            SceneManager.instance.PushStack(this._selectMultiItemUILayer);
            selectBuyNum = 1;
            UpdateSelectBuyNumWnd(currItemInfo);
        }

        /// <summary>
        /// Shows bought against cap, the count, and the cost for the count. Example: 3 items at a
        /// CurrentGoldPrice of 120 show 360.
        /// </summary>
        private void UpdateSelectBuyNumWnd(ClientMallItemInfo itemInfo) {
            _selectBuyUICtrl.SetReleaseTimesValueLabel(itemInfo.TotalBuyCount, itemInfo.TotalBuyCountMax);
            _selectBuyUICtrl.SetNumberValueLabel(selectBuyNum);
            _selectBuyUICtrl.SetTotalCostGoldValueLabel(selectBuyNum * itemInfo.CurrentGoldPrice);
        }

        /// <summary>
        /// Takes the BuyItem controller from the factory and subscribes the three buy-count
        /// handlers. Runs on each purchase click; OnStop calls ClearContext on this controller.
        /// </summary>
        private void ResetSelectItemUIInfo(SelectMultiItemFactoryController.OperationType type) {
            _selectBuyUICtrl = _selectUIFactoryCtrl.GetSelectUIControllerByType(type);
            _selectBuyUICtrl.EventOnConfirmButtonClick += this.OnBuyNumConfirmButtonClick;
            _selectBuyUICtrl.EventOnCancelButtonClick += this.OnBuyNumCancelButtonClick;
            _selectBuyUICtrl.EventOnUpdateBuyNumButtonClick += this.OnUpdateSelectBuyNumButtonClick;
        }

        /// <summary>
        /// Closes the window first, then checks gold against the item controller's ItemCurrentPrice
        /// times the count. With enough gold the purchase is sent, and onStop re-renders on any
        /// outcome; a success whose Result is 0 shows the success tip. Without enough gold the
        /// lack-money box opens: its first action restarts this task on the discount tab, its
        /// second pauses this one.
        /// </summary>
        private void OnBuyNumConfirmButtonClick() {
            Debug.Log("MallItemGiftListUITask::OnUpdateBuyNumButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            _selectBuyUICtrl.ClearContext();
            SceneManager.instance.RemoveFromStack(this._selectMultiItemUILayer);

            if (GameClient.instance.playerContext.goldMoney >= currentDiscountItemUIController.ItemCurrentPrice * selectBuyNum) {
                MallItemBuyReqNetTask netTask = new MallItemBuyReqNetTask();
                netTask.MallItemID = currentDiscountItemUIController.MallItemId;
                netTask.PurchaseCount = selectBuyNum;
                netTask.onStop += (task) => {
                    MallItemBuyReqNetTask returnTask = task as MallItemBuyReqNetTask;
                    if (returnTask.isSuccess) {
                        if ((task as MallItemBuyReqNetTask).Result == 0) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.MallItemGiftBuySucceed, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        }
                    } else {
                        if (returnTask.isRelogin) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        }
                    }
                    // Re-renders through the implementation method directly, after both success
                    // and failure.
                    UpdateDynamicDataToViewImpl();
                };
                netTask.Start();
            } else {
                UITaskManager.Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name, (task) => {
                    (task as LackMoneyMsgBoxUITask).SetupForStart(new Action(() => {
                        UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (uiTask) => {
                            (uiTask as GameActivityUITask).SetupForStartByCustomTabType(GameActivityUIController.ActivityType.TimeLimitedDiscount);
                        });
                    }), new Action(() => {
                        this.Pause();
                    }));
                });
            }
        }

        /// <summary>
        /// Cancel closes the window and removes its layer from the stack without buying.
        /// </summary>
        private void OnBuyNumCancelButtonClick() {
            Debug.Log("MallItemGiftListUITask::OnUpdateBuyNumButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            _selectBuyUICtrl.ClearContext();
            SceneManager.instance.RemoveFromStack(this._selectMultiItemUILayer);
        }

        /// <summary>
        /// Applies +num or -num to the count and clamps it. With a cap, the maximum is cap minus
        /// bought: cap 10 with 7 bought allows 3, so adding 1 to 3 shows the sold-out tip and
        /// clamps back to 3. Without a cap, gold limits the count by integer division: gold 1000,
        /// price 300, count 4 costs 1200, so the count becomes 3. Finally the count is raised to at
        /// least 1.
        /// </summary>
        private void OnUpdateSelectBuyNumButtonClick(int num) {
            Debug.Log("MallItemGiftListUITask::OnUpdateBuyNumButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            ClientMallItemInfo currItemInfo = null;
            foreach (var itemInfo in GameClient.instance.playerContext.DiscountItemList) {
                if (itemInfo.MallItemID == currentDiscountItemUIController.MallItemId) {
                    currItemInfo = itemInfo;
                }
            }
            if (currItemInfo.TotalBuyCountMax != 0) {
                int canBuyMaxNum = currItemInfo.TotalBuyCountMax - currItemInfo.TotalBuyCount;
                if (selectBuyNum >= canBuyMaxNum && num > 0) {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("TotalPurchaseOut", string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                }
                selectBuyNum += num;
                if (selectBuyNum > canBuyMaxNum) {
                    selectBuyNum = canBuyMaxNum;
                }
            } else {
                selectBuyNum += num;

                if (GameClient.instance.playerContext.goldMoney < selectBuyNum * currItemInfo.CurrentGoldPrice) {
                    selectBuyNum = GameClient.instance.playerContext.goldMoney / currItemInfo.CurrentGoldPrice;
                }
            }

            if (selectBuyNum < 1) {
                selectBuyNum = 1;
            }

            UpdateSelectBuyNumWnd(currItemInfo);
        }

        /// <summary>
        /// Opens details for a discount item found by id. Equip and Jueji use equipment info, and
        /// BattleSoul and CampSoul use kongfu info. Prop uses item info with the item count, Hero
        /// and Soldier use the card info view, and other types do nothing.
        /// </summary>
        private void OnTimeLimitedDiscountItemSpirteClick(int mallItemId) {
            ClientMallItemInfo itemInfo = null;
            foreach (var mallItem in GameClient.instance.playerContext.DiscountItemList) {
                if (mallItem.MallItemID == mallItemId) {
                    itemInfo = mallItem;
                }
            }
            switch(itemInfo.ItemType) {
                case ItemType.Equip: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetEquipInfo((int)itemInfo.ItemID), null, null);
                        });
                    }
                    break;
                case ItemType.Jueji: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetEquipInfo((int)itemInfo.ItemID), null, null);
                        });
                    }
                    break;
                case ItemType.BattleSoul: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetKongfuInfo((int)itemInfo.ItemID), null, null);
                        });
                    }
                    break;
                case ItemType.CampSoul: {
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetKongfuInfo((int)itemInfo.ItemID), null, null);
                        });
                    }
                    break;
                case ItemType.Prop: {
                        UITaskManager.Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, (task) => {
                            (task as ItemInfoUITask).SetupForStart(LogicDataHelper.ConfigDataLoader.GetItemInfo((int)itemInfo.ItemID), itemInfo.ItemCount);
                        });
                    }
                    break;
                case ItemType.Soldier:
                case ItemType.Hero: {
                        ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo((int)itemInfo.ItemID);
                        UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (task) => {
                            (task as CardInfoUITask).SetupOnStart(cardInfo, string.Empty,
                                () => { }, () => {
                                    // The card view's second callback stops the task under the
                                    // inherited name and pauses the GameActivityUITask entry.
                                    UITaskManager.Instance.StopUITask(name);
                                    UITaskManager.Instance.PauseUITask(typeof(GameActivityUITask).Name);
                                }, null);
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Buy-count window controller. It stays null until ResetSelectItemUIInfo first sets it,
        /// which is why OnStop checks it.
        /// </summary>
        public SelectMultiItemUIController _selectBuyUICtrl {
            get;
            set;
        }

        /// <summary>
        /// Opens the card info view. Its first callback restarts this task and its second pauses
        /// the task under the inherited name.
        /// </summary>
        protected void OnSuperCardSpriteClick(ConfCardInfo cardInfo) {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (task) => {
                (task as CardInfoUITask).SetupOnStart(cardInfo, string.Empty,
                    () => {
                        UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, null);
                    }, () => {
                        UITaskManager.Instance.PauseUITask(name);
                    }, null);
            });
        }

        /// <summary>
        /// Requests rank data with input blocked. When the request ends, the rank list is redrawn
        /// from the player context, whatever the outcome.
        /// </summary>
        private void OnTLGRefreshButtonClick() {
            BlockUIInput();
            TimeLimitedSRGachaRankInfoReqNetTask returnTask = new TimeLimitedSRGachaRankInfoReqNetTask();
            returnTask.onStop += (task) => {
                UnblockUIInput();
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.RefreshRankList(GameClient.instance.playerContext.TimeLimitedGachaRankList);
            };
            returnTask.Start();
        }

        private void OnSuperRareGachaOneGetButtonClick() {
            OnGachaClick(false);
        }

        private void OnSuperRareGachaTenGetButtonClick() {
            OnGachaClick(true);
        }

        /// <summary>
        /// Sets isAgain before the single draw, so OnGetOneFinished uses the quick reveal.
        /// </summary>
        private void OnSuperRareGachaGetAgainButtonClick() {
            isAgain = true;
            OnGachaClick(false);
        }

        /// <summary>
        /// Leaves the result display by selecting the gacha tab again and reloading data and view.
        /// </summary>
        private void OnTimeLimitedGachaGetConfirmButtonClick() {
            _mode = GameActivityUIController.ActivityType.TimeLimitedGacha;
            UpdateDynamicDataAndView();
        }

        /// <summary>
        /// Runs one gacha request: a single draw when isContinuousGacha is false, ten otherwise.
        /// After the input guard it refuses once the server time passes the end time, and
        /// CheckGachaGold may open the lack-money box instead. On success it collects the atlases
        /// the drawn cards need and builds a LoadAssetsTask whose onStop handler shows the result.
        /// </summary>
        private void OnGachaClick(bool isContinuousGacha = false) {
            Debug.Log("GameActivity::OnGachaClick");
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            PlayerContext ctx = GameClient.instance.playerContext;

            // TimeLimitedGachaEndTime goes to the DateTime(long) constructor, so it is read as
            // ticks.
            DateTime endDT = new DateTime(ctx.TimeLimitedGachaEndTime);
            if (GameClient.instance.playerContext.CurrentServerTime > endDT) {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AcitivityIsOver", String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                return;
            }

            if (!CheckGachaGold(isContinuousGacha))
                return;

            this.BlockUIInput();
            TimeLimitedSRGachaReqNetTask netTask = new TimeLimitedSRGachaReqNetTask();
            netTask.IsContinuousGacha = isContinuousGacha;
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                TimeLimitedSRGachaReqNetTask onStopNetTask = task as TimeLimitedSRGachaReqNetTask;
                if (onStopNetTask.isSuccess) {
                    // The path set and the dictionary go to LoadAssetsTask. The finished handlers
                    // read the loaded objects back through the task's loadedAssets.
                    Dictionary<string, UnityEngine.Object> loadedAssets = new Dictionary<string, UnityEngine.Object>();
                    HashSet<string> resPaths = new HashSet<string>();
                    _TLGCardListSpriteInfoDict.Clear();
                    tenGetCardInfoList.Clear();

                    // Ten or more card ids take the ten-draw path. Fewer use only the first id.
                    if (onStopNetTask.Msg.CardInsIdList.Count >= 10) {
                        foreach (string cardInsID in onStopNetTask.Msg.CardInsIdList) {
                            // UInt64.Parse throws on an id that is not an unsigned integer.
                            ClientCardInfo cardInfo = ctx.GetClientCardInfoById(UInt64.Parse(cardInsID));
                            tenGetCardInfoList.Add(cardInfo);
                            SpriteInfo spriteInfo = new SpriteInfo(cardInfo.confCardPictureInfo.NormalPicRes);
                            SpriteInfo spriteInfoCutIn = new SpriteInfo(cardInfo.confCardPictureInfo.BattleCutInRes);
                            // Each card needs two atlases: its normal picture and its battle
                            // cut-in. The dictionary keeps one SpriteInfo per atlas path, so ten
                            // cards sharing four atlases request four paths.
                            if (!_TLGCardListSpriteInfoDict.ContainsKey(spriteInfo.atlasPath)) {
                                _TLGCardListSpriteInfoDict.Add(spriteInfo.atlasPath, spriteInfo);
                                resPaths.Add(spriteInfo.atlasPath);
                            }
                            if (!_TLGCardListSpriteInfoDict.ContainsKey(spriteInfoCutIn.atlasPath)) {
                                _TLGCardListSpriteInfoDict.Add(spriteInfoCutIn.atlasPath, spriteInfoCutIn);
                                resPaths.Add(spriteInfoCutIn.atlasPath);
                            }
                        }
                        LoadAssetsTask task1 = new LoadAssetsTask(null, resPaths, loadedAssets);
                        task1.onStop += OnGetTenFinished;
                    } else {
                        string cardInsID = onStopNetTask.Msg.CardInsIdList[0];
                        UInt64 id = UInt64.Parse(cardInsID);
                        ClientCardInfo tmpCardInfo = ctx.GetClientCardInfoById(id);
                        getOneCardInfo = tmpCardInfo;
                        getOneNormalSpriteInfo = new SpriteInfo(tmpCardInfo.confCardPictureInfo.NormalPicRes);
                        resPaths.Add(getOneNormalSpriteInfo.atlasPath);
                        getOneCutInSpriteInfo = new SpriteInfo(tmpCardInfo.confCardPictureInfo.BattleCutInRes);
                        resPaths.Add(getOneCutInSpriteInfo.atlasPath);

                        LoadAssetsTask task1 = new LoadAssetsTask(null, resPaths, loadedAssets);
                        task1.onStop += OnGetOneFinished;
                    }

                    // Input is blocked again after the request's own unblock. OnGetOneFinished or
                    // OnGetTenFinished unblocks it.
                    this.BlockUIInput();
                } else {
                    if (onStopNetTask.isRelogin) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        return;
                    }

                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    return;
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Shows a single-draw result. It unblocks input, re-renders the tab, binds the two loaded
        /// atlases to their SpriteInfo objects, then switches to the result display. Failed lookups
        /// are logged as they occur.
        /// </summary>
        private void OnGetOneFinished(Core.Task task) {
            this.UnblockUIInput();
            UpdateDynamicDataToView(String.Empty);

            LoadAssetsTask loadTask = task as LoadAssetsTask;
            if (loadTask == null) {
                Debug.LogError("Unexpected task.");
                return;
            }
            UnityEngine.Object obj = null;
            bool flag = loadTask.loadedAssets.TryGetValue(getOneNormalSpriteInfo.atlasPath, out obj);
            if (!flag) {
                Debug.LogError(new object[] { "loadedAssets.TryGetValue fail", getOneNormalSpriteInfo.atlasPath });
            }
            GameObject obj1 = obj as GameObject;
            if (obj1 == null) {
                Debug.LogError(new object[] { "Can't get gameobject from asset ", getOneNormalSpriteInfo.atlasPath });
            }
            UIAtlas obj2 = obj1.GetComponent<UIAtlas>();
            if (obj2 == null) {
                Debug.LogError(new object[] { "Can't get UIAtlas from gameobject ", getOneNormalSpriteInfo.atlasPath });
            }
            getOneNormalSpriteInfo.atlas = obj2;

            bool flag2 = loadTask.loadedAssets.TryGetValue(getOneCutInSpriteInfo.atlasPath, out obj);
            if (!flag2) {
                Debug.LogError(new object[] { "loadedAssets.TryGetValue fail", getOneCutInSpriteInfo.atlasPath });
            }
            GameObject obj3 = obj as GameObject;
            if (obj3 == null) {
                Debug.LogError(new object[] { "Can't get gameobject from asset ", getOneCutInSpriteInfo.atlasPath });
            }
            UIAtlas obj4 = obj3.GetComponent<UIAtlas>();
            if (obj4 == null) {
                Debug.LogError(new object[] { "Can't get UIAtlas from gameobject ", getOneCutInSpriteInfo.atlasPath });
            }
            getOneCutInSpriteInfo.atlas = obj4;

            // isAgain selects the quick reveal and is cleared, so the next draw plays the full
            // one.
            if (isAgain) {
                isAgain = false;
                _gameActivityUiCtrl.SwitchMode(GameActivityUIController.ActivityType.ShowTimeLimitedGachaGet);
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.ShowOneGetQuick(getOneCardInfo, getOneNormalSpriteInfo, getOneCutInSpriteInfo);
            } else {
                _gameActivityUiCtrl.SwitchMode(GameActivityUIController.ActivityType.ShowTimeLimitedGachaGet);
                _gameActivityUiCtrl.TimeLimitedGachaUICtrl.ShowOneGet(getOneCardInfo, getOneNormalSpriteInfo, getOneCutInSpriteInfo);
            }
            // The result panel's buttons follow CheckOneGetMode's free or paid mode and show the
            // single-draw price.
            _gameActivityUiCtrl.TimeLimitedGachaUICtrl.CutSceneCtrl.OneGachaGetCtrl.SwitchMode(CheckOneGetMode());
            _gameActivityUiCtrl.TimeLimitedGachaUICtrl.CutSceneCtrl.OneGachaGetCtrl.SetNeedGold(GameClient.instance.configLoader.GetGachaInfo(3).NeedGold);
        }

        /// <summary>
        /// Shows a ten-draw result. It binds each loaded atlas to its SpriteInfo, logging and
        /// skipping any path that failed, then hands the cards and the dictionary to ShowTenGet.
        /// </summary>
        private void OnGetTenFinished(Core.Task task) {
            this.UnblockUIInput();
            UpdateDynamicDataToView(String.Empty);

            LoadAssetsTask loadTask = task as LoadAssetsTask;
            if (loadTask == null) {
                Debug.LogError("Unexpected task.");
                return;
            }

            foreach (KeyValuePair<string, SpriteInfo> kvp in _TLGCardListSpriteInfoDict) {
                UnityEngine.Object tmpObj = null;
                bool flag = loadTask.loadedAssets.TryGetValue(kvp.Value.atlasPath, out tmpObj);
                if (!flag) {
                    Debug.LogError(new object[] { "loadedAssets.TryGetValue fail", kvp.Key });
                } else {
                    GameObject tmpObj1 = tmpObj as GameObject;
                    if (tmpObj1 == null) {
                        Debug.LogError(new object[] { "Can't get gameobject from asset ", kvp.Key });
                    } else {
                        UIAtlas uiAtlasAnim = tmpObj1.GetComponent<UIAtlas>();
                        if (uiAtlasAnim == null) {
                            Debug.LogError(new object[] { "Can't get UIAtlas from gameobject ", kvp.Key });
                        } else {
                            kvp.Value.atlas = uiAtlasAnim;
                        }
                    }
                }
            }

            _gameActivityUiCtrl.SwitchMode(GameActivityUIController.ActivityType.ShowTimeLimitedGachaGet);
            _gameActivityUiCtrl.TimeLimitedGachaUICtrl.ShowTenGet(tenGetCardInfoList, _TLGCardListSpriteInfoDict);
        }

        /// <summary>
        /// A ten draw is charged the configured constant and always goes to CheckGold. A single
        /// draw is charged the gacha info's NeedGold, but skips the gold check while free draws
        /// remain. Example: with 1 free draw left it returns true. With 0 left, 50 gold and a price
        /// of 100, it opens the lack-money box and returns false.
        /// </summary>
        private bool CheckGachaGold(bool isContinuousGacha) {
            ConfGachaInfo info = GameClient.instance.configLoader.GetGachaInfo(3);
            int needGold = isContinuousGacha ? LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.TimeLimitedGachaSSROrTenGetNeedGold).Value : info.NeedGold;

            if (isContinuousGacha) {
                return CheckGold(needGold);
            } else {
                if (GameClient.instance.playerContext.TimeLimitedGachaCountLeft > 0) {
                    return true;
                }
                return CheckGold(needGold);
            }
        }

        /// <summary>
        /// On a shortfall it opens the lack-money box and returns false, so the caller stops. The
        /// box's first action restarts this task; the second pauses it.
        /// </summary>
        private bool CheckGold(int needGold) {
            if (GameClient.instance.playerContext.goldMoney < needGold) {
                UITaskManager.Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name, (task) => {
                    (task as LackMoneyMsgBoxUITask).SetupForStart(new Action(() => {
                        UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, null);
                    }), new Action(() => {
                        this.Pause();
                    }));
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the mode names that OneGachaGetCtrl.SwitchMode takes: Free while free draws
        /// remain, otherwise Gold.
        /// </summary>
        public string CheckOneGetMode() {
            if (GameClient.instance.playerContext.TimeLimitedGachaCountLeft > 0) {
                return "Free";
            } else {
                return "Gold";
            }
        }

        /// <summary>
        /// Opens the score reward window with the box's index, its state narrowed to a byte, and
        /// the box controller itself.
        /// </summary>
        private void OnTLGScoreRewardBoxItemClick(PveInstanceLevelsBoxItemController sender) {
            if (this.state != TaskState.Running || IsBlockUIInput()) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            UITaskManager.Instance.StartUITask<TimeLimitedGachaScoreRewardUITask>(typeof(TimeLimitedGachaScoreRewardUITask).Name, (task) => {
                (task as TimeLimitedGachaScoreRewardUITask).SetupForStart(sender.BoxIndex, (byte)sender.BoxState, sender);
            });
        }

        /// <summary>
        /// Fetches treasure hunt details, then stops this task. The activity test is repeated after
        /// the fetch. If it is still active, the treasure hunt screen opens with this task's name;
        /// otherwise the over tip shows and the main scene starts. A failed fetch shows a retry
        /// tip, and this task keeps running.
        /// </summary>
        protected void OnBeginTreasureHuntButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            this.BlockUIInput();
            OnTreasureHuntDetailInfoNetTask netTask = new OnTreasureHuntDetailInfoNetTask();
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                OnTreasureHuntDetailInfoNetTask returndetailTask = task as OnTreasureHuntDetailInfoNetTask;
                if (returndetailTask.isSuccess) {
                    this.Stop();
                    if (GameClient.instance.playerContext.IsTreasureHuntActive()) {
                        UITaskManager.Instance.StartUITask<TreasureHuntUITask>(typeof(TreasureHuntUITask).Name, (treasureTask) => {
                            (treasureTask as TreasureHuntUITask).SetupForStart(true, name);
                        });
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AcitivityIsOver", String.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                    }

                } else {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRetry, StringTableKeyId.NetTaskFailRetry).Value, TipsBoxTask.TipsBoxLevel.Low);
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Opens the detail view that matches the reward's item type. Prop goes through
        /// UITaskManager.ShowConfItem with a count of 0. Hero and Soldier cards get callbacks that
        /// restart this task or pause it.
        /// </summary>
        protected void OnTreasureHuntRewardItemClick(ItemType itemType, int itemId) {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            switch (itemType) {
                case ItemType.Equip: {
                        ConfEquip equipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(itemId);
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(equipInfo, string.Empty, null);
                        });
                    }
                    break;
                case ItemType.Jueji: {
                        ConfEquip equipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(itemId);
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(equipInfo, string.Empty, null);
                        });
                    }
                    break;
                case ItemType.CampSoul:
                case ItemType.BattleSoul: {
                        ConfKongfu battleSoulInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(itemId);
                        UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (task) => {
                            (task as EquipKongfuDetailUITask).SetupForStart(battleSoulInfo, string.Empty, null);
                        });
                    }
                    break;
                case ItemType.Prop: {
                        ConfItem itemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo(itemId);
                        UITaskManager.ShowConfItem(itemInfo, 0);
                    }
                    break;
                case ItemType.Soldier:
                case ItemType.Hero: {
                        ConfCardInfo itemInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(itemId);
                        UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (task) => {
                            (task as CardInfoUITask).SetupOnStart(itemInfo, string.Empty,
                                () => {
                                    UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, null);
                                }, () => {
                                    UITaskManager.Instance.PauseUITask(name);
                                }, null);
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Buys a VIP profit stage: the first if FirstStageVIP is false, otherwise the second.
        /// Client checks run in order: VIP level, gold, then that the second stage is not already
        /// owned. Server result -1 pauses this task and opens the main scene with the over tip.
        /// Results -2 and -3 show stage-specific tips.
        /// </summary>
        private void OnVIPProfitFunctionBuyButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            bool isFirstStage = !GameClient.instance.playerContext.FirstStageVIP;
            // Example: with FirstStageVIP true, both the level and the price come from the
            // second-stage constants.
            int vipNeedLevel = isFirstStage ? LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_FirstStage_BuyNeedVIPLevel).Value : LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_SecondStage_BuyNeedVIPLevel).Value;
            if (GameClient.instance.playerContext.VIPLevel < vipNeedLevel) {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NotEnoughVIPLevel, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                return;
            }

            int needMoney = isFirstStage ? LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_FirstStage_BuyNeedGold).Value : LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.VIPProfit_SecondStage_BuyNeedGold).Value;
            if (GameClient.instance.playerContext.goldMoney < needMoney) {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.EquipInfoUI_NeedMoreGoldMoney, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                return;
            }

            if (!isFirstStage && GameClient.instance.playerContext.SecondStageVIP) {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitSecondStageBuyTwice, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                return;
            }

            this.BlockUIInput();
            VIPProfitQualificateBuyReqNetTask netTask = new VIPProfitQualificateBuyReqNetTask(isFirstStage);
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                VIPProfitQualificateBuyReqNetTask returnTask = task as VIPProfitQualificateBuyReqNetTask;
                if (returnTask.isSuccess) {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.MallItemGiftBuySucceed, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    UpdateDynamicDataAndView();
                } else {
                    if (returnTask.isRelogin) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (returnTask.Msg.Result == -1) {
                        Pause();
                        UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_AcitivityIsOver, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (returnTask.Msg.Result == -2) {
                        if (isFirstStage) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitFirstStageBuyTwice, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitSecondStageBuyTwice, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        }
                    } else if (returnTask.Msg.Result == -3) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitNotEnoughToBuySecondStage, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Claims the current VIP profit gift. After the reward popup, the explanation message
        /// shows if the second stage has become affordable; otherwise data and view reload. In the
        /// failure branch, result codes are tested before isRelogin.
        /// </summary>
        private void OnVIPProfitItemGetButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            this.BlockUIInput();
            VIPProfitGiftGetReqNetTask netTask = new VIPProfitGiftGetReqNetTask();
            netTask.onStop += (task) => {
                this.UnblockUIInput();

                VIPProfitGiftGetReqNetTask returnTask = task as VIPProfitGiftGetReqNetTask;
                if (returnTask.isSuccess) {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) => {
                        (getItemTask as GetItemUITask).SetupForStart(returnTask.Msg.ItemGet,()=> {
                            if(GameClient.instance.playerContext.IsEnoughToBuySecondStageGift()) {
                                _gameActivityUiCtrl.VIPProfitUICtrl.ShowGItemMsg();
                            } else {
                                UpdateDynamicDataAndView();
                            }
                        });
                    });
                } else {
                    if (returnTask.Msg.Result == -1) {
                        Pause();
                        UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_AcitivityIsOver, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (returnTask.Msg.Result == -2) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitGetRewardTwice, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else if (returnTask.Msg.Result == -3) {
                        if (!GameClient.instance.playerContext.FirstStageVIP) {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitNeedBuyFirstStage, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        } else {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.GameActivityUI_VIPProfitNeedBuySecondStage, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                        }
                    } else if (returnTask.isRelogin) {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFailRelogin, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    } else {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(StringTableKeyId.NetTaskFail, string.Empty).Value, TipsBoxTask.TipsBoxLevel.Low);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Closes the message opened after a gift claim, then reloads data and view.
        /// </summary>
        private void OnGItemMsgConfirmButtonClick() {
            if (IsBlockUIInput() || state != TaskState.Running) {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");

            _gameActivityUiCtrl.VIPProfitUICtrl.HideGItemMsg();
            UpdateDynamicDataAndView();
        }
    }
}
