/*
 * Runs the guild detail screen: it loads the screen's UI layer, binds handlers to its controller's
 * events once, and redraws the view according to the string mode held in _mode. Most button
 * handlers first ignore input while _dataLoading is set or the task is not Running, then either
 * switch a sub-panel or start a small request task. Each nested request task subscribes to one
 * acknowledgement event on the player context, sends its request, records the result code and
 * calls Stop, so its onStop callback can refresh this view or pause this task and start another UI
 * task. Selection state shared between clicks lives in fields: the chosen member, the pending
 * title change, and the chosen dungeon and reward item.
 */
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A pipe-driven UI task for the guild detail screen. Other tasks reopen it through
    /// UITaskManager under its type name and pick what it shows by calling SetupForStart with a
    /// mode string before it starts.
    /// </summary>
    public class GuildDetailInfoUITak : PipePoweredUITaskBase
    {
        /// <summary>
        /// Current view mode. UpdateDynamicDataToViewImpl switches on it and accepts
        /// "ShowMemberInfo", "DetailInfo", "PveInfo", "GuildInstanceReward" and
        /// "GuildPveInstanceRewardSelect"; any other value, null included, only logs an error after
        /// the shared detail panel has been drawn.
        /// </summary>
        private string _mode;
        /// <summary>
        /// One-shot flag. The prize button sets it, and IsNeedReloadDynamicRes clears it on the
        /// next check and reports that sprites must be reloaded.
        /// </summary>
        private bool IsNeedReloadDynamicResToGuildPveInstanceRewardSelect;
        /// <summary>
        /// Member whose detail panel is open. The member list button sets it, and the
        /// "ShowMemberInfo" mode renders it.
        /// </summary>
        private ProGuildMemberInfo _proGuildMemberInfo;
        /// <summary>
        /// Title chosen by the last promote, demote, demise or fire button. It is kept here because
        /// the confirm tip reports only the controller and isDismiss, so the confirm handler reads
        /// the title back from this field.
        /// </summary>
        private GuildTitle mGuildTitle;
        /// <summary>
        /// Reward item the player last marked in the reward picker. The reward confirm handler
        /// reads its mIndex and drop info, so SelectRewardItem must run before confirm.
        /// </summary>
        private GuildSelectRewardItemUIController _currentSelectRewardItemUICtrl;
        /// <summary>
        /// Guild dungeon whose rewards the picker is showing. On a confirmed choice its
        /// PassRewardList is cleared locally.
        /// </summary>
        private ProGuildInstanceInfo _currentSelectRewardGuildPveInstance;

        /// <summary>
        /// Static, so every instance of this task and any other code see the same list. After a
        /// successful member observe request it is handed as it stands to BattleTeamUITask as the
        /// other player's team.
        /// </summary>
        public static List<ProBattleSlotInfo> proBattleSlotInfoList = new List<ProBattleSlotInfo>();

        /// <summary>
        /// The task name passed to the base is the type name, the same key used by every
        /// StartUITask call in this file that reopens the screen.
        /// </summary>
        public GuildDetailInfoUITak() : base(typeof(GuildDetailInfoUITak).Name)
        {

        }

        #region  Start

        /// <summary>
        /// SetupForStart 功能：根据不同情况 来调用不同的方法
        /// </summary>
        /// <param name="mode"></param>
        public void SetupForStart(string mode)
        {
            // Only stores the mode. It takes effect when the view is next drawn, so callers invoke
            // it inside the StartUITask setup callback, before the task loads.
            _mode = mode;
        }

        protected override bool OnStart()
        {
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
            // Hides and cleans the panels when another task pauses this one. The null check covers
            // a pause that happens before OnLoadResComplete has found the controller.
            if (_guildDetailInfoUIController != null)
            {
                _guildDetailInfoUIController.HideAndClean();
            }
            base.OnPause();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            // _guildListUILayer is an alias for the base _uiLayer, so this assignment is the layer
            // that OnLoadResComplete later pushes and searches for the controller.
            SceneManager sceneManager = SceneManager.instance;
            _guildListUILayer = sceneManager.FindOrCreateLayer("GuildDetailInfoUIPrefab", ScreenLayerType.UI, new string[] { ResourcePathHelper.GetResPath("GuildDetailInfoUIPrefab") });
            // The base callback is attached to the layer's events, and the base's load flow goes
            // on from there to OnLoadResComplete.
            _guildListUILayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            Debug.Log("GuildUITak::OnLoadResComplete");
            // The layer is pushed onto the scene stack every time resources finish loading,
            // whether or not the controller was already found.
            SceneManager.instance.PushStack(_uiLayer);

            // The controller is looked up and its events are bound only while it is still null. A
            // later reload therefore reuses the same controller and does not subscribe each
            // handler twice, which would fire every click twice.
            if (_guildDetailInfoUIController == null)
            {
                var UIControllers = _uiLayer.GetComponentsInChildren<GuildDetailInfoUIController>(true);
                // With no controller in the prefab, nothing below could work, so loading fails
                // hard with an exception rather than running on.
                if (UIControllers.Length == 0)
                {
                    throw new Exception("GuildUIController can not find");
                }
                // Stored through the property, which writes the base _uiCtrl, so later reads of
                // _guildDetailInfoUIController cast it back.
                _guildDetailInfoUIController = UIControllers[0] as GuildDetailInfoUIController;
                _guildDetailInfoUIController.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
                _guildDetailInfoUIController.EventOnGuildDetailExplainButtonClick += OnExplainButtonClick;
                _guildDetailInfoUIController.EventOnTipsHandinFlagConfirmButtonClick += OnTipsHandinFlagConfirmButtonClick;
                _guildDetailInfoUIController.GuildExplainRoot.EventOnCloseButtonClick += GuildExplainRoot_EventOnCloseButtonClick;

                _guildDetailInfoUIController.EventOnGuildAnnouncementButtonClick += OnGuildAnnouncementButtonClick;
                _guildDetailInfoUIController.EventOnGuildDismissButtonClick += OnGuildDismissButtonClick;
                _guildDetailInfoUIController.EventOnGuildLogButtonClick += OnGuildLogButtonClick;
                _guildDetailInfoUIController.EventOnGuildMemberInfoUIButtonClick += OnGuildMemberInfoUIButtonClick;
                _guildDetailInfoUIController.EventOnGuildResignButtonClick += OnGuildResignButtonClick;
                _guildDetailInfoUIController.EventOnGuildTabItemClick += OnGuildTabItemClick;
                _guildDetailInfoUIController.EventOnShopTabItemClick += OnShopTabItemClick;
                _guildDetailInfoUIController.EventOnPrayButtonClick += OnPrayButtonClick;

                _guildDetailInfoUIController.EventOnGuilPveBattleTableItemClick += OnGuilPveBattleTableItemClick;
                _guildDetailInfoUIController.GuilPveBattleUIRoot.EventOnCloseButtonClick += GuilPveBattleUIRoot_EventOnCloseButtonClick;
                _guildDetailInfoUIController.GuilPveBattleUIRoot.EventOnExplainButtonClick += GuilPveBattleUIRoot_EventOnExplainButtonClick;
                _guildDetailInfoUIController.GuilPveBattleUIRoot.EventOnExplainRootCloseButtonClick += GuilPveBattleUIRoot_EventOnExplainRootCloseButtonClick;
                _guildDetailInfoUIController.GuilPveBattleUIRoot.EventOnBattleChooseItem_GotoButtonClick += GuilPveBattleUIRoot_EventOnBattleChooseItem_GotoButtonClick;
                _guildDetailInfoUIController.GuilPveBattleUIRoot.EventOnBattleChooseItem_PrizeItemButtonClick += GuilPveBattleUIRoot_EventOnBattleChooseItem_PrizeItemButtonClick;
                // Reset and unlock share one handler. It checks the dungeon's pass state and the
                // guild level, then asks for confirmation before sending the open request.
                _guildDetailInfoUIController.GuilPveBattleUIRoot.EventOnBattleChooseItem_ReseButtonClick += GuilPveBattleUIRoot_UnlockOrResetImp;
                _guildDetailInfoUIController.GuilPveBattleUIRoot.EventOnBattleChooseItem_UnlockButtonClick += GuilPveBattleUIRoot_UnlockOrResetImp;

                _guildDetailInfoUIController.GuildSelectRewardUIRoot.EventOnCloseButtonClick += GuildSelectRewardUIRoot_EventOnCloseButtonClick;
                _guildDetailInfoUIController.GuildSelectRewardUIRoot.EventOnConfirmButtonClick += GuildSelectRewardUIRoot_EventOnConfirmButtonClick;
                // All three reward slots feed the same selection handler, which tells them apart
                // by the controller passed in.
                _guildDetailInfoUIController.GuildSelectRewardUIRoot.Item01.EventOnItemConfirmButtonClick += GuildSelectRewardItem_EventOnConfirmButtonClick;
                _guildDetailInfoUIController.GuildSelectRewardUIRoot.Item02.EventOnItemConfirmButtonClick += GuildSelectRewardItem_EventOnConfirmButtonClick;
                _guildDetailInfoUIController.GuildSelectRewardUIRoot.Item03.EventOnItemConfirmButtonClick += GuildSelectRewardItem_EventOnConfirmButtonClick;


                _guildDetailInfoUIController.TipsUnlockBattleOrNot.EventOnConfirmButtonClick += TipsUnlockBattleOrNot_EventOnConfirmButtonClick;
                _guildDetailInfoUIController.TipsUnlockBattleOrNot.EventOnCancelButtonClick += TipsUnlockBattleOrNot_EventOnCancelButtonClick;

                _guildDetailInfoUIController.GuildMemberDetailInfoRoot.EventOnBFireButtonClick += OnMemberDetailInfoBFireButtonClick;
                _guildDetailInfoUIController.GuildMemberDetailInfoRoot.EventOnCheckButtonClick += OnMemberDetailInfoCheckButtonClick;
                _guildDetailInfoUIController.GuildMemberDetailInfoRoot.EventOnCloseButtonClick += OnMemberDetailInfoCloseButtonClick;
                _guildDetailInfoUIController.GuildMemberDetailInfoRoot.EventOnDemiseButtonClick += OnMemberDetailInfoDemiseButtonClick;
                _guildDetailInfoUIController.GuildMemberDetailInfoRoot.EventOnDemotionButtonClick += OnMemberDetailInfoDemotionButtonClick;
                _guildDetailInfoUIController.GuildMemberDetailInfoRoot.EventOnPromotionButtonClick += OnMemberDetailInfoPromotionButtonClick;

                _guildDetailInfoUIController.GuildMemberPromotionTipRoot.EventOnConfirmButtonClick += GuildMemberPromotionTipRoot_EventOnConfirmButtonClick;
                _guildDetailInfoUIController.GuildMemberPromotionTipRoot.EventOnCancelButtonClick += GuildMemberPromotionTipRoot_EventOnCancelButtonClick;

                _guildDetailInfoUIController.GuildAnnouncementChangerUIRoot.EventOnConfirmButton += GuildAnnouncementChangerUIRoot_EventOnConfirmButton;
                _guildDetailInfoUIController.GuildAnnouncementChangerUIRoot.EventOnCloseButtonClick += GuildAnnouncementChangerUIRoot_EventOnCloseButtonClick;
                _guildDetailInfoUIController.GuildLogRoot.EventOnCloseButtonClick += GuildLogRoot_EventOnCloseButtonClick;

            }

            // Drawing with the parameter the base stored for this update comes before unblocking
            // input, so no click reaches a handler before the view holds current data.
            UpdateDynamicDataToView(_storedUpdateViewParam);
            UnblockUIInput();
        }

        /// <summary>
        /// 动态资源切换时是否需要加载图片资源
        /// </summary>
        /// <returns></returns>
        protected override bool IsNeedReloadDynamicRes()
        {
            // Checks run in a fixed order and each flag is cleared as soon as it is read, so a
            // flag forces exactly one reload. The guild context flag is checked before the
            // reward-picker flag.
            if (GameClient.instance.playerContext.GuildCtx.needLoadRes)
            {
                GameClient.instance.playerContext.GuildCtx.needLoadRes = false;
                return true;
            }

            if(IsNeedReloadDynamicResToGuildPveInstanceRewardSelect)
            {
                IsNeedReloadDynamicResToGuildPveInstanceRewardSelect = false;
                return true;
            }

            //判断奖励是否加载过
            foreach (ProGuildInstanceInfo proGuildInstanceInfo in GameClient.instance.playerContext.GuildCtx.guildPveChapterList)
            {
                // Looks for any reward icon not yet in _spriteDict. A single missing icon is
                // enough to request a reload. If every icon is cached, or the chapter list or
                // reward lists are empty, the method returns false.
                foreach(ProDropItemInfo proDropItemInfo in proGuildInstanceInfo.PassRewardList)
                {
                    string iconPicPath = null;
                    string bottomPicPath = null;
                    string flagPicPath = null;
                    bool IsShowLevel = false;

                    // The icon path is looked up from a fresh drop item that copies Type and Id
                    // and sets Num to 0, so the list entry itself is not passed to the lookup.
                    // CollectAllSpriteForLoadDynamicRes builds the same copy, which keeps the
                    // paths checked here equal to the keys it adds; if the two differed, this
                    // check would keep reporting a reload.
                    ProDropItemInfo proDropItemInfo1 = new ProDropItemInfo() { Type = proDropItemInfo.Type, Id = proDropItemInfo.Id, Num = 0 };
                    PlayerContext.GetDetailFromDropItemInfo(proDropItemInfo1, out iconPicPath, out bottomPicPath, out flagPicPath, ref IsShowLevel);
                    if(iconPicPath!=null&& _spriteDict.ContainsKey(iconPicPath) == false)
                    {
                        return true;
                    }
                }                                                                                               
            }
            return false;
        }

        /// <summary>
        /// 动态资源切换时是否需要更新动态数据
        /// </summary>
        /// <returns></returns>
        protected override bool IsNeedUpdateDynamicDataCache()
        {
            // Always false, so a resource switch never asks the base to refresh its cached dynamic
            // data from here.
            return false;
        }

        /// <summary>
        /// Fills spriteDict with every picture this screen can show: battle team card icons for
        /// guild members, normal and locked dungeon pictures, and guild dungeon reward icons.
        /// ContainsKey guards every Add, so a path shared by several sources goes in once and Add
        /// never throws on a duplicate.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            if (playerContext.GuildCtx.proGuildDetailInfo != null)
            {
                foreach (ProGuildMemberInfo memberInfo in playerContext.GuildCtx.proGuildDetailInfo.MemberList)
                {
                    int cardId = memberInfo.BattleTeamCardId;
                    string normalPicPath;
                    string artPicPath;
                    // A member whose card id yields no normal picture path is logged and skipped,
                    // so one bad card id does not stop the other members' icons from loading. The
                    // art path is fetched but not collected.
                    PlayerContext.GetDetailIconPicFromCardID(cardId, out normalPicPath, out artPicPath);
                    if (normalPicPath != null)
                    {
                        if (!spriteDict.ContainsKey(normalPicPath))
                        {
                            SpriteInfo spriteInfo = new SpriteInfo(normalPicPath);
                            spriteDict.Add(normalPicPath, spriteInfo);
                        }
                    }
                    else
                    {
                        Debug.LogError("GuildUITask::CollectAllSpriteForLoadDynamicRes GetDetailNormalPicFromCardID fail BattleTeamCardId = " + cardId);
                    }
                }
            }

            // Covers every client-side dungeon record, not only guild dungeons, and adds both its
            // normal and its locked picture.
            foreach (KeyValuePair<int, ClientPveInstanceInfo> instanceDetail in GameClient.instance.playerContext.clientInstanceDict)
            {
                string picturePath = instanceDetail.Value.PicturePath;

                if (!spriteDict.ContainsKey(picturePath))
                {
                    SpriteInfo spriteInfo = new SpriteInfo(picturePath);
                    spriteDict.Add(picturePath, spriteInfo);
                }

                string lockPicturePath = instanceDetail.Value.LockPicturePath;
                if (!spriteDict.ContainsKey(lockPicturePath))
                {
                    SpriteInfo spriteInfo = new SpriteInfo(lockPicturePath);
                    spriteDict.Add(lockPicturePath, spriteInfo);
                }
            }

            //Guild的每个奖励加载
            foreach (ProGuildInstanceInfo proGuildInstanceInfo in GameClient.instance.playerContext.GuildCtx.guildPveChapterList)
            {
                // Uses the same zero-count copy as IsNeedReloadDynamicRes, so after this runs that
                // check finds every reward icon cached.
                foreach (ProDropItemInfo proDropItemInfo in proGuildInstanceInfo.PassRewardList)
                {
                    string iconPicPath = null;
                    string bottomPicPath = null;
                    string flagPicPath = null;
                    bool IsShowLevel = false;

                    ProDropItemInfo proDropItemInfo1 = new ProDropItemInfo() { Type = proDropItemInfo.Type, Id = proDropItemInfo.Id, Num = 0 };
                    PlayerContext.GetDetailFromDropItemInfo(proDropItemInfo1, out iconPicPath, out bottomPicPath, out flagPicPath, ref IsShowLevel);
                    if (iconPicPath != null && !spriteDict.ContainsKey(iconPicPath))
                    {
                        SpriteInfo spriteInfo = new SpriteInfo(iconPicPath);
                        spriteDict.Add(iconPicPath, spriteInfo);
                    }
                }
            }
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // The header and member list are redrawn on every update before the mode-specific
            // panel.
            ShowDetailAndMemberList();

            // GITokenHandIn is consumed here. A positive amount is shown once in the hand-in tip
            // and then reset to 0, so the next redraw hides the tip unless the amount has been set
            // again.
            if (playerContext.GuildCtx.GITokenHandIn > 0)
            {
                _guildDetailInfoUIController.ShowHideTipsHandinFlagWin(true, GameClient.instance.playerContext.GuildCtx.GITokenHandIn);
                playerContext.GuildCtx.GITokenHandIn = 0;
            }
            else
            {
                _guildDetailInfoUIController.ShowHideTipsHandinFlagWin(false, 0);
            }

            // The "PveInfo" parameter also overwrites _mode, so later refreshes with no parameter
            // keep showing the dungeon panel until something sets the mode again.
            if (param == "PveInfo")
            {
                _mode = "PveInfo";
            }

            switch (_mode)
            {
                case "ShowMemberInfo":
                    // Draws the panel for the member stored in _proGuildMemberInfo, then forces
                    // the root UIPanel to refresh.
                    _guildDetailInfoUIController.ShowMemberInfo(_proGuildMemberInfo, _spriteDict);
                    (_guildDetailInfoUIController.transform).GetComponent<UIPanel>().Refresh();
                    break;
                case "DetailInfo":
                    break;
                case "PveInfo":
                    // Closes any open unlock confirmation before the dungeon list is redrawn.
                    _guildDetailInfoUIController.TipsUnlockBattleOrNot.HideUnlockTip();
                    _guildDetailInfoUIController.ShowGuildPveBattleChoose(_spriteDict);
                    break;
                case "GuildInstanceReward":
                    _guildDetailInfoUIController.GuildSelectRewardUIRoot.ShowOrHideReward(true);
                    break;
                case "GuildPveInstanceRewardSelect":
                    // The dungeon list is drawn before the reward picker so the picker appears
                    // over current dungeon data.
                    _guildDetailInfoUIController.ShowGuildPveBattleChoose(_spriteDict);
                    ShowGuildBattleReward();
                    break;

                default:
                    Debug.LogError("GuildDetailInfoUITask::UpdateDynamicDataToViewImpl   mode Error");
                    break;
            }


        }
        private void ShowDetailAndMemberList()
        {
            // Sorts the shared guild context's list in place, so the new order is also seen by any
            // other code reading MemberList.
            playerContext.GuildCtx.proGuildDetailInfo.MemberList.Sort(sortProGuildMemberInfo);
            _guildDetailInfoUIController.UpdateGuildDetailInfo(playerContext.GuildCtx.proGuildDetailInfo, _spriteDict);
            _guildDetailInfoUIController.SetGuildMemberContributeInfo(playerContext.guildContribute);
            // Only the guild tab's marker depends on new prayer activity here.
            ActiveNewEventTag(_guildDetailInfoUIController.GuildTabItem.transform, GameClient.instance.playerContext.HasNewTag_GuildPrayCount());
        }

        private void ActiveNewEventTag(UnityEngine.Transform transform, bool hasNew)
        {
            // A transform without a child named "NewEventTag" is silently left as it is.
            UnityEngine.Transform newEventTag = transform.Find("NewEventTag");
            if (newEventTag != null)
            {
                newEventTag.gameObject.SetActive(hasNew);
            }
        }

        /// <summary>
        /// Member order: ascending TitleId, then descending TotalProvideExp, then ascending
        /// FightPower. For example, TitleId 1 sorts before TitleId 2; with equal titles, 500 exp
        /// sorts before 300 exp; with equal titles and exp, fight power 100 sorts before 200. Fully
        /// equal members compare as 0, and List.Sort does not keep their order.
        /// </summary>
        private static int sortProGuildMemberInfo(ProGuildMemberInfo info1, ProGuildMemberInfo info2)
        {
            int result = info1.TitleId > info2.TitleId ? 1 : (info1.TitleId == info2.TitleId ? 0 : -1);
            if (result == 0)
            {
                result = info1.TotalProvideExp < info2.TotalProvideExp ? 1 : (info1.TotalProvideExp == info2.TotalProvideExp ? 0 : -1);
            }

            if (result == 0)
            {
                result = info1.FightPower > info2.FightPower ? 1 : (info1.FightPower == info2.FightPower ? 0 : -1);
            }
            return result;
        }


        /// <summary>
        /// Takes a time in ticks and returns how long ago it was, in the largest unit that is at
        /// least one, with its name from the string table. For example, 26 hours ago gives Days 1,
        /// so the result is "1" followed by the day unit; 3 hours 20 minutes gives "3" with the
        /// hour unit. A time under one second ago, or one in the future (which also logs an error),
        /// returns an empty string.
        /// </summary>
        public static string GetTimeEndString(long timeLog)
        {
            string timeString = string.Empty;

            string timeUnit = string.Empty;
            DateTime dateTime = new DateTime(timeLog);
            if (dateTime > GameClient.instance.playerContext.CurrentServerTime)
            {
                Debug.LogError("GuildDetailInfoUiTask::GetTimeString    TimeError");
            }
            else
            {
                TimeSpan timeSpan = GameClient.instance.playerContext.CurrentServerTime - dateTime;
                // Days counts whole days, while Hours, Minutes and Seconds are the parts left
                // below the next larger unit, so checking from Days downward picks the largest
                // non-zero unit.
                if (timeSpan.Days >= 1)
                {
                    timeUnit = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Day", "Day").Value;
                    timeString = string.Format("{0} {1}", timeSpan.Days.ToString(), timeUnit);
                }
                else if (timeSpan.Hours >= 1)
                {
                    timeUnit = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Hour", "Hour").Value;
                    timeString = string.Format("{0} {1}", timeSpan.Hours.ToString(), timeUnit);

                }
                else if (timeSpan.Minutes >= 1)
                {
                    timeUnit = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Minute", "Minute").Value;
                    timeString = string.Format("{0} {1}", timeSpan.Minutes.ToString(), timeUnit);

                }
                else if (timeSpan.Seconds >= 1)
                {
                    timeUnit = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Second", "Second").Value;
                    timeString = string.Format("{0} {1}", timeSpan.Seconds.ToString(), timeUnit);
                }
            }
            return timeString;
        }


        /// <summary>
        /// Takes a time in ticks and fills the "GameActivityUI_TimeInfo" format string with year,
        /// month, day, hour and minute as arguments 0 to 4. That table entry must use those
        /// placeholders in that order.
        /// </summary>
        public static String GetTimeString(long timeLong)
        {
            DateTime time = new DateTime(timeLong);

            string timeString = string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TimeInfo").Value, time.Year, time.Month, time.Day, time.Hour, time.Minute);
            return timeString;
        }


        #endregion

        #region 按钮事件
       

        #region UI Button

        private void OnGuildResignButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnGuildResignButtonClick");
            // The same guard opens most handlers: clicks are ignored while a guarded request is in
            // flight or while the task is not Running, such as when paused behind another task.
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // Resign and dismiss both open the same confirmation tip without a title.
            // GuildMemberPromotionTipRoot_EventOnConfirmButtonClick then decides by its isDismiss
            // flag and the player's own title what request to send.
            _guildDetailInfoUIController.GuildMemberPromotionTipRoot.ShowTip();
        }

        
        private void OnGuildTabItemClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnGuildTabItemClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // Input stays blocked through both network stages. The inner onStop unblocks this task
            // and the source task that DoNetworkBeforeSetup hands back.
            BlockUIInput();
            GuildPrayUITask.DoNetworkBeforeSetup(this, (UITaskBase srcTask) => {
                OnGuildInfoReqNetTask onGuildInfoReqNetTask = new OnGuildInfoReqNetTask();
                onGuildInfoReqNetTask.onStop += (Task task) => {
                    UnblockUIInput();
                    srcTask.UnblockUIInput();
                    // The source task is paused before the next screen starts. The guild info
                    // result decides that screen: with a guild id that is neither empty nor "0", a
                    // new detail task in "DetailInfo" mode opens; otherwise the guild list and
                    // create screen opens.
                    srcTask.Pause();
                    OnGuildInfoReqNetTask netTask = task as OnGuildInfoReqNetTask;
                    if (netTask.isSuccess)
                    {
                        if (!string.IsNullOrEmpty(GameClient.instance.playerContext.GuildCtx.guildId) && GameClient.instance.playerContext.GuildCtx.guildId != "0")
                        {
                            UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name, (GuildDetailInfoUITak guildTask) =>
                            {
                                guildTask.SetupForStart("DetailInfo");
                            });
                        }
                        else
                        {
                            UITaskManager.Instance.StartUITask<GuildListAndCreateUITak>(typeof(GuildListAndCreateUITak).Name, null);
                        }
                    }
                    else if (netTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                    }
                    else
                    { 
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                    }
                };
                onGuildInfoReqNetTask.Start();
            });
        }
        private void OnPrayButtonClick()
        {
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            BlockUIInput();
            // After the prayer data request, the source task is paused and the prayer screen
            // opens. The callback it receives resumes the source task when the prayer screen is
            // done.
            GuildPrayUITask.DoNetworkBeforeSetup(this, (UITaskBase srcTask) =>
            {
                srcTask.UnblockUIInput();
                srcTask.Pause();
                UITaskManager.Instance.StartUITask<GuildPrayUITask>(typeof(GuildPrayUITask).Name, (GuildPrayUITask prayTask) =>
                {
                    prayTask.SetupForStart(() => srcTask.Resume());
                });
            });
        }

        private void OnShopTabItemClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnShopTabItemClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            BlockUIInput();
            GuildShopListReqNetTask guildShopListReqNetTask = new GuildShopListReqNetTask();
            guildShopListReqNetTask.onStop += (Task task) => {
                UnblockUIInput();
                GuildShopListReqNetTask netTask = task as GuildShopListReqNetTask;
                if (netTask.isSuccess)
                {
                    //打开商店
                    Pause();
                    // This task is paused only after the shop list arrives, so on failure the
                    // player stays on this screen with a tip.
                    UITaskManager.Instance.StartUITask<ShopListUITask>(typeof(ShopListUITask).Name, (ShopListUITask shopTask) =>
                    {
                        // Mode "GuildShop" tells the shop screen which shop list to show.
                        shopTask.SetupForStart("GuildShop");
                    });

                }
                else if (netTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            guildShopListReqNetTask.Start();
        }

        private void OnGuilPveBattleTableItemClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnGuilPveBattleTableItemClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            BlockUIInput();
            OnGuildInstanceInfoReqNetTask netTask = new OnGuildInstanceInfoReqNetTask();

            netTask.onStop += (Task task) =>
            {
                UnblockUIInput();
                // The loading flag is cleared whatever the outcome, then a successful response
                // opens the dungeon choice panel from the freshly fetched data.
                _dataLoading = false;
                OnGuildInstanceInfoReqNetTask netTask1 = task as OnGuildInstanceInfoReqNetTask;
                if (netTask1.isSuccess)
                {
                    //打开帮派副本
                    _guildDetailInfoUIController.ShowGuildPveBattleChoose(_spriteDict);
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        private void OnGuildDismissButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnGuildDismissButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.GuildMemberPromotionTipRoot.ShowTip();
        }

        /// <summary>
        /// Sends the resign request. On success the guild data is fetched again and the matching
        /// guild screen opens. A Result of -1 is only logged, so the player sees no tip for it.
        /// </summary>
        private void GuildResignImpl()
        {
            OnGuildResignReqNetTask netTask = new OnGuildResignReqNetTask();
            netTask.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildResignReqNetTask netTask1 = task as OnGuildResignReqNetTask;
                if (netTask1.isSuccess)
                {
                    GetGuildInfoListAndOpenGuildSystem();
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }else if(netTask1.Result==-1)
                {
                    Debug.LogError("GuildDetailInfoUITask::OnGuildResignButtonClick  CEO can not quit");
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Sends the dismiss request, reacting the same way as resign on success. A Result of -1 or
        /// -2 is only logged; any other failure shows the generic network tip.
        /// </summary>
        private void GuildDismissImpl()
        {
            OnGuildDismissReqNetTask netTask = new OnGuildDismissReqNetTask();
            netTask.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildDismissReqNetTask netTask1 = task as OnGuildDismissReqNetTask;
                if (netTask1.isSuccess)
                {
                    GetGuildInfoListAndOpenGuildSystem();
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else if(netTask1.Result==-1)
                {
                    Debug.LogError("GuildDetailInfoUITask::GuildDismissImpl  Guild have some body");
                }
                else if (netTask1.Result == -2)
                {
                    Debug.LogError("GuildDetailInfoUITask::GuildDismissImpl  Not have Jurisdiction");
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Sets _dataLoading before the request, so every guarded handler ignores clicks until the
        /// response clears it. On success this task pauses and a fresh detail task in "DetailInfo"
        /// mode starts if the guild id is neither empty nor "0"; otherwise the guild list and
        /// create screen starts.
        /// </summary>
        private void GetGuildInfoListAndOpenGuildSystem()
        {
            _dataLoading = true;
            OnGuildInfoReqNetTask net0503Task = new OnGuildInfoReqNetTask();
            net0503Task.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildInfoReqNetTask net0503Task1 = task as OnGuildInfoReqNetTask;
                if (net0503Task1.isSuccess)
                {
                    if (!string.IsNullOrEmpty(GameClient.instance.playerContext.GuildCtx.guildId) && GameClient.instance.playerContext.GuildCtx.guildId != "0")
                    {
                        Pause();
                        UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name, (GuildDetailInfoUITak guildTask) =>
                        {
                            guildTask.SetupForStart("DetailInfo");
                        });
                    }
                    else
                    {
                        Pause();
                        UITaskManager.Instance.StartUITask<GuildListAndCreateUITak>(typeof(GuildListAndCreateUITak).Name, null);
                    }
                }
                else if (net0503Task1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            net0503Task.Start();
        }


        private void OnGuildMemberInfoUIButtonClick(GuildMemberInfoUIController ctrl)
        {
            Debug.Log("GuildDetailInfoUITask::OnGuildMemberInfoUIButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // The member is saved in the field as well as shown, so a later "ShowMemberInfo"
            // redraw can render the same member again.
            _proGuildMemberInfo = ctrl.proGuildMemberInfo;
            _guildDetailInfoUIController.ShowMemberInfo(_proGuildMemberInfo, _spriteDict);
        }

        private void OnGuildLogButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnGuildMemberInfoUIButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }


            // Requests the guild event log and, on success, passes the returned event list
            // straight to the log panel.
            OnGuildEventReqNetTask netTask = new OnGuildEventReqNetTask();
            netTask.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildEventReqNetTask netTask1 = task as OnGuildEventReqNetTask;
                if (netTask1.isSuccess)
                {
                    _guildDetailInfoUIController.ShowGuildLog(netTask1.proGuildEventInfoList);//显示界面才行
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        private void GuildLogRoot_EventOnCloseButtonClick()
        {
            // Unlike most handlers here, closing the log has no loading or state guard.
            _guildDetailInfoUIController.HideGuildLog();
        }

        
        private void OnGuildAnnouncementButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnGuildAnnouncementButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.ShowAnnouncementChangeUI();
        }

        private void OnExplainButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnExplainButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.GuildExplainRoot.Show();
        }

        private void OnTipsHandinFlagConfirmButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnExplainButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // Confirming the hand-in tip only hides it. The amount was already reset to 0 when the
            // tip was shown.
            _guildDetailInfoUIController.ShowHideTipsHandinFlagWin(false, 0);
        }

        private void GuildExplainRoot_EventOnCloseButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::GuildExplainRoot_EventOnCloseButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.GuildExplainRoot.Hide();
        }


        #endregion

        #region UI Root

        #region GuildAnnouncementChangerUIRoot
        private void GuildAnnouncementChangerUIRoot_EventOnConfirmButton(string newAnnouncement)
        {
            Debug.Log("GuildDetailInfoUITask::GuildAnnouncementChangerUIRoot_EventOnConfirmButton");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // The editor is closed before the request is sent, so a failure leaves the player on
            // the member view with a tip and the old announcement.
            _guildDetailInfoUIController.HideAllModeAndShowMemberInfo();


            OnGuildNotcieSetReqNetTask netTask = new OnGuildNotcieSetReqNetTask(newAnnouncement);
            netTask.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildNotcieSetReqNetTask netTask1 = task as OnGuildNotcieSetReqNetTask;
                if (netTask1.isSuccess)
                {
                    // On success the mode returns to "DetailInfo" and the data is reloaded so the
                    // header shows the new announcement.
                    _mode = "DetailInfo";
                    UpdateDynamicDataAndView();
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else if (netTask1.Result == -1)//内容有非法字符
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ChatIllegal", "ChatIllegal").Value);
                }
                else if (netTask1.Result == -2)//长度过长
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildNoticeTooLong", "GuildNoticeTooLong").Value);
                }
                else if (netTask1.Result == -3)//没有权限
                {
                    Debug.LogError("GuildAnnouncementChangerUIRoot_EventOnConfirmButton: Player is not CEO or VP");
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Sends one announcement change. Result starts at -1 and is overwritten by the
        /// acknowledgement, and isSuccess is true only when the server returns 0.
        /// </summary>
        class OnGuildNotcieSetReqNetTask : NetworkTransactionTask
        {
            private string _newAnnouncement = string.Empty;
            public int Result = -1;

            public OnGuildNotcieSetReqNetTask(string newAnnouncement) : base(typeof(OnGuildNotcieSetReqNetTask).Name)
            {
                _newAnnouncement = newAnnouncement;
            }

            protected override void RegisterNetworkEvent()
            {
                base.RegisterNetworkEvent();
                // The acknowledgement handler is attached before the base sends anything, and
                // UnregisterNetworkEvent removes it in the reverse order, so the handler is live
                // for exactly one request.
                GameClient.instance.playerContext.EventOnGuildNotcieSetAck += OnGuildNotcieSetAck;
            }

            protected override void UnregisterNetworkEvent()
            {
                GameClient.instance.playerContext.EventOnGuildNotcieSetAck -= OnGuildNotcieSetAck;
                base.UnregisterNetworkEvent();
            }

            protected override void StartNetWorking()
            {
                base.StartNetWorking();
                GameClient.instance.playerContext.OnGuildNotcieSetReq(_newAnnouncement);
            }

            void OnGuildNotcieSetAck(GuildNotcieSetAck ack)
            {
                isSuccess = ack.Result == 0;
                Result = ack.Result;
                // Stop ends the task and runs the onStop callbacks attached by the handler that
                // started it.
                Stop();
            }

        }
        private void GuildAnnouncementChangerUIRoot_EventOnCloseButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::GuildAnnouncementChangerUIRoot_EventOnCloseButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.HideAllModeAndShowMemberInfo();
        }
        #endregion

        
        //MemberInfo

        
        #region GuildMemberChangerUIRoot
        private void OnMemberDetailInfoPromotionButtonClick(GuildMemberDetailInfoUIController ctrl)
        {
            Debug.Log("GuildDetailInfoUITask::OnMemberDetailInfoPromotionButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // Only records the target title and opens the tip; nothing is sent until the tip's
            // confirm handler runs. The title buttons map as follows: promote to VP, demote to
            // Staff, demise to CEO, fire to None.
            mGuildTitle = GuildTitle.VP;
            _guildDetailInfoUIController.GuildMemberPromotionTipRoot.ShowTip(mGuildTitle, ctrl);


        }

        private void OnMemberDetailInfoDemotionButtonClick(GuildMemberDetailInfoUIController ctrl)
        {
            Debug.Log("GuildDetailInfoUITask::OnMemberDetailInfoDemotionButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            mGuildTitle = GuildTitle.Staff;
            _guildDetailInfoUIController.GuildMemberPromotionTipRoot.ShowTip(mGuildTitle, ctrl);
        }

        private void OnMemberDetailInfoDemiseButtonClick(GuildMemberDetailInfoUIController ctrl)
        {
            Debug.Log("GuildDetailInfoUITask::OnMemberDetailInfoPromotionButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            mGuildTitle = GuildTitle.CEO;
            _guildDetailInfoUIController.GuildMemberPromotionTipRoot.ShowTip(mGuildTitle, ctrl);
        }

        private void OnMemberDetailInfoBFireButtonClick(GuildMemberDetailInfoUIController ctrl)
        {
            Debug.Log("GuildDetailInfoUITask::OnMemberDetailInfoBFireButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            mGuildTitle = GuildTitle.None;
            _guildDetailInfoUIController.GuildMemberPromotionTipRoot.ShowTip(mGuildTitle, ctrl);
        }

        private void GuildMemberPromotionTipRoot_EventOnCancelButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::GuildMemberPromotionTipRoot_EventOnCancelButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.GuildMemberPromotionTipRoot.Hide();
        }

        private void GuildMemberPromotionTipRoot_EventOnConfirmButtonClick(GuildMemberDetailInfoUIController ctrl, bool isDismiss)
        {
            Debug.Log("GuildDetailInfoUITask::GuildMemberPromotionTipRoot_EventOnConfirmButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }

            // Not a dismissal: change the selected member's title to the one the last title button
            // stored. A dismissal depends on the player's own title: a non-CEO resigns; a CEO
            // dismisses the guild only if at most one member remains; otherwise a tip is shown and
            // no request is sent.
            if (!isDismiss)
            {
                GuildPromotionImp(ctrl.proGuildMemberInfo.UserId, mGuildTitle);
            }
            else
            {
                if (playerContext.GuildCtx.guildTitle != GuildTitle.CEO)
                {
                    GuildResignImpl();
                }
                else
                {
                    if (playerContext.GuildCtx.proGuildDetailInfo.MemberList.Count <= 1)
                    {
                        GuildDismissImpl();
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildDismissGuildHaveSomeBody", "GuildDismissGuildHaveSomeBody").Value);
                    }
                }
            }

           
        }

        /// <summary>
        /// Turns the title into the request's four flags, exactly one of which is true.
        /// GuildTitle.Staff and any value not listed fall to the default branch and set bSetStaff.
        /// On success the data and view are reloaded; a Result of -1 is only logged and -2 shows
        /// its own tip.
        /// </summary>
        private void GuildPromotionImp(string userID, GuildTitle guildTitle)
        {
            string proUserId = userID;
            bool bSetCEO = false;
            bool bSetVP = false;
            bool bSetStaff = false;
            bool bFire = false;
            switch (guildTitle)
            {
                case GuildTitle.CEO:
                    {
                        bSetCEO = true;
                    }
                    break;
                case GuildTitle.VP:
                    {
                        bSetVP = true;
                    }
                    break;
                case GuildTitle.None:
                    {
                        bFire = true;
                    }
                    break;
                case GuildTitle.Staff:
                default:
                    {
                        bSetStaff = true;
                    }
                    break;
            }
            OnGuildPromotionReqNetTask netTask = new OnGuildPromotionReqNetTask(proUserId, bSetCEO, bSetVP, bSetStaff, bFire);
            netTask.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildPromotionReqNetTask netTask1 = task as OnGuildPromotionReqNetTask;
                if (netTask1.isSuccess)
                {
                    UpdateDynamicDataAndView();
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else if (netTask1.Result == -1)
                {
                    Debug.LogError("GuildDetailInfoUITask;;GuildPromotionImp    OnGuildPromotionFail");
                }
                else if (netTask1.Result == -2)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPromotionVPCountOut", "GuildPromotionVPCountOut").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }

            };
            netTask.Start();
        }

        /// <summary>
        /// Sends one resign request. Result keeps the server's code because -1 is handled apart
        /// from other failures.
        /// </summary>
        class OnGuildResignReqNetTask : NetworkTransactionTask
        {
            public int Result;
            public OnGuildResignReqNetTask() : base(typeof(OnGuildResignReqNetTask).Name)
            {

            }

            protected override void RegisterNetworkEvent()
            {
                base.RegisterNetworkEvent();
                GameClient.instance.playerContext.EventOnGuildResignAck += OnGuildResignAck;
            }

            protected override void UnregisterNetworkEvent()
            {
                GameClient.instance.playerContext.EventOnGuildResignAck -= OnGuildResignAck;
                base.UnregisterNetworkEvent();
            }

            protected override void StartNetWorking()
            {
                base.StartNetWorking();
                GameClient.instance.playerContext.OnGuildResignReq();
            }

            void OnGuildResignAck(GuildResignAck ack)
            {
                isSuccess = ack.Result == 0;
                Result = ack.Result;
                Stop();
            }

        }

        /// <summary>
        /// Sends one dismiss request. Result keeps the server's code so -1 and -2 can be told apart
        /// from other failures.
        /// </summary>
        class OnGuildDismissReqNetTask : NetworkTransactionTask
        {
            public int Result;
            public OnGuildDismissReqNetTask() : base(typeof(OnGuildDismissReqNetTask).Name)
            {

            }

            protected override void RegisterNetworkEvent()
            {
                base.RegisterNetworkEvent();
                GameClient.instance.playerContext.EventOnGuildDismissAck += OnGuildDismissAck;
            }

            protected override void UnregisterNetworkEvent()
            {
                GameClient.instance.playerContext.EventOnGuildDismissAck -= OnGuildDismissAck;
                base.UnregisterNetworkEvent();
            }

            protected override void StartNetWorking()
            {
                base.StartNetWorking();
                GameClient.instance.playerContext.OnGuildDismissReq();
            }

            void OnGuildDismissAck(GuildDismissAck ack)
            {
                isSuccess = ack.Result == 0;
                Result = ack.Result;
                Stop();
            }

        }

        //检查
        private void OnMemberDetailInfoCheckButtonClick(GuildMemberDetailInfoUIController ctrl)
        {
            Debug.Log("GuildDetailInfoUITask::OnMemberDetailInfoCheckButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // The observed member is identified by user id only.
            string memberUserId = ctrl.proGuildMemberInfo.UserId;
            OnGuildMemberObserveReqNetTask netTask = new OnGuildMemberObserveReqNetTask(memberUserId);
            netTask.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildMemberObserveReqNetTask netTask1 = task as OnGuildMemberObserveReqNetTask;
                if (netTask1.isSuccess)
                {
                    // On success this task pauses and the team screen shows proBattleSlotInfoList
                    // as the other player's team. Its return callback pauses that screen and
                    // starts the detail task in "ShowMemberInfo" mode, which draws the member
                    // stored in _proGuildMemberInfo.
                    Pause();
                    UITaskManager.Instance.StartUITask<BattleTeamUITask>(typeof(BattleTeamUITask).Name, (battleTask) =>
                    {

                        battleTask.SetupForStartByAnotherTeam(proBattleSlotInfoList, ()=> {
                            battleTask.Pause();
                            UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name,
                            (detailTask) => 
                            {
                                detailTask.SetupForStart("ShowMemberInfo");
                            });
                        });
                    });
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else if (netTask1.Result == -1)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildMemberIsOut", "GuildMemberIsOut").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Sends one observe request for a member. Result starts at -1, the same code the caller
        /// treats as the member having left, until the acknowledgement overwrites it.
        /// </summary>
        class OnGuildMemberObserveReqNetTask : NetworkTransactionTask
        {
            public int Result = -1;
            private string _memberUserId = string.Empty;
            public OnGuildMemberObserveReqNetTask(string memberUserId) : base(typeof(OnGuildMemberObserveReqNetTask).Name)
            {
                _memberUserId = memberUserId;
            }

            protected override void RegisterNetworkEvent()
            {
                base.RegisterNetworkEvent();
                GameClient.instance.playerContext.EventOnGuildMemberObserveAck += OnGuildMemberObserveAck;
            }

            protected override void UnregisterNetworkEvent()
            {
                GameClient.instance.playerContext.EventOnGuildMemberObserveAck -= OnGuildMemberObserveAck;
                base.UnregisterNetworkEvent();
            }

            protected override void StartNetWorking()
            {
                base.StartNetWorking();
                GameClient.instance.playerContext.OnGuildMemberObserveReq(_memberUserId);
            }

            void OnGuildMemberObserveAck(GuildMemberObserveAck ack)
            {
                isSuccess = ack.Result == 0;
                Result = ack.Result;
                Stop();
            }
        }



        #endregion

        #region GuildMemberDetailInfoRoot
        private void OnMemberDetailInfoCloseButtonClick()
        {
            Debug.Log("GuildDetailInfoUITask::OnMemberDetailInfoCloseButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.HideAllModeAndShowMemberInfo();

        }
        #endregion

        #endregion

        #endregion

        #region 属性


        private PlayerContext _playerContext = null;
        /// <summary>
        /// Every read fetches GameClient.instance.playerContext again and overwrites the backing
        /// field, so a value assigned through the setter lasts only until the next read. A null
        /// context is logged but still returned.
        /// </summary>
        private PlayerContext playerContext
        {
            get
            {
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

        /// <summary>
        /// A typed view of the base _uiCtrl. If _uiCtrl holds another type, the cast gives null.
        /// </summary>
        private GuildDetailInfoUIController _guildDetailInfoUIController
        {
            get
            {
                return _uiCtrl as GuildDetailInfoUIController;
            }
            set
            {
                _uiCtrl = value;
            }
        }

        private QuaterexScreenLayer _guildListUILayer
        {
            get
            {
                return _uiLayer;
            }
            set
            {
                _uiLayer = value;
            }
        }

        #endregion
        #region Guild BattleChoose

        /// <summary>
        /// Dungeon entry whose prize button was pressed last. ShowGuildBattleReward reads its
        /// dungeon name and rewards, so it stays null, and the picker shows nothing, until a prize
        /// button has been pressed.
        /// </summary>
        GuildBattleChooseItemUIController _chooseItemUICtrl = null;

        private void GuilPveBattleUIRoot_EventOnCloseButtonClick(GuildPveBattleChooseUIController obj)
        {
            Debug.Log("GuildDetailInfoUITask::GuilPveBattleUIRoot_EventOnCloseButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.HideAllModeAndShowMemberInfo();
        }


        private void GuilPveBattleUIRoot_EventOnExplainButtonClick(GuildPveBattleChooseUIController obj)
        {
            Debug.Log("GuildDetailInfoUITask::GuilPveBattleUIRoot_EventOnExplainButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.GuilPveBattleUIRoot.ShowExplain();
        }

        private void GuilPveBattleUIRoot_EventOnExplainRootCloseButtonClick(GuildPveBattleChooseUIController obj)
        {
            Debug.Log("GuildDetailInfoUITask::GuilPveBattleUIRoot_EventOnExplainRootCloseButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            _guildDetailInfoUIController.GuilPveBattleUIRoot.HideExplain();
        }

        private void GuilPveBattleUIRoot_UnlockOrResetImp(GuildBattleChooseItemUIController itemUICtrl)
        {
            Debug.Log("GuildDetailInfoUITask::GuilPveBattleUIRoot_UnlockOrResetImp");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }

            // The unlock limits come from the config record for this dungeon id: the token cost,
            // the display name and the minimum guild level.
            int battletInstacseID = itemUICtrl.mProGuildInstanceInfo.InstanceId;
            int needItem = 0;
            string needInstanceName = string.Empty;
            uint mGuildLevel = 0;

            ConfPveInstanceInfo instanceInfo = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(battletInstacseID);
            needInstanceName = instanceInfo.Name;
            needItem = instanceInfo.UnlockInstanceNeedGIToken;
            mGuildLevel = instanceInfo.UnlockInstanceGuildLevel;



            ClientPveInstanceInfo instanceFirst = GameClient.instance.playerContext.GetInstanceInfoById(battletInstacseID);
            // The dungeon must already have been cleared on the client side; a missing client
            // record counts as not cleared.
            if (instanceFirst == null || instanceFirst.IsDifficultTypePassThrough() == false)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveInstanceMustPass", "GuildPveInstanceMustPass").Value);
                return;
            }


            // Example: UnlockInstanceGuildLevel 5 with a guild Level of 3 shows the level tip and
            // stops; a level of 5 or more goes on to the confirmation.
            if (mGuildLevel > GameClient.instance.playerContext.GuildCtx.proGuildDetailInfo.Level)
            {
                TipsBoxTask.Show(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveNeedGuildLevel", "GuildPveNeedGuildLevel {0}").Value, itemUICtrl.mClientPveInstanceInfo.ConfPveInstanceInfo.UnlockInstanceGuildLevel.ToString()));
                return;
            }
            // The request is wrapped in the tip's confirm action, so nothing is sent until the
            // player confirms. The cost and name are passed for the tip text.
            _guildDetailInfoUIController.TipsUnlockBattleOrNot.SetUnlockTip(() =>
            {
                //发送网络请求
                if (playerContext.GuildCtx.proGuildDetailInfo.TotalGIToken < instanceInfo.UnlockInstanceNeedGIToken)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildNeedFightItem", "GuildNeedFightItem").Value);
                    return;
                }
                BlockUIInput();
                OnGuildInstanceOpenReqNetTask netTask = new OnGuildInstanceOpenReqNetTask(battletInstacseID);
                netTask.onStop += (Task task) =>
                {
                    UnblockUIInput();
                    OnGuildInstanceOpenReqNetTask netTask1 = task as OnGuildInstanceOpenReqNetTask;
                    if (netTask1.isSuccess)
                    {
                        // After a successful unlock the dungeon list is fetched again, and only
                        // then is the view redrawn in "PveInfo" mode, so it shows the new state.
                        BlockUIInput();
                        OnGuildInstanceInfoReqNetTask netTask0 = new OnGuildInstanceInfoReqNetTask();

                        netTask0.onStop += (Task task0) =>
                        {
                            UnblockUIInput();
                            OnGuildInstanceInfoReqNetTask netTask2 = task0 as OnGuildInstanceInfoReqNetTask;
                            if (netTask2.isSuccess)
                            {
                                UpdateDynamicDataToView("PveInfo");
                            }
                            else if (netTask2.isRelogin)
                            {
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                            }
                            else
                            {
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                            }
                        };
                        netTask0.Start();
                    }
                    else
                    {
                        // On failure the dungeon view is redrawn before the tip, then Result -1,
                        // -2 and -3 pick their own tips and anything else falls back to the
                        // generic one.
                        UpdateDynamicDataToView("PveInfo");
                        if (netTask1.isRelogin)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                        }
                        else if (netTask1.Result == -1)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildNeedFightItem", "GuildNeedFightItem").Value);
                        }
                        else if (netTask1.Result == -2)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildNeedGuildLevel", "GuildNeedGuildLevel").Value);
                        }
                        else if (netTask1.Result == -3)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Error Guild NotFind InstanceID", "Error Guild NotFind InstanceID").Value);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                        }
                    }
                };
                netTask.Start();
            }, needItem, needInstanceName);
        }

        private void TipsUnlockBattleOrNot_EventOnConfirmButtonClick(GuilldUnlockTipUIController uiCtrl)
        {
            Debug.Log("GuildDetailInfoUITask::TipsUnlockBattleOrNot_EventOnConfirmButtonClick ");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // The confirm button runs whatever action SetUnlockTip stored last; with none stored
            // it does nothing.
            if (uiCtrl.mConfirmAction != null)
            {
                uiCtrl.mConfirmAction();
            }
        }

        private void TipsUnlockBattleOrNot_EventOnCancelButtonClick(GuilldUnlockTipUIController uiCtrl)
        {
            Debug.Log("GuildDetailInfoUITask::TipsUnlockBattleOrNot_EventOnCancelButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            uiCtrl.HideUnlockTip();
        }


        #region Battle Select Reward
        private void GuilPveBattleUIRoot_EventOnBattleChooseItem_PrizeItemButtonClick(GuildBattleChooseItemUIController chooseItemUICtrl)
        {
            Debug.Log("GuildDetailInfoUITask::GuilPveBattleUIRoot_EventOnBattleChooseItem_PrizeItemButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // The reward list is read into a local variable that is not used afterwards.
            List<ProDropItemInfo> proDropItemInfos = chooseItemUICtrl.mProGuildInstanceInfo.PassRewardList;
            _currentSelectRewardGuildPveInstance = chooseItemUICtrl.mProGuildInstanceInfo;
            _chooseItemUICtrl = chooseItemUICtrl;
            // Switches to the reward-picker mode and raises the one-shot reload flag before the
            // update, so the next resource check reloads sprites once before the picker is drawn.
            _mode = "GuildPveInstanceRewardSelect";
            IsNeedReloadDynamicResToGuildPveInstanceRewardSelect = true;
            UpdateDynamicDataAndView();

        }

        private void ShowGuildBattleReward()
        {
            if (_chooseItemUICtrl != null)
            {
                // The dungeon name is looked up from config by id and a fixed prefix is put in
                // front of it before it goes to the picker's title.
                string battleName = "[00ff00]" + LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(_chooseItemUICtrl.mProGuildInstanceInfo.InstanceId).Name;
                GuildSelectRewardItemUIController selectitemController = _guildDetailInfoUIController.GuildSelectRewardUIRoot.SetGuildBattleReward(battleName, _chooseItemUICtrl.mProGuildInstanceInfo.PassRewardList, _spriteDict, (GuildSelectRewardItemUIController guildSelectRewardItemUIController) =>
                {
                    ProDropItemInfo dropItem = guildSelectRewardItemUIController.mProDropItemInfo;
                    // When a reward slot is clicked, its drop item is shown. If the item's Type
                    // equals 4, this task is paused first. When the item view closes, a detail
                    // task is started again in "GuildPveInstanceRewardSelect" mode, so the picker
                    // comes back.
                    if (dropItem.Type == 4)
                    {
                        Pause();
                    }
                    UITaskManager.ShowProDropItem(dropItem, () =>
                    {
                        UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name, (GuildDetailInfoUITak returnTask) =>
                            {
                                returnTask.SetupForStart("GuildPveInstanceRewardSelect");
                            });
                    }, null, null);
                });



            }
        }

        private void GuildSelectRewardUIRoot_EventOnConfirmButtonClick(GuildSelectRewardUIController obj)
        {
            Debug.Log("GuildDetailInfoUITask::GuildSelectRewardUIRoot_EventOnConfirmButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // Both selection fields must be set before confirm: the dungeon by the prize button
            // and the item by SelectRewardItem. If either is still null, this line or the next
            // throws.
            int guildPveInstance = _currentSelectRewardGuildPveInstance.InstanceId;
            int prizeItemIndex = _currentSelectRewardItemUICtrl.mIndex;
            OnGuildInstancePassRewardChooseReqNetTask netTask = new OnGuildInstancePassRewardChooseReqNetTask(guildPveInstance, prizeItemIndex);
            netTask.onStop += (Task task) =>
            {
                _dataLoading = false;
                OnGuildInstancePassRewardChooseReqNetTask netTask1 = task as OnGuildInstancePassRewardChooseReqNetTask;
                if (netTask1.isSuccess)
                {
                    // On success the chosen dungeon's reward list is emptied locally, the view
                    // returns to "PveInfo" mode, and the reward screen opens with a one-item list
                    // holding the chosen drop.
                    _currentSelectRewardGuildPveInstance.PassRewardList.Clear();
                    _mode = "PveInfo";
                    UpdateDynamicDataAndView();

                    List<ProDropItemInfo> rewardDropItemList = new List<ProDropItemInfo>();
                    rewardDropItemList.Add(_currentSelectRewardItemUICtrl.mProDropItemInfo);
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (GetItemUITask getItemTask) =>
                    {
                        getItemTask.SetupForStart(rewardDropItemList, null);

                    });
                }
                else if (netTask1.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                }
                else if (netTask1.Result == -1)
                {
                    // Result -1 and -2 are only logged, so the player sees no tip for them.
                    Debug.LogError("PassReward Fail  No Reward");
                }
                else if (netTask1.Result == -2)
                {
                    Debug.LogError("PassReward Fail ID or Index Error");
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        private void GuildSelectRewardUIRoot_EventOnCloseButtonClick(GuildSelectRewardUIController obj)
        {
            Debug.Log("GuildDetailInfoUITask::GuildSelectRewardUIRoot_EventOnCloseButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // Closing only hides the picker; _mode stays "GuildPveInstanceRewardSelect" until
            // something else changes it.
            _guildDetailInfoUIController.GuildSelectRewardUIRoot.ShowOrHideReward(false);
        }

        private void GuildSelectRewardItem_EventOnConfirmButtonClick(GuildSelectRewardItemUIController uiCtrl)
        {
            Debug.Log("GuildDetailInfoUITask::GuildSelectRewardItem_EventOnConfirmButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            SelectRewardItem(uiCtrl);
        }

        private void SelectRewardItem(GuildSelectRewardItemUIController uiCtrl)
        {
            // The confirm button appears once a slot is chosen. All slots are reset before the
            // clicked one is marked, in that order, so exactly one slot stays selected; marking
            // first would let the reset clear it.
            _guildDetailInfoUIController.GuildSelectRewardUIRoot.ShowConfirmButton(true);
            _currentSelectRewardItemUICtrl = uiCtrl;
            _guildDetailInfoUIController.GuildSelectRewardUIRoot.ResetSelectState();
            uiCtrl.SetSelectState(true);

        }

        #endregion


        private void GuilPveBattleUIRoot_EventOnBattleChooseItem_GotoButtonClick(GuildBattleChooseItemUIController chooseItemUIController)
        {
            Debug.Log("GuildDetailInfoUITask::GuilPveBattleUIRoot_EventOnBattleChooseItem_GotoButtonClick");
            if (_dataLoading || state != TaskState.Running)
            {
                return;
            }
            // The lock checks apply only to players with the Staff title: Status 1 and Status 0
            // each show their own tip and stop. Any other title, or any other Status, goes
            // straight on to the dungeon screen.
            if (GameClient.instance.playerContext.GuildCtx.guildTitle == GuildTitle.Staff)//职员判断挑战乐园是否开启
            {
                if (chooseItemUIController.mProGuildInstanceInfo.Status == 1)//解锁
                {
                    TipsBoxTask.Show(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildOpenPveInstanceNeedOpen", "GuildOpenPveInstanceNeedOpen").Value));
                    return;
                }
                else if (chooseItemUIController.mProGuildInstanceInfo.Status == 0)//公会等级不足
                {
                    TipsBoxTask.Show(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveNeedGuildLevel", "GuildPveNeedGuildLevel {0}").Value, chooseItemUIController.mClientPveInstanceInfo.ConfPveInstanceInfo.UnlockInstanceGuildLevel.ToString()));
                    return;
                }

            }
            // This task is paused and the dungeon screen opens for the chosen dungeon. Its return
            // callback blocks that screen's input, fetches the dungeon list again, and on success
            // pauses it and reopens this screen in "PveInfo" mode; on failure the dungeon screen
            // stays with a tip.
            Pause();
            UITaskManager.Instance.StartUITask<GuildPveUITask>(typeof(GuildPveUITask).Name, (task) =>
            {
                task.SetupForStart(chooseItemUIController.mProGuildInstanceInfo.InstanceId, chooseItemUIController.mProGuildInstanceInfo,
                   () =>
                   {
                       task.BlockUIInput();

                       OnGuildInstanceInfoReqNetTask netTask = new OnGuildInstanceInfoReqNetTask();
                       netTask.onStop += (Task infoTask) =>
                       {
                           task.UnblockUIInput();
                           OnGuildInstanceInfoReqNetTask netTask1 = infoTask as OnGuildInstanceInfoReqNetTask;
                           if (netTask1.isSuccess)
                           {
                               task.Pause();
                               UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name, (GuildDetailInfoUITak guildTask) =>
                               {
                                   guildTask.SetupForStart("PveInfo");
                               });
                           }
                           else if (netTask1.isRelogin)
                           {
                               TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value);
                           }
                           else
                           {
                               TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value);
                           }
                       };
                       netTask.Start();
                   });
            });
        }

        #endregion

        #region 网络请求
        
        /// <summary>
        /// Fetches the guild event log. Any acknowledgement counts as success, and the list is
        /// replaced by the one in the acknowledgement.
        /// </summary>
        class OnGuildEventReqNetTask : NetworkTransactionTask
        {
            public List<ProGuildEventInfo> proGuildEventInfoList = new List<ProGuildEventInfo>();

            public OnGuildEventReqNetTask() : base(typeof(OnGuildEventReqNetTask).Name)
            {
            }

            protected override void RegisterNetworkEvent()
            {
                base.RegisterNetworkEvent();
                GameClient.instance.playerContext.EventOnGuildEventAck += OnGuildEventAck;
            }

            protected override void UnregisterNetworkEvent()
            {
                GameClient.instance.playerContext.EventOnGuildEventAck -= OnGuildEventAck;
                base.UnregisterNetworkEvent();
            }

            protected override void StartNetWorking()
            {
                base.StartNetWorking();
                GameClient.instance.playerContext.OnGuildEventReq();
            }

            void OnGuildEventAck(GuildEventAck ack)
            {
                isSuccess = true;
                proGuildEventInfoList = ack.EventList;
                Stop();
            }
        }

        /// <summary>
        /// Sends one title change for a member, carrying the four flags built by GuildPromotionImp.
        /// Result keeps the server's code so -1 and -2 can be told apart.
        /// </summary>
        class OnGuildPromotionReqNetTask : NetworkTransactionTask
        {
            private string MemberUserId;
            private bool BSetCEO;
            private bool BSetVP;
            private bool BSetStaff;
            private bool BFire;
            public int Result;
            public OnGuildPromotionReqNetTask(string memberUserID, bool bSetCEO, bool bSetVP, bool bSetStaff, bool bFire) : base(typeof(OnGuildPromotionReqNetTask).Name)
            {
                MemberUserId = memberUserID;
                BSetCEO = bSetCEO;
                BSetVP = bSetVP;
                BSetStaff = bSetStaff;
                BFire = bFire;
            }

            protected override void RegisterNetworkEvent()
            {
                base.RegisterNetworkEvent();
                GameClient.instance.playerContext.EventOnGuildPromotionAck += OnGuildPromotionAck;
            }

            protected override void UnregisterNetworkEvent()
            {
                GameClient.instance.playerContext.EventOnGuildPromotionAck -= OnGuildPromotionAck;
                base.UnregisterNetworkEvent();
            }

            protected override void StartNetWorking()
            {
                base.StartNetWorking();
                GameClient.instance.playerContext.OnGuildPromotionReq(MemberUserId, BSetCEO, BSetVP, BSetStaff, BFire);
            }

            void OnGuildPromotionAck(GuildPromotionAck ack)
            {
                isSuccess = (ack.Result == 0);
                Result = ack.Result;
                Stop();
            }



        }
        /// <summary>
        /// Requests the guild shop list. Any shop list acknowledgement counts as success, and its
        /// contents are not read here.
        /// </summary>
        class GuildShopListReqNetTask : NetworkTransactionTask
        {
            public GuildShopListReqNetTask() : base(typeof(GuildShopListReqNetTask).Name)
            {

            }

            protected override void RegisterNetworkEvent()
            {
                base.RegisterNetworkEvent();
                GameClient.instance.playerContext.EventOnShopListAck += OnShopListAck;
            }

            protected override void UnregisterNetworkEvent()
            {
                GameClient.instance.playerContext.EventOnShopListAck -= OnShopListAck;
                base.UnregisterNetworkEvent();
            }

            protected override void StartNetWorking()
            {
                base.StartNetWorking();
                GameClient.instance.playerContext.OnGuildShopListReq();
            }

            void OnShopListAck(ShopListAck msg)
            {
                isSuccess = true;
                Stop();
            }
        }
        #endregion
    }
}
