/*
 * Runs the guild PVE instance screen. It loads one UI layer, hooks up the controller's events
 * once, and builds a per-level list from config tables plus the server's ProGuildInstanceInfo. The
 * `_mode` string then chooses what gets drawn: the level list, a reward box panel, or the
 * server-wide rank and first-kill panel. SetupForStart must run first, because most methods
 * dereference `_proGuildInstanceInfo` without a null check. UpdateDynamicDataCacheImpl fills
 * `_clientGuildInstanceLevelInfoList`, which the sprite collection and view code then read.
 * Sprites are shared through the inherited `_spriteDict`, keyed by asset name. Fight-start and
 * rank requests block UI input until their reply arrives.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Tasks;
using Time = UnityEngine.Time;

namespace Quaterex.ProjectM.Tasks
{
    public class GuildPveUITask : UITaskBaseWithLoading
    {
        /// <summary>
        /// Threshold for a cleared level in UpdateDynamicDataToViewImpl. A
        /// ProGuildInstanceLevelInfo.ProgressPercent at or above it counts as cleared. The play and
        /// level-click handlers instead test equality with the literal 10000.
        /// </summary>
        private const float LevelInfoMaxProgressPercent = 10000f;
        /// <summary>
        /// Set by SetupForStart. It looks up the background's instance info and is sent in every
        /// fight-start request. Other lookups use `_proGuildInstanceInfo.InstanceId` instead, so
        /// the two should name the same instance.
        /// </summary>
        private int _instanceId;
        /// <summary>
        /// Called by the return button handler. When it is null, the return button does nothing.
        /// </summary>
        private Action _returnAction;

        /// <summary>
        /// Server-side state of the instance: level progress, challenge count and pass times.
        /// Replacing it with a different reference in SetupForStart schedules a background reload.
        /// </summary>
        private ProGuildInstanceInfo _proGuildInstanceInfo = null;

        /// <summary>
        /// The level item currently shown as selected. It stays null until SetSelectLevel runs.
        /// Clicking this same item again starts a fight instead of reselecting it.
        /// </summary>
        GuildPveInstanceLevelItemUIController _lastSelectLevelItem = null;//上次选中
        /// <summary>
        /// The last successful level rank reply. It is kept after the mode changes, so its
        /// first-pass card icon keeps counting in the reload check and in sprite collection.
        /// </summary>
        private OnGuildInstanceLevelRankListReqNetTask _returnRankAck = null;

        // 关卡奖励
        private float _lastTimeInfoUpdateTime = 0;

        /// <summary>
        /// One-shot flag set by a reward box click. IsNeedReloadDynamicRes clears it when it
        /// reports a reload.
        /// </summary>
        private bool _needReloadToPveInstanceReward = false;
        /// <summary>
        /// One-shot flag set when SetupForStart receives a new instance info reference.
        /// IsNeedReloadDynamicRes clears it, but only when the reward flag was not already consumed
        /// in the same call.
        /// </summary>
        private bool _needReloadToPveInstanceBG = false;

        /// <summary>
        /// Static box shown in the reward panel. A value of 0 means no box, so no box icons are
        /// collected and the reward list is empty.
        /// </summary>
        private int _currentPveInstanceRewardStaticBoxID = 0;
        /// <summary>
        /// Progress handed to the reward panel, already divided by 100 in the box click handler.
        /// </summary>
        private float _currentPveInstanceRewardProgressValue = 0f;

        //缓存保存boss掉落
        private Dictionary<int, List<string>> _bossDropItemName = new Dictionary<int, List<string>>();
        /// <summary>
        /// Boss bonus icon asset names per level id. Index i here and index i in the matching name
        /// and fragment lists describe the same bonus item.
        /// </summary>
        private Dictionary<int, List<string>> _bossDropItemIcon = new Dictionary<int, List<string>>();
        private Dictionary<int, List<bool>> _bossDropItemIsFragment = new Dictionary<int, List<bool>>();
        private List<ProDropItemInfo> currentLevelBossDropItemList = new List<ProDropItemInfo>();

        /// <summary>
        /// Rebuilt in SortLevelList order by UpdateDynamicDataCacheImpl. A position in this list is
        /// the selection index passed to the controller.
        /// </summary>
        public List<ClientGuildInstanceLevelInfo> _clientGuildInstanceLevelInfoList =new List<ClientGuildInstanceLevelInfo>();
        
        // 是否修改过需要缓存的数据
        private bool _needUpdateDynamicData = true;

        /// <summary>
        /// Typed view of the inherited `_uiCtrl`. It reads as null until OnLoadResComplete assigns
        /// it, or whenever `_uiCtrl` holds another type.
        /// </summary>
        GuildPveUIController _guildPveUIController
        {
            get { return _uiCtrl as GuildPveUIController; }
            set { _uiCtrl = value; }
        }
        /// <summary>
        /// Selects the branch in UpdateDynamicDataToViewImpl: "PveInstance", "InstanceReward" or
        /// "FirsPassPlayer", the last spelled exactly as the switch expects. SetupForStart resets
        /// it to the level list.
        /// </summary>
        private string _mode = "PveInstance";

        /// <summary>
        /// Alias for the inherited `_uiLayer`, assigned when the layer is created in
        /// StartLoadLayerRes.
        /// </summary>
        QuaterexScreenLayer _guildListUILayer
        {
            get { return _uiLayer; }
            set { _uiLayer = value; }
        }

        //constructor
        public GuildPveUITask()
            : base(typeof(GuildPveUITask).Name)
        {

        }

        /// <summary>
        /// Must run before the task loads. It records the caller's return action and the instance,
        /// and it always marks the dynamic data cache stale so the level list is rebuilt. The
        /// comparison below is by reference, so passing the same object with changed contents does
        /// not trigger a background reload. The instance is also published to the shared player
        /// context.
        /// </summary>
        public void SetupForStart(int instanceId, ProGuildInstanceInfo proGuildInstanceInfo, Action returnAction = null)
        {
            _returnAction = returnAction;

            _instanceId = instanceId;
            if (_proGuildInstanceInfo != proGuildInstanceInfo)
            {
                _proGuildInstanceInfo = proGuildInstanceInfo;

                _needReloadToPveInstanceBG = true;
            }
            if (_proGuildInstanceInfo != null)
            {
                _proGuildInstanceInfo.ChallengeCountLeft = proGuildInstanceInfo.ChallengeCountLeft;
            }

            _needUpdateDynamicData = true;
            _mode = "PveInstance";

            // Other code reading the player context sees this instance as the current one from
            // here on, even before the screen loads.
            GameClient.instance.playerContext.CurrGuildInstanceId = _instanceId;
            GameClient.instance.playerContext.CurrGuildInstanceInfo = _proGuildInstanceInfo;
        }
        
        /// <summary>
        /// These four lifecycle overrides add only a log line before deferring to the base class.
        /// </summary>
        protected override bool OnStart()
        {
            Debug.Log("GuildPveUITask::OnStart");
            return base.OnStart();
        }

        protected override void OnStop()
        {
            Debug.Log("GuildPveUITask::OnStop");
            base.OnStop();
        }

        protected override bool OnResume()
        {
            Debug.Log("GuildPveUITask::OnResume");
            return base.OnResume();
        }

        protected override void OnPause()
        {
            Debug.Log("GuildPveUITask::OnPause");
            base.OnPause();
        }

        /// <summary>
        /// Runs once the layer's resources are loaded. It pushes the layer onto the scene stack,
        /// and the first time only, it finds the controller and subscribes every handler. It then
        /// draws the current data and releases input. The null guard keeps later loads from
        /// subscribing the handlers a second time, which would run each handler twice per click.
        /// </summary>
        protected override void OnLoadResComplete()
        {
            Debug.Log("GuildPveUITask::OnLoadResComplete");
            SceneManager.instance.PushStack(_uiLayer);

            if (_guildPveUIController == null)
            {
                // Passing true also searches inactive children, so a controller on a hidden object
                // is still found. The first match is used.
                var list = _uiLayer.GetComponentsInChildren<GuildPveUIController>(true);
                if (list.Length == 0)
                {
                    // A prefab without the controller stops loading here, because every later step
                    // needs it.
                    throw new Exception("GuildUIController can not find");
                }
                _guildPveUIController = list[0];

                _guildPveUIController.EventOnMainUIButtonClick += _guildPveUIController_EventOnMainUIButtonClick;
                _guildPveUIController.EventOnReturnButtonClick += _guildPveUIController_EventOnReturnButtonClick;
                _guildPveUIController.EventOnBigRankingListButtonClick += _guildPveUIController_EventOnBigRankingListButtonClick;
                _guildPveUIController.EventOnRankingListButtonClick += _guildPveUIController_EventOnRankingListButtonClick;
                _guildPveUIController.EventOnPlayButtonClick += _guildPveUIController_EventOnPlayButtonClick;
                _guildPveUIController.EventOnLevelItemUIPrefabClick += _guildPveUIController_EventOnLevelItemUIPrefabClick;
                _guildPveUIController.EventOnPveInstaceLevelsBoxItemClick += _guildPveUIController_EventOnPveInstaceLevelsBoxItemClick;
                // Close and confirm on the reward panel share one handler; both just hide the
                // panel.
                _guildPveUIController.GuildPveInstanceReward.EventOnCloseButtonClick += GuildPveInstanceReward_EventOnCloseButtonClick;
                _guildPveUIController.GuildPveInstanceReward.EventOnConfirmButtonClick += GuildPveInstanceReward_EventOnCloseButtonClick;
                _guildPveUIController.EventOnTipsGuildInfoConfirmButtonClick += _guildPveUIController_EventOnTipsGuildInfoConfirmButtonClick;
                _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.EventOnCloseButtonClick += mGuildPveQuanFuRankingandFirstKillUIController_EventOnCloseButtonClick;
                // The chosen and unchosen first-kill tab events go to the same handler, so either
                // click shows the first-kill page. The same holds for the ranking tab below.
                _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.EventOnQuanFuFirstKillClick += mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuFirstKillClick;
                _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.EventOnQuanFuFirstKillUNChoosenClick += mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuFirstKillClick;
                _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.EventOnQuanFuRankingChoosenClick += mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuRankingChoosenClick;
                _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.EventOnQuanFuRankingUNChoosenClick += mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuRankingChoosenClick;
                _guildPveUIController.GuildPveInstanceRanking.EventOnCloseButtonClick += GuildPveInstanceRanking_EventOnCloseButtonClick;
            }

            // Drawing happens before input is released, so a click cannot land on a half-filled
            // view.
            UpdateDynamicDataToView(_storedUpdateViewParam);

            UnblockUIInput();
        }

        /// <summary>
        /// Finds or creates the UI layer for the instance prefab with a single resource path. The
        /// base class's finish callback is attached to the layer's events so it fires when loading
        /// completes.
        /// </summary>
        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneMgr = SceneManager.instance;
            _guildListUILayer = sceneMgr.FindOrCreateLayer(
                "GuildPveInstanceUIPrefab",
                ScreenLayerType.UI,
                new[] { ResourcePathHelper.GetResPath("GuildPveInstanceUIPrefab") });
            _guildListUILayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// Reports at most one reason per call, in a fixed order: reward box, then background, then
        /// first-kill card. The two flags are cleared as they are reported. The card check sets no
        /// flag, so it keeps returning true while that card's icon is missing from `_spriteDict`.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            if (_needReloadToPveInstanceReward)
            {
                _needReloadToPveInstanceReward = false;
                return true;
            }

            if (_needReloadToPveInstanceBG)
            {
                _needReloadToPveInstanceBG = false;
                return true;
            }
            // 是否需要重新加载资源
            if (null != _returnRankAck
                && _returnRankAck.mGuildInstanceLevelRankListAck.FirstPassPlayerCardId != 0)
            {
                string assetBundleName = null;
                string assetName = null;
                bool isFragment = false;
                // Resolves the first-pass card to its asset bundle name. An empty result means no
                // icon, so no reload is requested for it.
                PlayerContext.GetDetailFromItemIdAndType(ItemType.ITEM_CARD, _returnRankAck.mGuildInstanceLevelRankListAck.FirstPassPlayerCardId, out assetBundleName, out assetName, ref isFragment);
                if (!string.IsNullOrEmpty(assetBundleName) && !_spriteDict.ContainsKey(assetBundleName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The only staleness signal is `_needUpdateDynamicData`. SetupForStart is the only method
        /// that raises it, so the click handlers never rebuild the level list.
        /// </summary>
        protected override bool IsNeedUpdateDynamicDataCache()
        {
            if (_needUpdateDynamicData)
            {
                _needUpdateDynamicData = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the sprite map with every image the screen may need: the background, level
        /// pictures for each difficulty, reward box items, guild level pictures, boss drop items
        /// and the first-pass card. Each key is the asset name. The background is added first
        /// without a ContainsKey check, so the dictionary passed in must not already hold that key
        /// or Dictionary.Add throws.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // 背景图
            ClientPveInstanceInfo mClientPveInstanceInfo = GameClient.instance.playerContext.GetInstanceInfoById(_instanceId);
            spriteDict.Add(mClientPveInstanceInfo.ConfPveInstanceInfo.LevelsUIBackGround, new SpriteInfo(mClientPveInstanceInfo.ConfPveInstanceInfo.LevelsUIBackGround));
            // The difficulty list position picks the difficulty key: 0 is Easy, 1 is Hard and 2 is
            // Hell.
            for (int i1 = 0; i1 < mClientPveInstanceInfo.ConfPveInstanceInfo.InstanceDifficultList.Count; ++i1)
            {
                String mDifficultType = null;
                if (i1 == 0)
                {
                    mDifficultType = "InstanceDifficultType_Easy";
                }
                else if (i1 == 1)
                {
                    mDifficultType = "InstanceDifficultType_Hard";
                }
                else if (i1 == 2)
                {
                    mDifficultType = "InstanceDifficultType_Hell";
                }
                ClientPveInstanceDifficultInfo mClientPveInstanceDifficultInfo = mClientPveInstanceInfo.GetDifficultInfo(mDifficultType);
                foreach (ClientPveLevelInfo mClientPveLevelInfo in mClientPveInstanceDifficultInfo.LevelList)
                {
                    // Levels can share a picture, so each asset is added only once.
                    if (!spriteDict.ContainsKey(mClientPveLevelInfo.ConfPveLevelInfo.Picture))
                    {
                        spriteDict.Add(mClientPveLevelInfo.ConfPveLevelInfo.Picture, new SpriteInfo(mClientPveLevelInfo.ConfPveLevelInfo.Picture));
                    }
                }
            }
            
            // Only a reward box chosen through a box click contributes its items' icons.
            if (_currentPveInstanceRewardStaticBoxID != 0)
            {
                ConfStaticBox mConfStaticBox = LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(_currentPveInstanceRewardStaticBoxID);
                foreach (StaticBoxContent mStaticBoxContent in mConfStaticBox.Content)
                {
                    //icon
                    string mAssetBundleName = null;
                    string mAssetName = null;
                    bool mIsFragment = false;
                    PlayerContext.GetDetailFromItemIdAndType(mStaticBoxContent.Type, mStaticBoxContent.Id, out mAssetBundleName, out mAssetName, ref mIsFragment);
                    if (!string.IsNullOrEmpty(mAssetBundleName) && !spriteDict.ContainsKey(mAssetBundleName))
                    {
                        spriteDict.Add(mAssetBundleName, new SpriteInfo(mAssetBundleName));
                    }
                }
            }
            
            // PveInstance
            ConfPveInstanceInfo mConfPveInstanceInfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(_proGuildInstanceInfo.InstanceId);
            ConfGuildInstanceLevelListInfo mConfGuildInstanceLevelListInfo = LogicDataHelper.ConfigDataLoader.GetGuildInstanceLevelListInfo(mConfPveInstanceInfo.GuildInstanceLevelListId);
            // Reads the list built by UpdateDynamicDataCacheImpl, so an empty list adds no level
            // pictures or drop icons.
            foreach (ClientGuildInstanceLevelInfo mClientGuildInstanceLevelInfo in _clientGuildInstanceLevelInfoList)
            {
                //关卡image
                if (!string.IsNullOrEmpty(mClientGuildInstanceLevelInfo.mConfPveLevelInfo.Picture) && !spriteDict.ContainsKey(mClientGuildInstanceLevelInfo.mConfPveLevelInfo.Picture))
                {
                    spriteDict.Add(mClientGuildInstanceLevelInfo.mConfPveLevelInfo.Picture, new SpriteInfo(mClientGuildInstanceLevelInfo.mConfPveLevelInfo.Picture));
                }
                //掉落物品Image
                foreach (PveLevelInfoBossItemDropList dropinfo in mClientGuildInstanceLevelInfo.mConfPveLevelInfo.BossItemDropList)
                {
                    // Drop slots with no item type or an id of 0 are empty config rows and are
                    // skipped.
                    if (dropinfo.Type == ItemType.ITEM_NONE || dropinfo.Id == 0)
                        continue;
                    String assetBundleName = null;
                    String assetName = null;
                    bool isFragment = false;
                    PlayerContext.GetDetailFromItemIdAndType(dropinfo.Type, dropinfo.Id, out assetBundleName, out assetName, ref isFragment);
                    if (!string.IsNullOrEmpty(assetBundleName) && !spriteDict.ContainsKey(assetBundleName))
                    {
                        spriteDict.Add(assetBundleName, new SpriteInfo(assetBundleName));
                    }
                }
            }


            //背景
            if (!string.IsNullOrEmpty(mConfPveInstanceInfo.LevelsUIBackGround)
                && !spriteDict.ContainsKey(mConfPveInstanceInfo.LevelsUIBackGround))
            {
                spriteDict.Add(mConfPveInstanceInfo.LevelsUIBackGround, new SpriteInfo(mConfPveInstanceInfo.LevelsUIBackGround));
            }

            // 全服首杀； 关卡奖励图片
            if (null != _returnRankAck
                && _returnRankAck.mGuildInstanceLevelRankListAck.FirstPassPlayerCardId != 0)
            {
                string assetBundleName = null;
                string assetName = null;
                bool isFragment = false;
                PlayerContext.GetDetailFromItemIdAndType(ItemType.ITEM_CARD, _returnRankAck.mGuildInstanceLevelRankListAck.FirstPassPlayerCardId, out assetBundleName, out assetName, ref isFragment);
                if (!string.IsNullOrEmpty(assetBundleName) && !spriteDict.ContainsKey(assetBundleName))
                {
                    spriteDict.Add(assetBundleName, new SpriteInfo(assetBundleName));
                }
            }
        }

        /// <summary>
        /// First works out which levels are unlocked and which one to select, then draws the branch
        /// chosen by `_mode`. The unlock pass runs in every mode and only ever clears locks. Each
        /// cleared level unlocks itself and the next level, and moves the selection to that next
        /// level.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            //选中的LevelId
            int selectIndex = 0;
            // 看哪一关可玩
            for (int i1 = 0; i1 < _clientGuildInstanceLevelInfoList.Count; i1++)
            {
                ClientGuildInstanceLevelInfo mClientGuildInstanceLevelInfo = _clientGuildInstanceLevelInfoList[i1];
                if (null != mClientGuildInstanceLevelInfo.mProGuildInstanceLevelInfo)
                {
                    // Example with four levels: levels 0 and 1 at 10000, level 2 at 3000, level 3
                    // without server info. At i=0, levels 0 and 1 are unlocked and the selection
                    // is 1. At i=1, level 2 is unlocked and the selection is 2. Levels 2 and 3
                    // change nothing, so level 2 ends up selected and level 3 stays locked. With
                    // nothing cleared, the selection stays 0.
                    if (mClientGuildInstanceLevelInfo.mProGuildInstanceLevelInfo.ProgressPercent >= LevelInfoMaxProgressPercent)
                    {
                        selectIndex = i1;

                        mClientGuildInstanceLevelInfo.isLock = false;
                        // 解锁下一个
                        if (i1 < _clientGuildInstanceLevelInfoList.Count - 1)
                        {
                            _clientGuildInstanceLevelInfoList[i1 + 1].isLock = false;
                            selectIndex = i1 + 1;
                        }
                    }
                }
            }
            // A mode outside the three handled values only logs an error and draws nothing.
            switch (_mode)
            {
                case "PveInstance":
                    {
                        // PveInstance
                        ConfPveInstanceInfo mConfPveInstanceInfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(_proGuildInstanceInfo.InstanceId);

                        _guildPveUIController.SetLevelsBackGround(mConfPveInstanceInfo.LevelsUIBackGround, _spriteDict);//位于中部背景

                        //关卡列表-------
                        GuildPveInstanceLevelItemUIController mGuildPveInstanceLevelItemUIController = _guildPveUIController.SetGuildInstanceLevelInfoList(_clientGuildInstanceLevelInfoList, selectIndex, _spriteDict);
                        if (null != mGuildPveInstanceLevelItemUIController)
                        {
                            SetSelectLevel(mGuildPveInstanceLevelItemUIController);

                            // `_lastSelectLevelItem` was set by SetSelectLevel just above, so the
                            // list scrolls to the new selection.
                            _guildPveUIController.SetScrollValue(_lastSelectLevelItem.mIndex);
                        }
                        else
                        {
                            Debug.LogError("SetSelectLevel Fail");
                        }
                        break;
                    }
                case "InstanceReward":
                    {
                        // PveInstanceLevel
                        List<ProDropItemInfo> mProDropItemInfoList = new List<ProDropItemInfo>();
                        // Each box content entry becomes a drop item, with its type cast to the
                        // protocol's int. When box id is 0 the panel gets an empty list.
                        if (_currentPveInstanceRewardStaticBoxID != 0)
                        {
                            ConfStaticBox mConfStaticBox = LogicDataHelper.ConfigDataLoader.GetStaticBoxInfo(_currentPveInstanceRewardStaticBoxID);
                            foreach (StaticBoxContent mStaticBoxContent in mConfStaticBox.Content)
                            {
                                ProDropItemInfo mProDropItemInfo = new ProDropItemInfo();
                                mProDropItemInfo.Type = (int)mStaticBoxContent.Type;
                                mProDropItemInfo.Id = mStaticBoxContent.Id;
                                mProDropItemInfo.Num = mStaticBoxContent.Num;
                                mProDropItemInfoList.Add(mProDropItemInfo);
                            }
                        }
                        _guildPveUIController.GuildPveInstanceReward.SetPveInstanceRewardInfo(_currentPveInstanceRewardProgressValue, mProDropItemInfoList, _spriteDict);
                        break;
                    }
                case "FirsPassPlayer":
                    {
                        // The rank mode needs a stored reply. Without one, nothing is drawn and
                        // the panel is left as it was.
                        if (null == _returnRankAck)
                        {
                            Debug.LogError("No Level Rank Info");
                            return;
                        }
                        //全服排行
                        List<ProGuildInstanceLevelRankInfo> rankList = _returnRankAck.mGuildInstanceLevelRankListAck.LevelRankList;
                        _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.SetQuanFuLevelRankingInfo(rankList);

                        //全服首杀
                        GuildInstanceLevelRankListAck mGuildInstanceLevelRankListAck = _returnRankAck.mGuildInstanceLevelRankListAck;
                        // The first-kill section takes the card, the guild name, the player name
                        // and level, and the pass time formatted by
                        // GuildDetailInfoUITak.GetTimeString.
                        _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.SetFirstKillerInfo(
                            mGuildInstanceLevelRankListAck.FirstPassPlayerCardId,
                            mGuildInstanceLevelRankListAck.FirstPassGuildName,
                            mGuildInstanceLevelRankListAck.FirstPassPlayerName,
                            mGuildInstanceLevelRankListAck.FirstPassPlayerLevel,
                            GuildDetailInfoUITak.GetTimeString(mGuildInstanceLevelRankListAck.FirstPassTime),
                            _spriteDict);

                        // The panel opens on the ranking tab each time new rank data arrives.
                        _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.ShowQuanFuRanking();
                        break;
                    }
                default:
                    {
                        Debug.LogError("GuildPveUitask::UpdateDynamicDataCacheImpl Mode Error");
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds two caches from the level order in config. The first pass fills the per-level
        /// boss bonus icon, name and fragment lists. A level id repeated in SortLevelList is filled
        /// only once. Entries are appended even when the asset lookup returns null, so each list
        /// stays aligned with BossbonusItemList by index.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl()
        {
            _bossDropItemIcon.Clear();
            _bossDropItemIsFragment.Clear();
            _bossDropItemName.Clear();
            // 关卡boss掉落物信息
            ConfPveInstanceInfo mConfPveInstanceInfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(_proGuildInstanceInfo.InstanceId);
            ConfGuildInstanceLevelListInfo mConfGuildInstanceLevelListInfo = LogicDataHelper.ConfigDataLoader.GetGuildInstanceLevelListInfo(mConfPveInstanceInfo.GuildInstanceLevelListId);
            foreach (int SortLevelId in mConfGuildInstanceLevelListInfo.SortLevelList)
            {
                ConfPveLevelInfo mConfPveLevelInfo = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(SortLevelId);
                ClientPveLevelInfo mClientPveLevelInfo = new ClientPveLevelInfo(mConfPveLevelInfo);
                //添加boss额外掉落
                if (!_bossDropItemName.ContainsKey(mClientPveLevelInfo.LevelId))
                {
                    _bossDropItemName.Add(mClientPveLevelInfo.LevelId, new List<string>());
                    _bossDropItemIcon.Add(mClientPveLevelInfo.LevelId, new List<string>());
                    _bossDropItemIsFragment.Add(mClientPveLevelInfo.LevelId, new List<bool>());

                    foreach (var itemKvp in mClientPveLevelInfo.BossbonusItemList)
                    {
                        string assetBundleName = null;
                        string assetName = null;
                        bool isFragment = false;
                        PlayerContext.GetDetailFromItemIdAndType(itemKvp.Key, itemKvp.Value, out assetBundleName, out assetName, ref isFragment);
                        //添加icon
                        _bossDropItemIcon[mClientPveLevelInfo.LevelId].Add(assetBundleName);
                        //添加物品名称
                        _bossDropItemName[mClientPveLevelInfo.LevelId].Add(assetName);

                        _bossDropItemIsFragment[mClientPveLevelInfo.LevelId].Add(isFragment);
                    }
                }
            }
            // Second pass: only the first level in config order starts unlocked.
            // UpdateDynamicDataToViewImpl later unlocks more from server progress.
            bool isFirstLevel = true;
            _clientGuildInstanceLevelInfoList.Clear();
            foreach (int SortLevelId in mConfGuildInstanceLevelListInfo.SortLevelList)
            {
                ClientGuildInstanceLevelInfo mClientGuildInstanceLevelInfo = new ClientGuildInstanceLevelInfo(SortLevelId);
                mClientGuildInstanceLevelInfo.isLock = !isFirstLevel;
                isFirstLevel = false;
                // Keeps a reference to the server instance info, not a copy, on each level entry.
                mClientGuildInstanceLevelInfo.ownerProGuildInstanceInfo = _proGuildInstanceInfo; //所属协议结构体数据
                // Matches server progress to the level by id. If several entries share the id, the
                // last one wins. With no match, mProGuildInstanceLevelInfo keeps whatever the
                // constructor gave it; the view code treats null as no progress.
                foreach (ProGuildInstanceLevelInfo mProGuildInstanceLevelInfo in _proGuildInstanceInfo.LevelInfo)
                {
                    if (mProGuildInstanceLevelInfo.LevelId == SortLevelId)
                    {
                        mClientGuildInstanceLevelInfo.mProGuildInstanceLevelInfo = mProGuildInstanceLevelInfo;
                    }
                }

                _clientGuildInstanceLevelInfoList.Add(mClientGuildInstanceLevelInfo);
            }
        }

        /// <summary>
        /// Refreshes the quick-pass state about once a second, using the Unity frame clock. It
        /// always returns true. The timestamp is updated even before the controller exists, so the
        /// first real refresh can be up to a second late.
        /// </summary>
        protected override bool OnTick()
        {
            if (Time.time - _lastTimeInfoUpdateTime > 1)
            {
                _lastTimeInfoUpdateTime = Time.time;

                if (null == _guildPveUIController)
                {
                    return true;
                }

                // Server fields are DateTime tick counts and must be in DateTime's valid range, or
                // the constructor throws. A pass time equal to DateTime.MaxValue means the
                // instance is not yet passed.
                DateTime mQuickyPassTime = new DateTime(_proGuildInstanceInfo.QuickyPassTime);
                DateTime mServerTime = GameClient.instance.playerContext.CurrentServerTime;
                DateTime mPassTime = new DateTime(_proGuildInstanceInfo.InstancePassTime);
                // A finished instance succeeds when it passed at or before the deadline D. An
                // unfinished one fails once server time is past D. Otherwise the countdown to D is
                // shown. For example, unfinished at D minus 120 seconds shows the countdown, and
                // at D plus 1 second shows failure.
                if (mPassTime != DateTime.MaxValue && _proGuildInstanceInfo.Status == (int)InstanceStatus.InstanceStatus_Finish)
                {
                    // 已经完成
                    if (mPassTime <= mQuickyPassTime)
                    {
                        _guildPveUIController.SetQuckPassSucced(true);
                    }
                    else
                    {
                        _guildPveUIController.SetQuckPassSucced(false);
                    }
                }
                else if (mServerTime > mQuickyPassTime)
                {
                    _guildPveUIController.SetQuckPassSucced(false);
                }
                else
                {
                    _guildPveUIController.SetQuickPassMessage(GameClient.instance.playerContext.GetCountDownTimeString(mQuickyPassTime));
                }

            }
            return true;
        }

        private void _guildPveUIController_EventOnReturnButtonClick(GuildPveUIController obj)
        {
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnReturnButtonClick");
            // Like every guarded handler here, this ignores clicks while input is blocked by a
            // pending request or while the task is not running, for example while paused behind
            // the battle.
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            if (null != _returnAction)
            {
                _returnAction();
            }
        }

        private void _guildPveUIController_EventOnMainUIButtonClick(GuildPveUIController obj)
        {
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnMainUIButtonClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            // Navigation to the main UI is handled by the base class.
            OnUIMainUIButtonClick();
        }

        //开始战斗
        private void _guildPveUIController_EventOnPlayButtonClick(GuildPveUIController obj)
        {
            // Starts a fight on the selected level. The cheap client-side checks run first, so a
            // cleared level or zero challenges shows a tip without a request. Otherwise input is
            // blocked, the request is sent, and the reply either opens the battle or maps its
            // result code to a tip or panel.
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnPlayButtonClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            if (null == _lastSelectLevelItem)
            {
                Debug.LogError("Not Have last selectLevel");
                return;
            }
            if (null != _lastSelectLevelItem.mProGuildInstanceLevelInfo && _lastSelectLevelItem.mProGuildInstanceLevelInfo.ProgressPercent == 10000)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_PveLevelEnd", "GuildPveBattleTips_PveLevelEnd").Value, 2);
                return;
            }
            // Only exactly zero is stopped here; any other value sends the request.
            if (_proGuildInstanceInfo.ChallengeCountLeft == 0)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_ChallengeCountNotEnough", "GuildPveBattleTips_ChallengeCountNotEnough").Value, 2);
                return;
            }
            // Blocking before sending makes repeat clicks fall into the guard above until onStop
            // releases input.
            BlockUIInput();

            int LevelId = _lastSelectLevelItem.mConfPveLevelInfo.LevelId;
            // The selected level's server info is stored in the guild context before the request,
            // and it stays there even if the request fails.
            GameClient.instance.playerContext.GuildCtx.lastGuildInstanceLevelInfo = _lastSelectLevelItem.mProGuildInstanceLevelInfo;
            var netTask = new PVEGuildInstanceFightStartReqNetTask(_instanceId, LevelId);
            netTask.onStop += (task) =>
            {
                var returnTask = task as PVEGuildInstanceFightStartReqNetTask;
                UnblockUIInput();
                // On success this task is paused first, then PveBattleTask is started. Its setup
                // receives the instance, the level, the fight status and the challenger time from
                // the reply.
                if (netTask.isSuccess)
                {
                    this.Pause();
                    UITaskManager.Instance.StartUITask<PveBattleTask>(typeof(PveBattleTask).Name, (battleTask) =>
                    {
                        //仍然需要发送副本相关的信息
                        battleTask.SetupForGuildPveBattle(returnTask.InstanceId, returnTask.LevelId, returnTask.Ack.FightStatus, returnTask.Ack.ChallengerLeftTime);
                    });
                }
                else if (netTask.Ack.Result == -1)
                {
                    _guildPveUIController.ShowTipsGuildPVEUI(returnTask.Ack.ChallengerName,
                                                             PlayerContext.GetGuildTitleStr((GuildTitle)returnTask.Ack.ChallengerTitleId),
                                                             returnTask.Ack.ChallengerLeftTime);
                }
                else if (netTask.Ack.Result == -2)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_ChallengeCountNotEnough", "GuildPveBattleTips_ChallengeCountNotEnough").Value, 2);
                }
                else if (netTask.Ack.Result == -3)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_PveLevelEnd", "GuildPveBattleTips_PveLevelEnd").Value, 2);
                }
                else if (netTask.Ack.Result == -4)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_PveLevelNotValid", "GuildPveBattleTips_PveLevelNotValid").Value, 2);
                }
                else
                {
                    if (returnTask.isRelogin) TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    else TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                }
            };
            netTask.Start();
        }

        //排行榜
        private void _guildPveUIController_EventOnRankingListButtonClick(GuildPveUIController uiCtrl)
        {   
            // Fetches the level rank list for the selected level. Without a selection the request
            // is never made. On success the reply is stored, the mode switches to the rank view,
            // and the update reruns with that stored reply. Both IsNeedReloadDynamicRes and
            // CollectAllSpriteForLoadDynamicRes read the reply for the first-pass card icon.
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnRankingListButtonClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            if (null == _lastSelectLevelItem)
            {
                Debug.LogError("Not Have last selectLevel");
                return;
            }
            BlockUIInput();
            // The instance id comes from the controller's own instance info, not from
            // `_instanceId`.
            OnGuildInstanceLevelRankListReqNetTask netTask = new OnGuildInstanceLevelRankListReqNetTask(uiCtrl.mProGuildInstanceInfo.InstanceId, _lastSelectLevelItem.mConfPveLevelInfo.LevelId);
            netTask.onStop += (task) =>
            {
                UnblockUIInput();
                OnGuildInstanceLevelRankListReqNetTask returnTask = task as OnGuildInstanceLevelRankListReqNetTask;
                if (returnTask.isSuccess)
                {
                    _returnRankAck = returnTask;

                    _mode = "FirsPassPlayer";
                    UpdateDynamicDataAndView();
                }
                else if (returnTask.isRelogin) TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value, 2);
                else TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value, 2);
            };
            netTask.Start();
        }

        //排行榜
        private void _guildPveUIController_EventOnBigRankingListButtonClick(GuildPveUIController uiCtrl)
        {
            // Fetches the instance-wide damage ranking. No selected level is needed. On success
            // the ranking panel is filled directly, without changing `_mode` or reloading sprites.
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnBigRankingListButtonClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            OnGuildInstanceDamageRankListReqNetTask netTask = new OnGuildInstanceDamageRankListReqNetTask(uiCtrl.mProGuildInstanceInfo.InstanceId);
            netTask.onStop += (task) =>
            {
                UnblockUIInput();
                OnGuildInstanceDamageRankListReqNetTask returnTask = task as OnGuildInstanceDamageRankListReqNetTask;
                if (returnTask.isSuccess)
                {
                    List<ProGuildInstanceDamageRankInfo> RankList = returnTask.mGuildInstanceDamageRankListAck.DamageRankList;
                    _guildPveUIController.GuildPveInstanceRanking.SetGuildPveInstanceRankingInfo(RankList);
                }
                else if (returnTask.isRelogin) TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value, 2);
                else TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value, 2);
            };
            netTask.Start();
        }

        /// <summary>
        /// A locked level only shows the unlock condition. The first click on an unlocked level
        /// selects it. A second click on the already selected level acts like the play button: the
        /// same checks, the same request and the same reply handling.
        /// </summary>
        private void _guildPveUIController_EventOnLevelItemUIPrefabClick(GuildPveInstanceLevelItemUIController itemUICtrl)
        {
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnLevelItemUIPrefabClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            if (itemUICtrl.mClientGuildInstanceLevelInfo.isLock)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveUnlockCondition", "GuildPveUnlockCondition").Value, 2);
                return;
            }

            //boss情况
            List<SpriteInfo> spriteList = new List<SpriteInfo>();
            int LevelId = itemUICtrl.mConfPveLevelInfo.LevelId;
            if (_bossDropItemIcon.ContainsKey(LevelId))
            {
                foreach (string iconDropItem in _bossDropItemIcon[LevelId])
                {
                    SpriteInfo mSpriteInfo;
                    if (!string.IsNullOrEmpty(iconDropItem) && _spriteDict.TryGetValue(iconDropItem, out mSpriteInfo))
                    {
                        spriteList.Add(mSpriteInfo);
                    }
                    else
                    {
                        spriteList.Add(null);
                    }
                }
            }
            // Reference comparison: the item must be the very controller already selected, not
            // just one for the same level.
            if (_lastSelectLevelItem == itemUICtrl)
            {
                if (null != itemUICtrl.mProGuildInstanceLevelInfo && itemUICtrl.mProGuildInstanceLevelInfo.ProgressPercent == 10000)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_PveLevelEnd", "GuildPveBattleTips_PveLevelEnd").Value, 2);
                    return;
                }
                if (_proGuildInstanceInfo.ChallengeCountLeft == 0)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_ChallengeCountNotEnough", "GuildPveBattleTips_ChallengeCountNotEnough").Value, 2);
                    return;
                }
                    
                BlockUIInput();
                
                int levelId = itemUICtrl.mConfPveLevelInfo.LevelId;
                // `_lastSelectLevelItem` is the clicked item here, so this stores the clicked
                // level's server info.
                GameClient.instance.playerContext.GuildCtx.lastGuildInstanceLevelInfo = _lastSelectLevelItem.mProGuildInstanceLevelInfo;
                var netTask = new PVEGuildInstanceFightStartReqNetTask(_instanceId, levelId);
                netTask.onStop += (task) =>
                {
                    var returnTask = task as PVEGuildInstanceFightStartReqNetTask;
                    UnblockUIInput();
                    if (netTask.isSuccess)
                    {
                        this.Pause();
                        UITaskManager.Instance.StartUITask<PveBattleTask>(typeof(PveBattleTask).Name, (battleTask) =>
                        {
                            //仍然需要发送副本相关的信息
                            battleTask.SetupForGuildPveBattle(returnTask.InstanceId, returnTask.LevelId, returnTask.Ack.FightStatus, returnTask.Ack.ChallengerLeftTime);
                        });
                    }
                    else if (netTask.Ack.Result == -1)
                    {
                        _guildPveUIController.ShowTipsGuildPVEUI(returnTask.Ack.ChallengerName, 
                                                                 PlayerContext.GetGuildTitleStr((GuildTitle)returnTask.Ack.ChallengerTitleId),
                                                                 returnTask.Ack.ChallengerLeftTime);
                    }
                    else if (netTask.Ack.Result == -2)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_ChallengeCountNotEnough", "GuildPveBattleTips_ChallengeCountNotEnough").Value, 2);
                    }
                    else if (netTask.Ack.Result == -3)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_PveLevelEnd", "GuildPveBattleTips_PveLevelEnd").Value, 2);
                    }
                    else if (netTask.Ack.Result == -4)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_PveLevelNotValid", "GuildPveBattleTips_PveLevelNotValid").Value, 2);
                    }
                    else
                    {
                        if (returnTask.isRelogin) TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                        else TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                };
                netTask.Start();
            }
            else
            {
                // Selecting again fills the detail panels but does not redraw the list or scroll.
                SetSelectLevel(itemUICtrl);
            }
        }

        /// <summary>
        /// Switches to the reward panel for the clicked box. The reload flag makes the next
        /// IsNeedReloadDynamicRes call report true once, so the box's item icons are collected. The
        /// progress value is divided by 100: a BoxProgressValue of 5000 becomes 50.0.
        /// </summary>
        private void _guildPveUIController_EventOnPveInstaceLevelsBoxItemClick(PveInstanceLevelsBoxItemController itemUICtrl)
        {
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnPveInstaceLevelsBoxItemClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            _mode = "InstanceReward";
            _needReloadToPveInstanceReward = true;
            _currentPveInstanceRewardStaticBoxID = itemUICtrl.BoxItemId;
            _currentPveInstanceRewardProgressValue = (float)(itemUICtrl.BoxProgressValue / 100.0f);
            UpdateDynamicDataAndView();
        }

        private void _guildPveUIController_EventOnTipsGuildInfoConfirmButtonClick()
        {
            Debug.Log("GuildPveUITask::_guildPveUIController_EventOnTipsGuildInfoConfirmButtonClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            // Closes the challenger panel that a -1 fight-start reply opened.
            _guildPveUIController.HideTipsGuildPVEUI();
        }

        /// <summary>
        /// Has no input or state guard, so the reward panel closes even while a request is pending.
        /// </summary>
        private void GuildPveInstanceReward_EventOnCloseButtonClick(GuildPveInstanceRewardUIController Ctrl)
        {
            Ctrl.Hide();
        }

        /// <summary>
        /// Makes the item the current selection and fills the detail panels. These are the max run
        /// count for the level, the instance info, the instance progress rewards, and the boss drop
        /// list. The item list is cleaned first, and only then is the new item marked as selected.
        /// </summary>
        private void SetSelectLevel(GuildPveInstanceLevelItemUIController itemUICtrl)
        {
            _lastSelectLevelItem = itemUICtrl;
            _guildPveUIController.CleanLevelItemUIList();
            itemUICtrl.SetSelected(true);

            int nMaxPlayTime = ClientPveInstanceInfo.GetMaxRunByLevelId(itemUICtrl.mConfPveLevelInfo.LevelId);
            _guildPveUIController.SetCurrentGuildInstanceLevelInfo(nMaxPlayTime, itemUICtrl.mConfPveLevelInfo, itemUICtrl.mProGuildInstanceLevelInfo);

            _guildPveUIController.SetInstanceInfo(_proGuildInstanceInfo);

            ConfPveInstanceInfo mConfPveInstanceInfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(_proGuildInstanceInfo.InstanceId);
            ConfGuildInstanceLevelListInfo mConfGuildInstanceLevelListInfo = LogicDataHelper.ConfigDataLoader.GetGuildInstanceLevelListInfo(mConfPveInstanceInfo.GuildInstanceLevelListId);

            _guildPveUIController.SetInstanceProgressRewardInfo(mConfGuildInstanceLevelListInfo.Reward, _proGuildInstanceInfo, mConfGuildInstanceLevelListInfo);

            List<ProDropItemInfo> mProDropItemInfoList = new List<ProDropItemInfo>();
            // Drop slots with id 0 are skipped. Each shown drop gets a count of 1 whatever the
            // config says.
            foreach (PveLevelInfoBossItemDropList Drops in itemUICtrl.mConfPveLevelInfo.BossItemDropList)
            {
                if (Drops.Id != 0)
                {
                    ProDropItemInfo mProDropItemInfo = new ProDropItemInfo()
                    {
                        Type = (int)Drops.Type,
                        Id = Drops.Id,
                        Num = 1
                    };
                    mProDropItemInfoList.Add(mProDropItemInfo);
                }
            }
            _guildPveUIController.SetDropItemList(mProDropItemInfoList, _spriteDict);

            //进度
            int levelCount = _clientGuildInstanceLevelInfoList.Count;
            float scrollValue = (float)_lastSelectLevelItem.mIndex / levelCount;
        }

        #region 全服排行与首杀

        /// <summary>
        /// Switches the rank panel to the server ranking tab, from either the chosen or the
        /// unchosen tab event.
        /// </summary>
        private void mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuRankingChoosenClick(GuildPveQuanFuRankingandFirstKillUIController obj)
        {
            Debug.Log("GuildPveUITask::mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuRankingChoosenClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.ShowQuanFuRanking();
        }

        /// <summary>
        /// Switches the rank panel to the first-kill tab, from either the chosen or the unchosen
        /// tab event.
        /// </summary>
        private void mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuFirstKillClick(GuildPveQuanFuRankingandFirstKillUIController obj)
        {
            Debug.Log("GuildPveUITask::mGuildPveQuanFuRankingandFirstKillUIController_EventOnQuanFuFirstKillClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.ShowQuanFuFistKill();
        }

        /// <summary>
        /// Hides the rank panel. `_mode` stays on the rank view until SetupForStart or a box click
        /// changes it.
        /// </summary>
        private void mGuildPveQuanFuRankingandFirstKillUIController_EventOnCloseButtonClick(GuildPveQuanFuRankingandFirstKillUIController obj)
        {
            Debug.Log("GuildPveUITask::mGuildPveQuanFuRankingandFirstKillUIController_EventOnCloseButtonClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            _guildPveUIController.GuildPveBattleQuanFuRankingandFirstKillGuildUIController.Hide();
        }
        #endregion

        #region 伤害排行
        /// <summary>
        /// Hides the damage ranking panel opened by the big ranking button.
        /// </summary>
        private void GuildPveInstanceRanking_EventOnCloseButtonClick(GuildPveInstanceRankingUIController obj)
        {
            Debug.Log("GuildPveUITask::GuildPveInstanceRanking_EventOnCloseButtonClick");
            if (IsBlockUIInput() || this.state != TaskState.Running)
            {
                return;
            }
            _guildPveUIController.GuildPveInstanceRanking.HideGuildPveDamageRanking();
        }
        #endregion
    }
}
