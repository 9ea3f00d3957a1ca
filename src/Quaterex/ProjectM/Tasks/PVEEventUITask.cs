/*
 * Runs the PVE events screen. It loads a prefab layer, finds its controller and fills it with one
 * entry per event type. An entry is locked when the player's bjLevel is below that function's
 * configured NeedLevel. It then either selects an entry or starts a user guide. When the player
 * enters an entry, it opens the matching screen, for most types only after a network request
 * succeeds. SetupForStart must supply the Juxianzhuang ack before the view is filled, because the
 * refresh and the enter logic read its two activities directly. Other screens come back here
 * through ReturnBack, which fetches a fresh ack and restarts this task with it. The
 * eventOnUserGuideEnd event holds one-shot actions queued when a guide starts; starting or pausing
 * the task discards them.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.CommonUtility;

namespace Quaterex.ProjectM.Tasks
{
    class PVEEventUITask : UITaskBase
    {
        /// <summary>
        /// The class name passed to the base is the same string that ReturnBack passes to
        /// StartUITask to reopen this screen.
        /// </summary>
        public PVEEventUITask() : base(typeof(PVEEventUITask).Name) { }


        /// <summary>
        /// Ack set by SetupForStart; UpdateDynamicDataToViewImpl and EnterSelectedEvent dereference
        /// it, so it has to be assigned before the layer finishes loading.
        /// </summary>
        JuxianzhuangActiveInfoAck _juXianZhuangMsg;

        protected override void OnPause()
        {
            // Discards guide-end actions queued during this showing, so a later OnUserGuideEnd
            // does not pause a guide that belongs to another screen.
            eventOnUserGuideEnd = null;
            base.OnPause();
        }

        protected override bool OnStart()
        {
            // Starts each run with no queued guide-end actions, for the same reason as in OnPause.
            eventOnUserGuideEnd = null;
            return base.OnStart();
        }


        /// <summary>
        /// One-shot callbacks. OnUserGuideEnd invokes them and then sets the event to null, so each
        /// queued action runs at most once.
        /// </summary>
        private event System.Action eventOnUserGuideEnd;

        
        public void SetupForStart(JuxianzhuangActiveInfoAck msg)
        {
            // Only stores the ack; the view reads it on its next refresh.
            this._juXianZhuangMsg = msg;
        }

        // 加载UI prefab
        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            var sceneMan = SceneManager.instance;
            // Reuses the layer if one with this name already exists, otherwise creates it from the
            // resolved prefab path.
            _uiLayer = sceneMan.FindOrCreateLayer(
                           "PVEEventUIPrefab",
                           ScreenLayerType.UI,
                           new string[] { ResourcePathHelper.GetResPath("PVEEventUIPrefab") });
            // Hands the caller's callback to the layer so the base class learns when loading ends.
            _uiLayer.events += OnLayerLoadFinished;
        }

        // prefab load完成后
        protected override void OnLoadResComplete()
        {
            Debug.Log("PVEEventUITask::OnLoadResComplete");
            var sceneMan = SceneManager.instance;

            // The layer goes on the scene stack before the controller lookup and the view refresh.
            sceneMan.PushStack(_uiLayer);

            // The controller and its two button handlers are wired only the first time, so later
            // reloads do not attach the handlers twice.
            if (this._baseController == null)
            {
                // Passing true includes inactive children, so the controller is found even while
                // its object is hidden.
                var controllers = _uiLayer.GetComponentsInChildren<PVEEventUIController>(true);
                if (controllers.Length == 0)
                {
                    // Without the controller the screen cannot work, so loading fails loudly
                    // instead of continuing with a null controller.
                    throw new System.Exception("PVEEventUIController can not find");
                }
                this._baseController = controllers[0];

                this._baseController.eventOnEnterButtonClick += OnEnterButtonClick;
				this._baseController.eventOnMainUIButtonClick += OnUIMainUIButtonClick;
            }
            UpdateDynamicDataToView();
            // Input is released only after the view has been filled.
            UnblockUIInput();
        }

        /// <summary>
        /// No sprites are collected for dynamic loading on this screen.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
        }


        // 更新UI动态数据
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // The scroll views are re-enabled here because the load-time guide disables them. The
            // list is then reloaded before every entry is added again.
            _baseController.EnableAllScrollView();
            _baseController.ReloadItems();

            var sfExpressIcon = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.SFExpress);
            
            // Lock rule used for every entry: locked when bjLevel is strictly below NeedLevel. For
            // example, bjLevel 9 with NeedLevel 10 is locked, while 10 with 10 is unlocked.
            var lock1 = GameClient.instance.playerContext.bjLevel < sfExpressIcon.NeedLevel;
            _baseController.AddSFExpressageItem(lock1);

            // 显示豪侠秘宝
            if (_juXianZhuangMsg.DynamicActive != null)
            {
                // new DateTime(long) reads the value as ticks, so both activity bounds must arrive
                // as tick counts.
                var startTime = new System.DateTime(_juXianZhuangMsg.DynamicActive.ActiveStartTime);
                var endTime = new System.DateTime(_juXianZhuangMsg.DynamicActive.ActiveEndTime);
                // The window is inclusive at both ends. Outside it, no special item is added at
                // all.
                if (GameClient.instance.playerContext.CurrentServerTime >= startTime &&
                    GameClient.instance.playerContext.CurrentServerTime <= endTime)
                {
                    // Only the Days, Hours and Minutes parts are shown, and any part that is zero
                    // is dropped. For example, 1 day 0 h 30 min gives "1" + Day text + "30" +
                    // Minute text. With under a minute left, the string is empty.
                    System.TimeSpan CountDown = endTime - GameClient.instance.playerContext.CurrentServerTime;

                    var days = CountDown.Days;
                    var hours = CountDown.Hours;
                    var minutes = CountDown.Minutes;
                    var daysStr = (days == 0) ? string.Empty : days.ToString() + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Day").Value;
                    var hoursStr = (hours == 0) ? string.Empty : hours.ToString() + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Hour").Value;
                    var minutesStr = (minutes == 0) ? string.Empty : minutes.ToString() + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Minute").Value;
                    var juxianzhuangMibaoEndTimeString = daysStr + hoursStr + minutesStr;

                    var icon = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.JuxianzhuangActive9);
                    // The special item uses the same JuxianzhuangActive9 level requirement as the
                    // normal one.
                    var isMibaoLock = GameClient.instance.playerContext.bjLevel < icon.NeedLevel;

                    _baseController.AddJuXianZhuangSpecialItem(isMibaoLock, juxianzhuangMibaoEndTimeString);
                }
            }

            // 显示寇相单刀会
            if (_juXianZhuangMsg.DefaultActive != null)
            {
                var startTime = new System.DateTime(_juXianZhuangMsg.DefaultActive.ActiveStartTime);
                var endTime = new System.DateTime(_juXianZhuangMsg.DefaultActive.ActiveEndTime);
                // When the default activity exists but the server time is outside its window,
                // neither a normal item nor a locked placeholder is added.
                if (GameClient.instance.playerContext.CurrentServerTime >= startTime &&
                    GameClient.instance.playerContext.CurrentServerTime <= endTime)
                {
                    System.TimeSpan CountDown = endTime - GameClient.instance.playerContext.CurrentServerTime;

                    var days = CountDown.Days;
                    var hours = CountDown.Hours;
                    var minutes = CountDown.Minutes;
                    var daysStr = (days == 0) ? string.Empty : days.ToString() + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Day").Value;
                    var hoursStr = (hours == 0) ? string.Empty : hours.ToString() + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Hour").Value;
                    var minutesStr = (minutes == 0) ? string.Empty : minutes.ToString() + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Minute").Value;
                    var juxianzhuangMibaoEndTimeString = daysStr + hoursStr + minutesStr;

                    var icon = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.JuxianzhuangActive9);
                    var islock = GameClient.instance.playerContext.bjLevel < icon.NeedLevel;

                    _baseController.AddJuXianZhuangItem(islock, juxianzhuangMibaoEndTimeString);
                }
            }
            else
            {
                var icon = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.JuxianzhuangActive9);
                // With no default activity the normal item is still shown, forced locked and with
                // no countdown text.
                var islock = true;

                _baseController.AddJuXianZhuangItem(islock);
            }


            
            // 解镖活动
            var jiebiaoIcon = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.KongFuRob);
            // The remaining entries use only the level rule; they have no time window.
            var isJiebiaolock = GameClient.instance.playerContext.bjLevel < jiebiaoIcon.NeedLevel;
            _baseController.AddJieBiaoItem(isJiebiaolock);

            // 侠客奇遇
            var adventrueIcon = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.AdventrueEnter);
            var isAdventurelock = GameClient.instance.playerContext.bjLevel < adventrueIcon.NeedLevel;
            _baseController.AddAdventureItem(isAdventurelock);

            // 闯王宝藏
            var chuangWang = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.ChuanWangBaoZang);
            var isChuangWangLock = GameClient.instance.playerContext.bjLevel < chuangWang.NeedLevel;
            _baseController.AddChuanWangBaoZangItem(isChuangWangLock);

            // 倒场
            var daoChang = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.DaoChang);
            var isDaoChangLock = GameClient.instance.playerContext.bjLevel < daoChang.NeedLevel;
            _baseController.AddDaoChangItem(isDaoChangLock);


            var yungon = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.YungongJuqi);
            var isYungonLock = GameClient.instance.playerContext.bjLevel < yungon.NeedLevel;
            _baseController.AddYungongJuqiItem(isYungonLock);


            // Called once after every Add call, before the sub-controller list is walked below.
            _baseController.FinishAddAction();


            foreach (var item in _baseController.subControllerList)
            {
                // This method runs on every refresh. Removing before adding keeps exactly one
                // subscription per item; removing a handler that was never attached does nothing.
                item.eventOnPVEEventItemClick -= OnPVEEventItemClick;
                item.eventOnPVEEventItemClick += OnPVEEventItemClick;
            }
            
            // Start user guide
            var userguide = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(PVEEventUITask).Name));
            // Without a guide that starts on load, the first unlocked item is selected. If every
            // item is locked, nothing is selected, and the enter button then does nothing.
            if (userguide == null || !userguide.IsActivateByUILoading)
            {
                // Make sure we are not locked!
                foreach (var subController in _baseController.subControllerList)
                {
                    // SubControllerList order decides which unlocked entry wins. Its
                    // LowerLevelInfo text is also what a locked entry shows as a tip when clicked.
                    if (!subController.IsLocked)
                    {
                        _baseController.SetCurrentSelectedItem(subController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(subController.PVEEventType).LowerLevelInfo);
                        break;
                    }
                }
            }
            else // start when ui load.
            {
                // The guide's Param names the entry to select. The selection ignores the entry's
                // lock state. An unrecognised Param selects nothing but is still passed to the
                // scroll view below.
                string userGuideParam = userguide.Param;
                switch (userGuideParam)
                {
                    case "SelectJuXianZhuang":
                        _baseController.SetCurrentSelectedItem(_baseController.normalJuXianZhuangController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(_baseController.normalJuXianZhuangController.PVEEventType).LowerLevelInfo);
                        break;
                    case "SelectKongFuRob":
                        _baseController.SetCurrentSelectedItem(_baseController.jieBiaoController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(_baseController.jieBiaoController.PVEEventType).LowerLevelInfo);
                        break;
                    case "SelectChuangWang":
                        _baseController.SetCurrentSelectedItem(_baseController.chuangWangBaoZangController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(_baseController.chuangWangBaoZangController.PVEEventType).LowerLevelInfo);
                        break;
                    case "SelectSFExpress":
                        _baseController.SetCurrentSelectedItem(_baseController.SFExpressageController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(_baseController.SFExpressageController.PVEEventType).LowerLevelInfo);
                        break;
                    case "SelectAdventure":
                        _baseController.SetCurrentSelectedItem(_baseController.adventureController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(_baseController.adventureController.PVEEventType).LowerLevelInfo);
                        break;
                    case "SelectDaoChang":
                        _baseController.SetCurrentSelectedItem(_baseController.daoChangController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(_baseController.daoChangController.PVEEventType).LowerLevelInfo);
                        break;
                    case "SelectYungongJuqi":
                        _baseController.SetCurrentSelectedItem(_baseController.YungongJuqiController);
                        _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(_baseController.YungongJuqiController.PVEEventType).LowerLevelInfo);
                        break;
                    default:
                        break;
                }
                _baseController.SetScrollViewForPveEventItem(userGuideParam);

                // The three callbacks disable the scroll views, block input and unblock input;
                // LaunchUserGuide decides when each one runs.
                UserGuideUITask.LaunchUserGuide(userguide, () =>
                {
                    _baseController.DisableAllScrollView();
                }, () =>
                {
                    BlockUIInput();
                }, () =>
                {
                    UnblockUIInput();
                });

                // Queues a pause of the guide task for the next OnUserGuideEnd, which runs on the
                // first enter-button or item click.
                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name);
                };
            }
        }


        private PVEEventUIController _baseController
        {
            get
            {
                // A typed view of the base _uiCtrl. The as-cast yields null if the stored
                // controller is of another type.
                return _uiCtrl as PVEEventUIController;
            }
            set
            {
                _uiCtrl = value;
            }
        }

        // 异步资源是否需要重新加载
        protected override bool IsNeedReloadDynamicRes()
        {
            // Answers true unconditionally, because the entries depend on the ack supplied for
            // each start.
            return true;
        }
        
        // 动态资源是否需要重更新缓存dictionary
        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return true;
        }


        #region view event handler
        private void OnEnterButtonClick()
        {
            // Clicks are ignored while input is blocked, for example during a network request or a
            // guide step.
            if (this.isInInputBlocked)
                return;
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Ending the guide first runs any queued guide pause before the new screen opens.
            OnUserGuideEnd();
            EnterSelectedEvent();
        }

        private void OnPVEEventItemClick(PVEEventItemController sender)
        {
            if (this.isInInputBlocked)
                return;
            OnUserGuideEnd();

            PMCommonUtility.PlaySoundWithID("CommonButton");
            // A click on the entry that is already selected counts as entering it: the controller
            // plays its item action with input blocked and then calls EnterSelectedEvent. A click
            // on an already selected locked entry does nothing.
            if (_baseController.currentSelectedItem == sender)
            {
                if (!sender.IsLocked)
                {
                    BlockUIInput();
                    _baseController.DoEventOnEventItemClick(sender, () =>
                    {
                        EnterSelectedEvent();
                    });
                }
            }
            else
            {
                if (!sender.IsLocked)
                {
                    // A click on a different entry selects it if it is unlocked, or shows its
                    // LowerLevelInfo as a tip if it is locked; in that second case the selection
                    // stays as it was.
                    _baseController.SetCurrentSelectedItem(sender);
                    _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(sender.PVEEventType).LowerLevelInfo);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(sender.PVEEventType).LowerLevelInfo);
                }
            }
        }

        protected override void OnUserGuideEnd()
        {
            // Runs and clears the actions queued when the previous guide started.
            if (eventOnUserGuideEnd != null)
            {
                eventOnUserGuideEnd();
                eventOnUserGuideEnd = null;
            }

            // Cease user guide
            var userguide = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(PVEEventUITask).Name));
            // If this location has a guide triggered by clicks, it is launched now and a new pause
            // action is queued. The next click therefore ends that step in turn.
            if (userguide != null && userguide.IsActivateByUIClicked)
            {
                UserGuideUITask.LaunchUserGuide(userguide, null, () =>
                {
                    BlockUIInput();
                }, () =>
                {
                    UnblockUIInput();
                });

                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name);
                };
            }
        }
        #endregion view event handler

        
        private void EnterSelectedEvent()
        {
            var selectedEventController = _baseController.currentSelectedItem;
            // With nothing selected, for example when every entry was locked, entering does
            // nothing.
            if (selectedEventController == null)
                return;

            // Cases that need server data follow one pattern: block input, start a request, and
            // unblock when it stops. On success they pause this screen and open the target screen;
            // on failure they show the relogin tip or the generic failure tip.
            switch (selectedEventController.PVEEventType)
            {
                case UIFunctionType.ChuanWangBaoZang:
                    {
                        BlockUIInput();
                        var netTask = new ActiveInstanceReqNetTask();
                        netTask.onStop += (Task task) =>
                        {
                            UnblockUIInput();
                            var returnTask = task as ActiveInstanceReqNetTask;
                            if (returnTask.isSuccess)
                            {
                                Pause();
                                {
                                    UITaskManager.Instance.StartUITask(typeof(ChuangWangBaoZangUITask).Name, (ChuangWangBaoZangUITask uiTask) =>
                                    {
                                        // The fetched ack goes to the new screen, along with a
                                        // return action that brings the player back here through
                                        // ReturnBack.
                                        uiTask.SetupForStart(returnTask.Msg, () =>
                                        {
                                            ReturnBack(uiTask);
                                        });
                                    });
                                }
                            }
                            else
                            {
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                            }
                        };
                        netTask.Start();
                    }
                    break;

                case UIFunctionType.JuxianzhuangActive9: // 聚贤庄
                    Pause();
                    UITaskManager.Instance.StartUITask(typeof(JuXianZhuangWeiRenUITask).Name, (JuXianZhuangWeiRenUITask task) =>
                      {
                          // No request is made here. The default activity is preferred, and
                          // isKouXiang is true exactly when it exists. With only a dynamic
                          // activity, that one is passed with isKouXiang false.
                          var activeMsg = (_juXianZhuangMsg.DefaultActive == null) ? _juXianZhuangMsg.DynamicActive : _juXianZhuangMsg.DefaultActive;
                          var isKouXiang = _juXianZhuangMsg.DefaultActive != null;
                          task.SetupForStart(activeMsg, isKouXiang);
                      });
                    break;

                case UIFunctionType.KongFuRob: // 解镖
                    Pause();
                    UITaskManager.Instance.StartUITask(typeof(KongfuRobUITask).Name, (KongfuRobUITask newTask) =>
                    {
                        // The new task is paused inside its start callback before it is given the
                        // fragment list and avoidBattleEndTime from the player context.
                        newTask.Pause();
                        newTask.SetupForStartWithNewReturnAction(GameClient.instance.playerContext.clientKongfuFragmentList, GameClient.instance.playerContext.avoidBattleEndTime, () =>
                        {
                            ReturnBack(newTask);
                            });
                    });
                    break;

                // Selecting this type does nothing when entered.
                case UIFunctionType.MarriageCeremony: // 结婚
                    break;

                case UIFunctionType.AdventrueEnter:  // 侠客奇遇
                    BlockUIInput();
                    var adventureTask = new AdventrueInfoReqNetTask();
                    adventureTask.onStop += (Task task) =>
                    {
                        var adventure = task as AdventrueInfoReqNetTask;
                        UnblockUIInput();
                        if (adventure.isSuccess)
                        {
                            Pause();
                            // A null callback means the adventure screen starts without any setup
                            // from here.
                            UITaskManager.Instance.StartUITask<AdventureUITask>(typeof(AdventureUITask).Name, null);
                        }
                        else if (adventure.isRelogin)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                        }
                    };
                    adventureTask.Start();
				    break;
				
                case UIFunctionType.SFExpress: // 顺风快递
                    BlockUIInput();
                    var expressNetTask = new SFExpressInfoNetTask();
                    expressNetTask.onStop += (Task task) =>
                    {
                        var netTask = (SFExpressInfoNetTask)task;
                        UnblockUIInput();
                        if (netTask.isSuccess)
                        {
                            Pause();
                            {
                                UITaskManager.Instance.StartUITask(typeof(SFExpressageUITask).Name, (SFExpressageUITask returnUIStartTask) =>
                                {
                                    // The express screen is started with the "ExpressageStart"
                                    // parameter and a return action through ReturnBack.
                                    returnUIStartTask.SetupForStart("ExpressageStart", () =>
                                    {
                                        ReturnBack(returnUIStartTask);
                                    });
                                });
                            }
                        }
                        else if (netTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                        }
                    };
                    expressNetTask.Start();
                    break;

                case UIFunctionType.DaoChang: // 倒场
                    BlockUIInput();
                    var daochangInfoTask = new DaoChangInfoReqNetTask();
                    daochangInfoTask.onStop += (Task task) =>
                    {
                        UnblockUIInput();
                        var netTask = (DaoChangInfoReqNetTask)task;
                        if (netTask.isSuccess)
                        {
                            Pause();
                            {
                                UITaskManager.Instance.StartUITask(typeof(DaoChangUITask).Name, (DaoChangUITask uiTask) =>
                                {
                                    // The state is read from the player context only after the
                                    // request has reported success.
                                    uiTask.SetupForStart(GameClient.instance.playerContext.clientDaoChangInfo.State);
                                });
                            }
                        }
                        else if (netTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                        }
                    };
                    daochangInfoTask.Start();
                    break;

                case UIFunctionType.YungongJuqi:
                    BlockUIInput();
                    var yungongNetTask = new YungongJuqiInfoReqNetTask();
                    yungongNetTask.onStop += (Task task) =>
                    {
                        var yungongTask = (YungongJuqiInfoReqNetTask)task;
                        UnblockUIInput();
                        if (yungongTask.isSuccess)
                        {
                            Pause();
                            // As with the adventure case, this screen gets no setup call.
                            UITaskManager.Instance.StartUITask<YungongJuqiUITask>(typeof(YungongJuqiUITask).Name, null);
                        }
                        else if (yungongTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                        }
                    };
                    yungongNetTask.Start();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Static, so any screen can return here. The source screen's input stays blocked while a
        /// fresh Juxianzhuang ack is requested. On success the source is paused and this task
        /// starts with the new ack. On failure the source screen stays active and only a tip is
        /// shown.
        /// </summary>
        internal static void ReturnBack(UITaskBase srcTask)
        {
            srcTask.BlockUIInput();
            var returnNetTask = new JuxianzhuangActiveInfoReqNetTask();
            returnNetTask.onStop += (Task returnNetTaskStop) =>
            {
                var subActualTask = returnNetTaskStop as JuxianzhuangActiveInfoReqNetTask;
                srcTask.UnblockUIInput();
                if (subActualTask.isSuccess)
                {
                    srcTask.Pause();
                    {
                        UITaskManager.Instance.StartUITask(typeof(PVEEventUITask).Name, (PVEEventUITask returnUIStartTask) =>
                        {
                            returnUIStartTask.SetupForStart(subActualTask.Msg);
                        });
                    }
                }
                else if (returnNetTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                }
            };
            returnNetTask.Start();
        }
    }
}
