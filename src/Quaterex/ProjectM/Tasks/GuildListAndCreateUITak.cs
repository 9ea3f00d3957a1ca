/*
 * Drives the guild list screen and its create-guild panel. It loads the GuildListAndCreateUIPrefab
 * layer, finds the GuildListAndCreateUIController inside it, wires that controller's button events
 * to its handlers, and renders playerContext.GuildCtx.proGuildBriefInfoList. Create, search and
 * join clicks each run a network task. The _isProcessing flag is set just before Start and cleared
 * first in each onStop callback; with the TaskState.Running check, it drops further clicks while a
 * request is in flight. A successful create or join pauses this task and starts
 * GuildDetailInfoUITak in its DetailInfo mode, and failures map the returned Result code to a tip
 * box.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Tasks;
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM;

namespace Quaterex.ProjectM.Tasks
{
    public class GuildListAndCreateUITak : UITaskBaseWithLoading
    {
        private float _lastTickTime = 0;
        private PlayerContext _playerContext = null;
        private PlayerContext playerContext
        {
            get
            {
                // Re-reads GameClient.instance.playerContext on every access, so the cached field
                // and anything assigned through the setter are overwritten on the next read. A
                // null context is logged but still returned, so an expression such as
                // playerContext.GuildCtx would then throw NullReferenceException.
                _playerContext = GameClient.instance.playerContext;
                if (_playerContext == null)
                {
                    Debug.LogError("GuildListAndCreateUITask:: PlayerContext Fail  is Null");
                }
                return _playerContext;
            }
            set
            {
                _playerContext = value;
            }
        }

        private int createGuildVIPLevel = 0;
        /// <summary>
        /// Looked up from the configurable-constant table on every read rather than cached;
        /// createGuildVIPLevel only keeps the last value read. Used both to fill the create panel
        /// and to check playerContext.VIPLevel before a create request is sent.
        /// </summary>
        private int CreateGuildVIPLevel
        {
            get
            {
                ConfigableConstId mConfigableConstId = ConfigableConstId.GUILD_CREATE_LEVEL_VIP;
                ConfConfigableConst mConfigableConst = LogicDataHelper.ConfigDataLoader.GetConfigableConst(mConfigableConstId);
                createGuildVIPLevel = mConfigableConst.Value;
                return createGuildVIPLevel;
            }
        }
        private int createGuildBjLevel = 0;
        /// <summary>
        /// Minimum bjLevel for creating a guild, read from config on each access the same way as
        /// CreateGuildVIPLevel; compared against playerContext.bjLevel in the create handler.
        /// </summary>
        private int CreateGuildBjLevel
        {
            get
            {
                ConfigableConstId mConfigableConstId = ConfigableConstId.GUILD_CREATE_LEVEL_BJ;
                ConfConfigableConst mConfigableConst = LogicDataHelper.ConfigDataLoader.GetConfigableConst(mConfigableConstId);
                createGuildBjLevel = mConfigableConst.Value;
                return createGuildBjLevel;
            }
        }
        private int createGuildGoldMoney = 0;
        /// <summary>
        /// Gold cost of creating a guild, read from the GUILD_CREATE_LEVEL_GOLD constant on each
        /// access; shown on the create panel and handed to UITaskManager.CheckGold before any other
        /// create check runs.
        /// </summary>
        private int CreateGuildGoldMoney
        {
            get
            {
                ConfigableConstId mConfigableConstId = ConfigableConstId.GUILD_CREATE_LEVEL_GOLD;
                ConfConfigableConst mConfigableConst = LogicDataHelper.ConfigDataLoader.GetConfigableConst(mConfigableConstId);
                createGuildGoldMoney = mConfigableConst.Value;
                return createGuildGoldMoney;
            }
        }

        /// <summary>
        /// Selects what UpdateDynamicDataToViewImpl renders; "GuildList" is the only value it
        /// handles, and any other value only logs an error and leaves the view as it was.
        /// </summary>
        private string _mode = "GuildList";

        public GuildListAndCreateUITak()
            : base(typeof(GuildListAndCreateUITak).Name)
        {
        }

        /// <summary>
        /// Resets _mode so the next render shows the guild list, whatever mode was set before.
        /// </summary>
        public void SetupForStart(string srcTaskName = null)
        {
            _mode = "GuildList";
        }


        //Task 的生命周期回调
        #region LIFE CYCLE API

        protected override bool OnStart()
        {
            // Each lifecycle override in this region only logs and then defers to the base class,
            // so start, stop, resume and pause behave exactly as UITaskBaseWithLoading defines
            // them.
            Debug.Log("GuildUITak::OnStart");
            return base.OnStart();
        }

        protected override void OnStop()
        {
            Debug.Log("GuildUITak::OnStop");
            base.OnStop();
        }

        protected override bool OnResume()
        {
            Debug.Log("GuildUITak::OnResume");
            return base.OnResume();
        }

        protected override void OnPause()
        {
            Debug.Log("GuildUITak::OnPause");
            base.OnPause();
        }

        #endregion



        //UITaskBase 的生命周期回调
        #region UITaskBase LIFE CYCLE API

        private GuildListAndCreateUIController _guildListUIController
        {
            // The as-cast yields null when _uiCtrl is unset or holds another type;
            // OnLoadResComplete tests that null to decide whether the controller still has to be
            // found and its events wired.
            get { return _uiCtrl as GuildListAndCreateUIController; }
            set { _uiCtrl = value; }
        }

        private QuaterexScreenLayer _guildListUILayer
        {
            // Alias for the base _uiLayer, so the layer assigned in StartLoadLayerRes is the same
            // one OnLoadResComplete pushes onto the scene stack and searches for the controller.
            get { return _uiLayer; }
            set { _uiLayer = value; }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneManager = SceneManager.instance;
            // The layer is looked up or created by the prefab name, with its resource path
            // resolved through ResourcePathHelper; the supplied callback is attached to the
            // layer's events instead of being called here, so load completion is reported through
            // the layer.
            _guildListUILayer = sceneManager.FindOrCreateLayer(
                "GuildListAndCreateUIPrefab",
                ScreenLayerType.UI,
                new string[] { ResourcePathHelper.GetResPath("GuildListAndCreateUIPrefab") });

            _guildListUILayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            // Order matters: the layer goes on the scene stack first, then the controller is
            // located and wired, then the view is filled from cached data. UI input is unblocked
            // only after that, so no click reaches a handler before the list has been drawn.
            Debug.Log("GuildUITak::OnLoadResComplete");
            //Push the UI layer into the scene
            SceneManager.instance.PushStack(_uiLayer);

            //Cache the UI layer reference here
            //The reference always refer to the RootGameObject in prefab
            if (_guildListUIController == null)
            {
                // The true argument includes inactive children, so the controller is found even
                // when its GameObject starts disabled; with none present the task throws instead
                // of running on with a null controller.
                GuildListAndCreateUIController[] controllers = _uiLayer.GetComponentsInChildren<GuildListAndCreateUIController>(true);
                if (controllers.Length == 0)
                {
                    throw new System.Exception("GuildUIController can not find");
                }

                // Events are subscribed only inside this null check, so a later load with the
                // controller already cached does not add duplicate handlers. The list's create
                // button and the create panel's confirm button both bind to
                // OnCreateGuildButtonClick; C# picks the overload that matches each event's
                // delegate signature, the parameterless one opening the panel and the string one
                // submitting a name.
                _guildListUIController = controllers[0];

                //regist the events here
                //Main UI
                _guildListUIController.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
                //GuildListAndCreate界面
                _guildListUIController.GuildListUIRoot.EventOnCreateGuildButtonClick += OnCreateGuildButtonClick;
                _guildListUIController.GuildListUIRoot.EventOnGuildItemJoinButtonClick += GuildListUIRoot_EventOnGuildItemJoinButtonClick;
                _guildListUIController.GuildListUIRoot.EventOnSearchButtonClick += GuildListUIRoot_EventOnSearchButtonClick;
                _guildListUIController.GuildListUIRoot.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
                //GuildCreat界面
                _guildListUIController.GuildCreatUIRoot.EventOnCreateButtonClick += OnCreateGuildButtonClick;
                _guildListUIController.GuildCreatUIRoot.EventOnCloseButtonClick += GuildCreatUIRoot_EventOnCloseButtonClick;

            }

            //update the view whit LocalCache data
            UpdateDynamicDataToView(_storedUpdateViewParam);

            UnblockUIInput();
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            //工会信息一般数据量不大维持现状让UI界面自己收起
            return false;
        }

        /// <summary>
        /// Returns false, as IsNeedReloadDynamicRes does, so views are filled from the data
        /// playerContext.GuildCtx already holds.
        /// </summary>
        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // Queues only the detail icon of each member's BattleTeamCardId from
            // proGuildDetailInfo, and nothing at all when that detail info is null; the normal
            // icon path is fetched but not added.
            if (playerContext.GuildCtx.proGuildDetailInfo != null)
            {
                foreach (var mm in playerContext.GuildCtx.proGuildDetailInfo.MemberList)
                {
                    int battleTeamCardId = mm.BattleTeamCardId;

                    string detailPicPath = null;
                    string normalPicPath = null;
                    PlayerContext.GetDetailIconPicFromCardID(battleTeamCardId, out detailPicPath, out normalPicPath);

                    if (detailPicPath != null)
                    {
                        // The ContainsKey check keeps one SpriteInfo per path. For example, two
                        // members fielding the same card give one entry, where a second
                        // Dictionary.Add with that key would throw ArgumentException.
                        if (!spriteDict.ContainsKey(detailPicPath))
                        {
                            spriteDict.Add(detailPicPath, new SpriteInfo(detailPicPath));
                        }
                    }
                    else
                    {
                        // A card with no detail icon is logged and skipped, so the remaining
                        // members' icons are still collected.
                        Debug.LogError("GuildListAndCreateUITak::CollectAllSpriteForLoadDynamicRes GetDetailNormalPicFromCardID fail BattleTeamCardId = " + battleTeamCardId);
                    }
                }
            }
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // The param argument is not read; with _mode at its "GuildList" default, the
            // controller receives the brief info list straight from GuildCtx.
            switch (_mode)
            {
                case "GuildList":
                    _guildListUIController.UpdateGuildList(playerContext.GuildCtx.proGuildBriefInfoList);
                    break;
                default:
                    Debug.LogError("GuildListAndCreateUITask::UpdateDynamicDataToViewImpl  mode Error");
                    break;

            }
        }

        void OnCreateGuildButtonClick()
        {
            Debug.Log("GuildListAndCreateUITak::OnCreateGuildButtonClick");

            // Ignores the click while a create, search or join request is in flight or whenever
            // the task is not in the Running state.
            if (_isProcessing || state != TaskState.Running)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            // Only opens the create panel, showing the configured gold cost and VIP level; nothing
            // is sent to the server until the panel's confirm button raises the string overload.
            _guildListUIController.ShowGuildCreate(CreateGuildGoldMoney, CreateGuildVIPLevel);
        }
        void OnCreateGuildButtonClick(string guildName)
        {
            Debug.Log("GuildListAndCreateUITak::OnCreateGuildButtonClick");

            if (_isProcessing || state != TaskState.Running)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            //先检查玩家的钻石数量
            if (UITaskManager.CheckGold(CreateGuildGoldMoney, this, () =>
            {
                Pause();

                UITaskManager.Instance.StartUITask<GuildListAndCreateUITak>(typeof(GuildListAndCreateUITak).Name, null);

            }))
            { //如果钻石符合条件, 则继续往下贱检查 
                // Local checks run in a fixed order: VIP level, then bjLevel, then the name's
                // characters. Each failure shows a tip and returns before _isProcessing is set, so
                // the user can retry at once. With a required VIP level of 3, the {0} in the
                // string-table text becomes 3.
                if (playerContext.VIPLevel < CreateGuildVIPLevel)
                {
                    string text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildCreateVIPLevelFail", "GuildCreateVIPLevelFail {0}").Value;
                    TipsBoxTask.Show(string.Format(text, CreateGuildVIPLevel));
                    return;
                }

                if (playerContext.bjLevel < CreateGuildBjLevel)
                {
                    string text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildCreateBjLevelFail", "GuildCreateBjLevelFail {0}").Value;
                    TipsBoxTask.Show(string.Format(text, CreateGuildBjLevel));
                    return;
                }

                //检测 公会名可不可用
                if (!LogicDataHelper.ConfigDataLoader.NameCharacterValidCheck(guildName))
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildCreateNameFail", "GuildCreateNameFail").Value);
                    return;
                }

                //发送CreatReqNetTask
                OnGuildCreateReqNetTask onGuildCreateReqNetTask = new OnGuildCreateReqNetTask(guildName);
                // Attached before Start. It clears _isProcessing before anything else, so every
                // outcome, success or failure, lets the screen accept clicks again.
                onGuildCreateReqNetTask.onStop += (Task task) =>
                    {
                        _isProcessing = false;
                        OnGuildCreateReqNetTask guildCreateReqNetTask = task as OnGuildCreateReqNetTask;
                        // isSuccess is tested before isRelogin, and isRelogin before the Result
                        // codes, so a relogin failure shows its own tip whatever Result holds.
                        // Result 0 is success; -1 reuses the GuildCreateNameFail tip, -3 the VIP
                        // tip, -7 the name-occupied tip, -8 the cooldown tip, and any unlisted
                        // code falls to the generic NetTaskFail tip.
                        if (guildCreateReqNetTask.isSuccess)
                        {
                            // The create panel is hidden and this task paused before the detail
                            // task starts. SetupForStart("DetailInfo") runs in the start callback,
                            // so the new task opens in that mode.
                            _guildListUIController.HideGuildCreate();
                            Pause();
                            UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name,
                                (guildTask) =>
                                {
                                    guildTask.SetupForStart("DetailInfo");
                                });
                        }
                        else if (guildCreateReqNetTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
                        }
                        else if (guildCreateReqNetTask.Result == -1)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildCreateNameFail", "GuildCreateNameFail").Value);
                        }
                        else if (guildCreateReqNetTask.Result == -2)
                        {
                            // No local check limits the name's length; codes -4, -5 and -6 below
                            // are only logged, with no tip, since the local checks above prevent them.
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("TooLong", "TooLong").Value);
                        }
                        else if (guildCreateReqNetTask.Result == -3)
                        {
                            string text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildCreateVIPLevelFail", "GuildCreateVIPLevelFail{0}").Value;
                            TipsBoxTask.Show(string.Format(text, CreateGuildVIPLevel));
                        }
                        else if (guildCreateReqNetTask.Result == -4)
                        {
                            Debug.LogError("OnCreateGuildButtonClick    BjLevel is too Low");
                        }
                        else if (guildCreateReqNetTask.Result == -5)
                        {
                            Debug.LogError("OnCreateGuildButtonClick    GoldNumber is too Low");
                        }
                        else if (guildCreateReqNetTask.Result == -6)
                        {
                            Debug.LogError("OnCreateGuildButtonClick    Player Have Guild");
                        }
                        else if (guildCreateReqNetTask.Result == -7)
                        {
                            //Name is Occupyed
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildCreateNameisOccupyed", "GuildCreateNameisOccupyed").Value);
                        }
                        else if (guildCreateReqNetTask.Result == -8)
                        {
                            //It is in CD
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildInCD", "GuildInCD").Value);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                        }
                    };
                // Set after onStop is attached and before Start, so a second click arriving during
                // the request is stopped by the guard at the top.
                _isProcessing = true;
                onGuildCreateReqNetTask.Start();
            }

        }

        void GuildCreatUIRoot_EventOnCloseButtonClick()
        {
            Debug.Log("GuildListAndCreateUITak::GuildCreatUIRoot_EventOnCloseButtonClick");

            if (_isProcessing || state != TaskState.Running)
            {
                return;
            }

            // Only hides the create panel; the guard still applies, so the panel cannot be closed
            // while a create request is pending.
            _guildListUIController.HideGuildCreate();
        }

        void GuildListUIRoot_EventOnSearchButtonClick(string searchGuildID)
        {
            Debug.Log("GuildListAndCreateUITak::GuildListUIRoot_EventOnSearchButtonClick");
            if (_isProcessing || state != TaskState.Running)
            {
                return;
            }

            // The search text is passed on unchanged, with no local validation and no button
            // sound, unlike the create path.
            string strSearch = searchGuildID;

            OnGuildSearchAckNetTask onGuildSearchAckNetTask = new OnGuildSearchAckNetTask(strSearch);
            onGuildSearchAckNetTask.onStop += (Task task) =>
            {
                _isProcessing = false;
                OnGuildSearchAckNetTask guildSearchAckNetTask = task as OnGuildSearchAckNetTask;
                // On success the view is re-rendered through UpdateDynamicDataToView, which in
                // GuildList mode redraws playerContext.GuildCtx.proGuildBriefInfoList. This
                // handler never touches the list itself, and the search task carries no result of
                // its own.
                if (guildSearchAckNetTask.isSuccess)
                {
                    UpdateDynamicDataToView(string.Empty);
                }
                else if (guildSearchAckNetTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            _isProcessing = true;
            onGuildSearchAckNetTask.Start();
        }

        void GuildListUIRoot_EventOnGuildItemJoinButtonClick(string guildID)
        {
            Debug.Log("GuildListAndCreateUITak::GuildListUIRoot_EventOnGuildItemJoinButtonClick");
            if (_isProcessing || state != TaskState.Running)
            {
                return;
            }

            //发送NetTask
            OnGuildApplyReqNetTask onGuildApplyReqNetTask = new OnGuildApplyReqNetTask(guildID);
            // A successful apply takes the same hand-off as a successful create: this task pauses
            // and GuildDetailInfoUITak starts in DetailInfo mode.
            onGuildApplyReqNetTask.onStop += (Task task) =>
                {
                    _isProcessing = false;
                    OnGuildApplyReqNetTask guildApplyReqNetTask = task as OnGuildApplyReqNetTask;
                    // isRelogin is tested before the Result codes. -1 shows the member-count tip,
                    // -2 the cooldown tip and -3 the GuildJoinFailReset tip, and any other nonzero
                    // code shows the generic NetTaskFail tip.
                    if (guildApplyReqNetTask.isSuccess)
                    {
                        Pause();
                        UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name,
                                (guildTask) =>
                                {
                                    guildTask.SetupForStart("DetailInfo");
                                });
                    }
                    else if (guildApplyReqNetTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                    }
                    else if (guildApplyReqNetTask.Result == -1)
                    {
                        //公会人数已满
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildJoinMemberCountMax", "GuildJoinMemberCountMax").Value);
                    }
                    else if (guildApplyReqNetTask.Result == -2)
                    {
                        //公会处于cd中
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildInCD", "GuildInCD").Value);
                    }
                    else if (guildApplyReqNetTask.Result == -3)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildJoinFailReset", "GuildJoinFailReset").Value);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                    }
                };
            _isProcessing = true;
            onGuildApplyReqNetTask.Start();
        }

        #endregion
    }
}
