/*
 * Runs the adventure screen. It loads a UI layer, collects the sprites the current adventure state
 * needs, and once resources are ready pushes the layer, wires the controller's buttons and draws
 * the view. The adventure data is never stored in the task: every read goes through _adventureInfo
 * to the game client's player context, so each redraw shows the context as it stands at that
 * moment. Most button handlers share one pattern: check the guard, end any pending user guide,
 * block input, start a net task, and in its onStop unblock input and either redraw or show a
 * failure tip. A pause for a launched user guide is held in eventOnUserGuideEnd until the next
 * handled click runs it.
 */
namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Fills the hooks of the loading task base: layer loading, dynamic sprite collection, the
    /// load-complete step and the view update. The base class decides when each hook is called.
    /// </summary>
    public class AdventureUITask : UITaskBaseWithLoading
    {
        /// <summary>
        /// When set, the return button stops this task and invokes this action instead of
        /// requesting info and opening the PVE event screen.
        /// </summary>
        private System.Action _returnAction;
        /// <summary>
        /// The task is named after its own class, the same name the user-guide lookups below turn
        /// into a guide location.
        /// </summary>
        public AdventureUITask() : base(typeof(AdventureUITask).Name) { }

        /// <summary>
        /// Called from a StartUITask setup callback, the way this class itself sets up the tasks it
        /// opens. Passing null, or never calling this, leaves the return button on its network
        /// path.
        /// </summary>
        public void SetupForStart(System.Action returnAction)
        {
            _returnAction = returnAction;
        }

        protected override void OnStop()
        {
            // Drops any queued guide pause so a click after a later restart doesn't pause a guide
            // launched during this visit.
            eventOnUserGuideEnd = null;

            base.OnStop();
        }

        protected override void OnPause()
        {
            // Same reason as in OnStop: after a resume, the first click must not fire a pause
            // queued before the pause.
            eventOnUserGuideEnd = null;

            base.OnPause();
        }

        /// <summary>
        /// The layer is found by name or created from the resource path, so a restart reuses the
        /// existing layer. The base-supplied callback is subscribed to the layer's events, which is
        /// how loading control gets back to the base class.
        /// </summary>
        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            var sceneManager = Core.SceneManager.instance;
            _adventureUILayer = sceneManager.FindOrCreateLayer("AdventureUIPrefab", ScreenLayerType.UI, Core.ResourcePathHelper.GetResPath("AdventureUIPrefab"));
            // Storing the layer through _adventureUILayer writes the base _uiLayer field, which
            // the base class and OnLoadResComplete then use.
            _adventureUILayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// Left empty because IsNeedUpdateDynamicDataCache returns false.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl()
        {

        }

        /// <summary>
        /// Adds at most one sprite, chosen by the current adventure state. Only the three fight
        /// states add anything: stand-by art before a fight, victory art after a win, failure art
        /// after a loss. The key is the resource string itself, the same string the view update
        /// methods later look up in _spriteDict. For example, in FightPointWinRes with a non-empty
        /// BattleVictoryRes, that one key is added unless it is already there.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(System.Collections.Generic.Dictionary<string, Core.SpriteInfo> spriteDict)
        {
            var logic = Core.GameClient.instance;
            // Read once here. Because IsNeedReloadDynamicRes returns true, the sprites follow the
            // state current at each load.
            var adventureInfo = logic.playerContext.clientAdventrueInfo;
            switch (adventureInfo.State)
            {
                case Config.AdventrueState.Start:
                    {
                        break;
                    }
                case Config.AdventrueState.StandPoint:
                    {
                        break;
                    }
                case Config.AdventrueState.FightPoint:
                    {
                        // The event config is looked up by CurrentEvent cast to int. The same
                        // lookup repeats in each fight case because only that case needs it.
                        var adventureInfoEntry = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueEventInfo((int)adventureInfo.CurrentEvent);
                        // An empty or null resource name adds nothing, and the matching view
                        // method then passes a null sprite.
                        if (!string.IsNullOrEmpty(adventureInfoEntry.BattleStandByRes))
                        {
                            // Dictionary.Add throws ArgumentException on a duplicate key, so an
                            // existing entry is kept rather than re-added.
                            if (!spriteDict.ContainsKey(adventureInfoEntry.BattleStandByRes))
                            {
                                spriteDict.Add(adventureInfoEntry.BattleStandByRes, new Core.SpriteInfo(adventureInfoEntry.BattleStandByRes));
                            }
                        }
                        break;
                    }
                case Config.AdventrueState.FightPointWinRes:
                    {
                        var adventureInfoEntry = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueEventInfo((int)adventureInfo.CurrentEvent);
                        if (!string.IsNullOrEmpty(adventureInfoEntry.BattleVictoryRes))
                        {
                            if (!spriteDict.ContainsKey(adventureInfoEntry.BattleVictoryRes))
                            {
                                spriteDict.Add(adventureInfoEntry.BattleVictoryRes, new Core.SpriteInfo(adventureInfoEntry.BattleVictoryRes));
                            }
                        }
                        break;
                    }
                case Config.AdventrueState.FightPointFailRes:
                    {
                        var adventureInfoEntry = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueEventInfo((int)adventureInfo.CurrentEvent);
                        if (!string.IsNullOrEmpty(adventureInfoEntry.BattleFailRes))
                        {
                            if (!spriteDict.ContainsKey(adventureInfoEntry.BattleFailRes))
                            {
                                spriteDict.Add(adventureInfoEntry.BattleFailRes, new Core.SpriteInfo(adventureInfoEntry.BattleFailRes));
                            }
                        }
                        break;
                    }
                case Config.AdventrueState.TreasurePoint:
                    {
                        break;
                    }
                case Config.AdventrueState.OtherRes:
                case Config.AdventrueState.OtherPoint:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs after the layer and sprites are loaded. Each time it pushes the layer onto the
        /// scene stack. The controller lookup and event wiring run only while _baseController is
        /// null, so a later reload doesn't subscribe every handler a second time.
        /// </summary>
        protected override void OnLoadResComplete()
        {
            Debug.Log("AdventureUITask::OnLoadResComplete");
            var sceneManager = Core.SceneManager.instance;
            // The layer is pushed before the view is drawn, so the screen is on the stack when the
            // controllers are filled.
            sceneManager.PushStack(_adventureUILayer);

            if (_baseController == null)
            {
                // Passing true includes inactive children, so the controller is found even if its
                // object starts hidden.
                var controllers = _adventureUILayer.GetComponentsInChildren<Controller.AdventureUIController>(true);
                if (controllers.Length == 0)
                {
                    // A prefab without an AdventureUIController can't be driven by this task, so
                    // loading stops here.
                    throw new System.Exception("AdventureUITask can not find");
                }
                // If several controllers are found, only the first one is used.
                _baseController = controllers[0];


                // The common root holds the buttons shown in every state; the incident roots below
                // each hold one state's panel.
                var commonController = _baseController.CommonRoot;
                commonController.eventOnInfoButtonClick += OnAdventureBaseUIInfoButtonClick;
                commonController.eventOnInquireHonourButtonClick += OnAdventureBaseUIInquireHonourButtonClick;
                commonController.eventOnMainUIButtonClick += OnUIMainUIButtonClick;
                commonController.eventOnReturnButtonClick += OnAdventureBaseUIReturnButtonClick;
                commonController.eventOnAdventureInfoUICloseButtonClick += OnAdventureBaseUIAdventureInfoUICloseButtonClick;

                var incidentActivityLostController = _baseController.IncidentRoot.ActivityLostRoot;
                incidentActivityLostController.eventOnRestartAdventureButtonClick += OnIncidentActivityLostUIRestartAdventureButtonClick;

                var incidentActivityWinController = _baseController.IncidentRoot.ActivityWinRoot;
                incidentActivityWinController.eventOnRestartAdventureButtonClick += OnIncidentActivityWinUIRestartAdventureButtonClick;

                var incidentBattleLostController = _baseController.IncidentRoot.BattleLostRoot;
                incidentBattleLostController.eventOnReselectPathButtonClick += OnIncidentBattleLostUIReselectPathButtonClick;

                var incidentBattleWinController = _baseController.IncidentRoot.BattleWinRoot;
                incidentBattleWinController.eventOnContinueAdventureButtonClick += OnIncidentBattleWinUIContinueAdventureButtonClick;

                var incidentInitController = _baseController.IncidentRoot.InitRoot;
                incidentInitController.eventOnStartAdventureButtonClick += OnIncidentInitUIStartAdventureButtonClick;

                var incidentPreFightController = _baseController.IncidentRoot.PreparingFightRoot;
                incidentPreFightController.eventOnStartBattleButtonClick += OnIncidentPreparingFightUIStartBattleButtonClick;

                var incidentSelectHonourController = _baseController.IncidentRoot.SelectingHonourBufRoot;
                incidentSelectHonourController.eventOnUnselectingHonourBufButtonClick += OnIncidentSelectingHonourBufUnselectingButtonClick;
            }
            // The view is drawn before input is unblocked, so the first click can't reach a panel
            // that hasn't been filled yet.
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        /// <summary>
        /// Shows the honour total and the remaining rebirth count, both read fresh from the
        /// context.
        /// </summary>
        private void UpdateAdventureBaseDataToView()
        {
            var baseController = _baseController.CommonRoot;
            baseController.SetHonourNum(_adventureInfo.Honour);
            baseController.SetRebirthNum(_adventureInfo.RebornCountLeftNum);
        }

        private void UpdateIncidentActivityLostDataToView()
        {
            var incidentController = _baseController.IncidentRoot.ActivityLostRoot;
            // The activity-lost and activity-won panels both show the remaining refresh count, the
            // same number the restart handlers check before sending a request.
            incidentController.SetResidueNumber(_adventureInfo.RefreshCountLeftNum);
        }

        private void UpdateIncidentActivityWinDataToView()
        {
            var incidentController = _baseController.IncidentRoot.ActivityWinRoot;
            incidentController.SetResidueNumber(_adventureInfo.RefreshCountLeftNum);
        }

        private void UpdateIncidentBattleLostDataToView()
        {
            var incidentController = _baseController.IncidentRoot.BattleLostRoot;
            // Stays null when the event has no failure art or the art isn't in _spriteDict, so the
            // controller receives null in that case.
            Core.SpriteInfo info = null;
            if (!string.IsNullOrEmpty(_adventureInfo.CurrEventInfo.BattleFailRes))
            {
                _spriteDict.TryGetValue(_adventureInfo.CurrEventInfo.BattleFailRes, out info);
            }
            incidentController.SetBattleLoseSprite(info);
        }

        private void UpdateIncidentBattleWinDataToView()
        {
            var incidentController = _baseController.IncidentRoot.BattleWinRoot;
            // The win type depends only on whether FightStar is non-zero.
            incidentController.SetBattleWinType(_adventureInfo.FightStar != 0);
            // The fourth argument is the product of fight honour and stars. For example,
            // FightHonour 10 and FightStar 3 give 30; with zero stars it is 0.
            incidentController.SetHonourValueInfo(_adventureInfo.FightHonour, _adventureInfo.FightStar, _adventureInfo.RewardHonour, _adventureInfo.FightHonour * _adventureInfo.FightStar);
            incidentController.SetBattleWinInfo(_adventureInfo.CurrEventInfo.Desc);
            Core.SpriteInfo info = null;
            if (!string.IsNullOrEmpty(_adventureInfo.CurrEventInfo.BattleVictoryRes))
            {
                _spriteDict.TryGetValue(_adventureInfo.CurrEventInfo.BattleVictoryRes, out info);
            }
            incidentController.SetBattleWinSprite(info);
        }

        /// <summary>
        /// The init panel has no dynamic data; the state switch still calls this for symmetry with
        /// the other panels.
        /// </summary>
        private void UpdateIncidentInitDataToView()
        {

        }

        private void UpdateIncidentPreparingFightDataToView()
        {
            var incidentController = _baseController.IncidentRoot.PreparingFightRoot;
            Core.SpriteInfo info = null;
            if (!string.IsNullOrEmpty(_adventureInfo.CurrEventInfo.BattleStandByRes))
            {
                _spriteDict.TryGetValue(_adventureInfo.CurrEventInfo.BattleStandByRes, out info);
            }
            incidentController.SetPreparingFightSprite(info);
            // The difficulty comes from the context's PveDifficulty alongside the stand-by art.
            incidentController.SetBattleDifficultyLevel(_adventureInfo.PveDifficulty);
        }

        private void UpdateIncidentSelectingHonourBufDataToView()
        {
            var incidentController = _baseController.IncidentRoot.SelectingHonourBufRoot;
            // The panel heading uses the name of the current level's config entry.
            incidentController.SetChallengeArrivedPointInfo(_adventureInfo.CurrLevelInfo.Name);

            // Config entries are built in the same order as HonourExchangeBufList, so a position
            // in this list matches a position in HonourExchangeBufList, which is how the
            // item-click handler resolves its index.
            var honourBufList = new System.Collections.Generic.List < Config.ConfAdventrueHonourBufInfo>();
            foreach (int honourBufID in _adventureInfo.HonourExchangeBufList)
            {
                honourBufList.Add(LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueHonourBufInfo(honourBufID));
            }
            incidentController.UpdateHonourBufItems(honourBufList, OnIncidentSelectingHonourBufUIBufItemClick);
        }

        private void UpdateIncidentSelectingPathDataToView()
        {
            var incidentController = _baseController.IncidentRoot.SelectingPathRoot;
            // When there is no next special point, the distance line isn't updated and keeps its
            // previous text.
            var nextSpecialPoint = _adventureInfo.GetNextSpecialPointInfo();
            if (nextSpecialPoint != null)
            {
                // Distance is the point's ID minus the current level. For example, ID 10 at level
                // 7 gives 3.
                incidentController.SetNextSpecialPointDistance(nextSpecialPoint.Name, nextSpecialPoint.ID - _adventureInfo.CurrentLevel);
            }
            // Both callbacks receive an index, which the handlers use as a position in
            // RoadEventList.
            incidentController.UpdateSelectingPathItems(_adventureInfo.RoadEventList, OnIncidentSelectingPathUIIncidentInfoButtonClick, OnIncidentSelectingPathUIPathItemButtonClick);
        }

        private void UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType type)
        {
            var xiaoManController = _baseController.XiaoMan;
            // The picture is chosen by a mood value that each state case below picks.
            xiaoManController.SetXiaoManPicByType(type);
        }

        private void UpdateWayDataToView()
        {
            var wayController = _baseController.WayRoot;
            // Marks the reached point, hooks the special-point click and updates which
            // special-point rewards are taken, all from the current level.
            wayController.SetArrivedPoint(_adventureInfo.CurrentLevel);
            wayController.SetSpecialPointClickEvent(OnWayUISpecialPointClick);
            wayController.SetSpecialPointRewardState(_adventureInfo.BonusTaken, _adventureInfo.CurrentLevel);
        }

        /// <summary>
        /// Redraw for the current state. The shared header and the path strip are always refreshed
        /// first. Then one incident panel is selected and filled, and for most states the figure
        /// picture is set. States not listed change neither the panel nor the picture. After that,
        /// a guide tied to UI loading may be launched.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            UpdateAdventureBaseDataToView();
            UpdateWayDataToView();
            switch (_adventureInfo.State)
            {
                // A refreshed adventure is back at AdvInit until its roads are asked for.
                case Config.AdventrueState.AdvInit:
                case Config.AdventrueState.Start:
                    {
                        // Init and Start share the init panel and the normal picture.
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.Init);
                        UpdateIncidentInitDataToView();
                        UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType.Normal);

                        break;
                    }
                case Config.AdventrueState.StandPoint:
                    {
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.SelectingPath);
                        UpdateIncidentSelectingPathDataToView();
                        UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType.Normal);
                        break;
                    }
                case Config.AdventrueState.FightPoint:
                    {
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.PreparingFight);
                        UpdateIncidentPreparingFightDataToView();
                        UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType.Frightened);
                        break;
                    }
                case Config.AdventrueState.FightPointWinRes:
                    {
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.BattleWin);
                        UpdateIncidentBattleWinDataToView();
                        UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType.Happy);
                        break;
                    }
                case Config.AdventrueState.FightPointFailRes:
                    {
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.BattleLost);
                        UpdateIncidentBattleLostDataToView();
                        UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType.Depressed);
                        break;
                    }
                // This case doesn't set the figure picture, so the one shown before stays.
                case Config.AdventrueState.TreasurePoint:
                    {
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.SelectingHonourBuf);
                        UpdateIncidentSelectingHonourBufDataToView();
                        break;
                    }
                case Config.AdventrueState.OtherPoint:
                    {
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.ActivityLost);
                        UpdateIncidentActivityLostDataToView();
                        UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType.Depressed);
                        break;
                    }
                case Config.AdventrueState.OtherRes:
                    {
                        _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.ActivityWin);
                        UpdateIncidentActivityWinDataToView();
                        UpdateXiaoManDataToView(Controller.AdventureUIXiaoManRootController.AdventureUIXiaoManType.Happy);
                        break;
                    }
            }

            // Looks up the user guide for this screen's location. A guide is launched here only if
            // it is flagged to start on UI loading.
            var configData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(AdventureUITask).Name));
            if (configData != null && configData.IsActivateByUILoading == true)
            {
                // The two callbacks block input while the guide runs and unblock it afterwards.
                UserGuideUITask.LaunchUserGuide(configData, null, () =>
                 {
                     BlockUIInput();
                 }, () =>
                 {
                     UnblockUIInput();
                 });
                // The pause isn't run now. It is queued, and OnUserGuideEnd runs and clears it on
                // the next handled click.
                eventOnUserGuideEnd += () => { UITaskManager.Instance.PauseUITask("UserGuideUITask"); };
            }
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            // Always reloading means CollectAllSpriteForLoadDynamicRes runs on every start,
            // picking up the sprite for the state the adventure is in then.
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        /// <summary>
        /// Opens the adventure info panel locally. No request is sent.
        /// </summary>
        private void OnAdventureBaseUIInfoButtonClick()
        {
            // Every handler starts with a guard like this one, so clicks made while the task isn't
            // running, or while a request, animation or guide keeps input blocked, do nothing.
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            CommonUtility.PMCommonUtility.PlaySoundWithID("FunctionButton");
            // Runs before the action so any queued guide pause fires, and a click-triggered guide
            // can start, on this click.
            OnUserGuideEnd();
            _baseController.CommonRoot.ShowAdventureInfo();
        }

        private void OnAdventureBaseUIInquireHonourButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            // Names are collected in the order of HonourBufList, one per buf ID.
            var honourBufInfoList = new System.Collections.Generic.List<string>();
            _adventureInfo.HonourBufList.ForEach((elem) =>
            {
                var honourInfoEntry = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueHonourBufInfo(elem);
                honourBufInfoList.Add(honourInfoEntry.Name);
            });
            // The info list opens on top. This task isn't stopped, so closing the list can return
            // to this screen.
            UITaskManager.Instance.StartUITask <InfoListUITask>(typeof(InfoListUITask).Name, (task) =>
                {
                    task.SetupForStart(honourBufInfoList);
                });
        }

        /// <summary>
        /// Leaves the adventure screen in one of two ways, chosen by whether a return action was
        /// supplied.
        /// </summary>
        private void OnAdventureBaseUIReturnButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            CommonUtility.PMCommonUtility.PlaySoundWithID("FunctionButton");
            OnUserGuideEnd();
            // Input is blocked on both paths. On the network path it is unblocked in the callback
            // whether the request succeeds or fails.
            BlockUIInput();
            if (_returnAction != null)
            {
                // Stop runs before the action, so whatever the action opens starts after this task
                // has stopped.
                Stop();
                _returnAction();
            }
            else
            {
                // With no return action, fresh info is requested first and the PVE event screen is
                // opened with the reply.
                var task = new Net.Tasks.JuxianzhuangActiveInfoReqNetTask();
                task.onStop += (Core.Task _) =>
                {
                    var request = (Net.Tasks.JuxianzhuangActiveInfoReqNetTask)_;
                    UnblockUIInput();
                    // Only on success does this task stop. On failure the adventure screen stays,
                    // and a tip shown for 2 explains the failure.
                    if (request.isSuccess)
                    {
                        Stop();
                        UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name, (startTask) =>
                         {
                             startTask.SetupForStart(request.Msg);
                         });
                    }
                    else
                    {
                        // A failure that needs a re-login gets its own message; every other
                        // failure shows the general net-failure text.
                        if (request.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                        }
                    }
                };
                task.Start();
            }
        }

        /// <summary>
        /// Hides the info panel that the info button opened; local only, like that handler.
        /// </summary>
        private void OnAdventureBaseUIAdventureInfoUICloseButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            CommonUtility.PMCommonUtility.PlaySoundWithID("FunctionButton");
            OnUserGuideEnd();
            _baseController.CommonRoot.HideAdventureInfo();
        }

        /// <summary>
        /// Same guard as the other handlers, split into two checks. It plays the cancel sound,
        /// stops this task and opens the main scene.
        /// </summary>
        protected override void OnUIMainUIButtonClick()
        {
            if (isBlockingInput == true)
            {
                return;
            }
            if (state != Core.TaskState.Running)
            {
                return;
            }
            CommonUtility.PMCommonUtility.PlaySoundWithID("CancelButton");
            OnUserGuideEnd();
            Stop();
            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        /// <summary>
        /// Restarting has three outcomes. An unclaimed box reward blocks the restart with a tip. A
        /// positive refresh count sends a refresh request. Otherwise a not-enough tip is shown. For
        /// example, with no box reward and RefreshCountLeftNum 0, only the tip appears and nothing
        /// is sent.
        /// </summary>
        private void OnIncidentActivityLostUIRestartAdventureButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            // The box-reward check comes first, so a player with both a pending reward and
            // refreshes left still gets the reward tip.
            if (_adventureInfo.CheckHasValidBoxReward() == true)
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureHasValidBoxReward", "AdventureHasValidBoxReward").Value, 2);
            }
            else if (_adventureInfo.RefreshCountLeftNum > 0)
            {
                // Input stays blocked until onStop, which keeps a second click from sending a
                // second refresh.
                BlockUIInput();
                var task = new Net.Tasks.AdventureRefreshReqNetTask();
                task.onStop += (Core.Task _) =>
                {
                    var request = (Net.Tasks.AdventureRefreshReqNetTask)_;
                    UnblockUIInput();
                    if (request.isSuccess)
                    {
                        UpdateDynamicDataAndView();
                    }
                    else
                    {
                        if (request.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                        }
                    }
                };
                task.Start();
            }
            else
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureRefreshCountNotEnough", "AdventureRefreshCountNotEnough").Value, 2);
            }
        }

        /// <summary>
        /// Same flow as the activity-lost restart: box-reward check, then the refresh count, then
        /// the request.
        /// </summary>
        private void OnIncidentActivityWinUIRestartAdventureButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            if (_adventureInfo.CheckHasValidBoxReward() == true)
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureHasValidBoxReward", "AdventureHasValidBoxReward").Value, 2);
            }
            else if (_adventureInfo.RefreshCountLeftNum > 0)
            {
                BlockUIInput();
                var task = new Net.Tasks.AdventureRefreshReqNetTask();
                task.onStop += (Core.Task _) =>
                {
                    var request = (Net.Tasks.AdventureRefreshReqNetTask)_;
                    UnblockUIInput();
                    if (request.isSuccess)
                    {
                        UpdateDynamicDataAndView();
                    }
                    else
                    {
                        if (request.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                        }
                    }
                };
                task.Start();
            }
            else
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureRefreshCountNotEnough", "AdventureRefreshCountNotEnough").Value, 2);
            }
        }

        /// <summary>
        /// Asks for a new road list after a lost battle. On success the redraw shows whatever state
        /// the context then holds.
        /// </summary>
        private void OnIncidentBattleLostUIReselectPathButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            BlockUIInput();
            var task = new Net.Tasks.AdventureRoadListReqNetTask();
            task.onStop += (Core.Task _) =>
            {
                var request = (Net.Tasks.AdventureRoadListReqNetTask)_;
                UnblockUIInput();
                if (request.isSuccess)
                {
                    UpdateDynamicDataAndView();
                }
                else
                {
                    if (request.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// Claims the battle reward. On success a get-item screen opens, and the redraw is handed
        /// to it as its callback instead of being run here.
        /// </summary>
        private void OnIncidentBattleWinUIContinueAdventureButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            BlockUIInput();
            var task = new Net.Tasks.AdventureGetRewardReqNetTask();
            task.onStop += (Core.Task _) =>
            {
                var request = (Net.Tasks.AdventureGetRewardReqNetTask)_;
                UnblockUIInput();
                if (request.isSuccess)
                {
                    // When the reward list is empty, the event's buf description is shown instead.
                    if (_adventureInfo.RewardItemList.Count != 0)
                    {
                        UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) =>
                         {
                             getItemTask.SetupForStart(_adventureInfo.RewardItemList, UpdateDynamicDataAndView);
                         });
                    }
                    else
                    {
                        UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (getItemTask) =>
                         {
                             getItemTask.SetupForStart(_adventureInfo.CurrEventInfo.RewardBufDesc, UpdateDynamicDataAndView);
                         });
                    }
                }
                else
                {
                    if (request.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// Requests the first road list. It is the same request as reselecting a path after a loss.
        /// </summary>
        private void OnIncidentInitUIStartAdventureButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            BlockUIInput();
            var task = new Net.Tasks.AdventureRoadListReqNetTask();
            task.onStop += (Core.Task _) =>
            {
                var request = (Net.Tasks.AdventureRoadListReqNetTask)_;
                UnblockUIInput();
                if (request.isSuccess)
                {
                    UpdateDynamicDataAndView();
                }
                else
                {
                    if (request.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// Starts the battle with no request from this screen. This task stops first, and the
        /// battle is set up from the context's level ID and monster level.
        /// </summary>
        private void OnIncidentPreparingFightUIStartBattleButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            Stop();
            UITaskManager.Instance.StartUITask<PveBattleTask>(typeof(PveBattleTask).Name, (task) =>
             {
                 // The lambda reads _adventureInfo when the setup callback runs, which is after
                 // Stop.
                 task.SetupForStartAdventure(_adventureInfo.PveLevelId, _adventureInfo.PveMonsterLevel);
             });
        }

        /// <summary>
        /// Declines every honour buf by sending int.MaxValue in place of a list position. Choosing
        /// a buf sends the real position instead.
        /// </summary>
        private void OnIncidentSelectingHonourBufUnselectingButtonClick()
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            BlockUIInput();
            var task = new Net.Tasks.AdventureHonourExchangeReqNetTask(int.MaxValue);
            task.onStop += (Core.Task _) =>
            {
                var request = (Net.Tasks.AdventureHonourExchangeReqNetTask)_;
                UnblockUIInput();
                if (request.isSuccess)
                {
                    UpdateDynamicDataAndView();
                }
                else
                {
                    if (request.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// The index is a position in HonourExchangeBufList, matching the list order built in
        /// UpdateIncidentSelectingHonourBufDataToView.
        /// </summary>
        private void OnIncidentSelectingHonourBufUIBufItemClick(int index)
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            var honourEntry = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueHonourBufInfo(_adventureInfo.HonourExchangeBufList[index]);
            // Honour is checked here before any request is sent. For example, Honour 5 against
            // NeedHonour 8 shows the tip and sends nothing.
            if (_adventureInfo.Honour < honourEntry.NeedHonour)
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureHonourNotEnough", "AdventureHonourNotEnough").Value, 2);
            }
            else
            {
                BlockUIInput();
                // The same position is sent to the server that was used to look up the cost.
                var task = new Net.Tasks.AdventureHonourExchangeReqNetTask(index);
                task.onStop += (Core.Task _) =>
                {
                    var request = (Net.Tasks.AdventureHonourExchangeReqNetTask)_;
                    UnblockUIInput();
                    if (request.isSuccess)
                    {
                        UpdateDynamicDataAndView();
                    }
                    else
                    {
                        if (request.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                        }
                    }
                };
                task.Start();
            }
        }

        /// <summary>
        /// Explains a road choice with a tip chosen by the event type at that position. The three
        /// treasure types share one message, and types not listed show nothing.
        /// </summary>
        private void OnIncidentSelectingPathUIIncidentInfoButtonClick(int index)
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            switch (_adventureInfo.RoadEventList[index].Value)
            {
                case Config.AdventrueEventType.Treasure1:
                case Config.AdventrueEventType.Treasure2:
                case Config.AdventrueEventType.Treasure3:
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureBoxEventInfo", "AdventureBoxEventInfo").Value, 2);
                        break;
                    }
                case Config.AdventrueEventType.Battle:
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureFightEventInfo", "AdventureFightEventInfo").Value, 2);
                        break;
                    }
                case Config.AdventrueEventType.Activity:
                case Config.AdventrueEventType.Specific:
                case Config.AdventrueEventType.Mics:
                case Config.AdventrueEventType.Normal:
                case Config.AdventrueEventType.VeryRare:
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AdventureOtherEventInfo", "AdventureOtherEventInfo").Value, 2);
                        break;
                    }
            }
        }

        /// <summary>
        /// Chooses a road by its position. On success it plays the travel animation and redraws
        /// only after the animation ends.
        /// </summary>
        private void OnIncidentSelectingPathUIPathItemButtonClick(int index)
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            BlockUIInput();
            var task = new Net.Tasks.AdventureRoadChoooseReqNetTask(index);
            task.onStop += (Core.Task _) =>
            {
                var request = (Net.Tasks.AdventureRoadChoooseReqNetTask)_;
                UnblockUIInput();
                if (request.isSuccess)
                {
                    // The scene panel replaces the incident panel while the animation runs.
                    _baseController.IncidentRoot.SetIncidentRoot(Controller.AdventureUIIncidentController.IncidentRootType.Scene);
                    float? time = null;
                    // This reads the state after the request succeeded, so only a road that led to
                    // a fight gets a timed animation; otherwise time stays null.
                    if (_adventureInfo.State == Config.AdventrueState.FightPoint)
                    {
                        // Next(1, 2800) gives 1 to 2799, so the time falls between 0.001 and 2.799
                        // seconds.
                        time = random.Next(1, 2800) / 1000.0f;
                    }
                    // Input was unblocked just above, so it is blocked again to keep clicks out
                    // until the animation callback unblocks it and redraws.
                    BlockUIInput();
                    _baseController.IncidentRoot.SceneRoot.StartAdventureAnimation(time, () =>
                    {
                        UnblockUIInput();
                        UpdateDynamicDataAndView();
                    });
                }
                else
                {
                    if (request.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                    }
                }
            };
            task.Start();
        }

        /// <summary>
        /// Opens the bonus box reward screen for the clicked special point. This task keeps running
        /// underneath.
        /// </summary>
        private void OnWayUISpecialPointClick(Controller.AdventureUISpecialWayPointController wayPoint)
        {
            if (state != Core.TaskState.Running || isBlockingInput == true)
            {
                return;
            }
            OnUserGuideEnd();
            UITaskManager.Instance.StartUITask<AdventureBonusBoxRewardUITask>(typeof(AdventureBonusBoxRewardUITask).Name, (task) =>
                {
                    task.SetupForStart(wayPoint);
                });
        }

        /// <summary>
        /// Every handled click calls this first. It runs and clears any queued guide pause, then
        /// launches the guide for this location again if it is flagged to start on clicks, queueing
        /// a new pause for the next click.
        /// </summary>
        protected override void OnUserGuideEnd()
        {
            if (eventOnUserGuideEnd != null)
            {
                eventOnUserGuideEnd();
                // Clearing after invoking means a queued pause runs at most once.
                eventOnUserGuideEnd = null;
            }
            var configData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(AdventureUITask).Name));
            // Only guides flagged for click activation start here; guides flagged for loading
            // start in the view update.
            if (configData != null && configData.IsActivateByUIClicked == true)
            {
                UserGuideUITask.LaunchUserGuide(configData, null, () =>
                {
                    BlockUIInput();
                }, () =>
                {
                    UnblockUIInput();
                });
                eventOnUserGuideEnd += () => { UITaskManager.Instance.PauseUITask("UserGuideUITask"); };
            }
        }

        /// <summary>
        /// Another name for the base _uiLayer, so the base class sees the layer this task loads.
        /// </summary>
        private QuaterexScreenLayer _adventureUILayer
        {
            get { return _uiLayer; }
            set { _uiLayer = value; }
        }

        private Controller.AdventureUIController _baseController
        {
            // The "as" cast yields null when _uiCtrl isn't an AdventureUIController.
            // OnLoadResComplete relies on that null to decide whether to look up and wire the
            // controller.
            get { return _uiCtrl as Controller.AdventureUIController; }
            set { _uiCtrl = value; }
        }

        /// <summary>
        /// Not cached: each access goes through GameClient.instance, so reads after a successful
        /// request see the context as it is then.
        /// </summary>
        private ClientLogicData.ClientAdventrueContext _adventureInfo
        {
            get
            {
                var logic = Core.GameClient.instance;
                return logic.playerContext.clientAdventrueInfo;
            }
        }

        /// <summary>
        /// Holds the pause for the current guide until OnUserGuideEnd runs it, or until OnStop or
        /// OnPause clears it.
        /// </summary>
        private event System.Action eventOnUserGuideEnd;
        /// <summary>
        /// One generator per task instance, used only for the fight animation time.
        /// </summary>
        private System.Random random = new System.Random();
    }
}
