/*
 * Runs the game's main hub screen as a loading UI task. It loads six screen layers plus per-team
 * dynamic assets: character body models, a shadow prefab, daily-task icons and the lead card's
 * portrait. Once the required pieces report loaded, it wires the controllers and fills the view
 * from the player context. Pause and Resume move the layers off and back onto the scene stack, and
 * the character models are rebuilt only when the battle team changed after the last build. Most
 * click handlers share one shape: guard on _blockUIInput and Running state, sound, OnUserGuideEnd,
 * an optional level gate, then either pause and start another UI task or send a net task that
 * blocks input until its onStop callback. OnTick refreshes stamina timers, rolls idle character
 * talk and rotates the title announcement, and a new-player path chains stories, card selection
 * and a guided rename.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The hub task. Layers and sub-controllers are created in StartLoadLayerRes and
    /// OnLoadResComplete and torn down in OnStop. The inherited members this class reads include
    /// _spriteDict, _uiLayer, _uiCtrl, _isDynamicResLoaded, _storedUpdateViewParam and state.
    /// </summary>
    public class MainSceneUITask : UITaskBaseWithLoading
    {
        /// <summary>
        /// Static request to send the player back to login. OnStart consumes it by clearing it,
        /// calling LoginTask.ReturnToLogin and refusing to start. The story-end callbacks in
        /// PostUpdateDynamicDataToView skip their follow-up steps while it is set.
        /// </summary>
        public static bool ReturnToLoginNow { get; set; }

        /// <summary>
        /// Numeric button identifiers. The first member is cast from the UIFunctionType config
        /// value so it stays equal to that entry, while the other two are fixed literals.
        /// </summary>
        public enum MainSceneButtonID
        {
            幻兽经脉按钮 = (int)Config.UIFunctionType.JinmaiChongxue,
            幻兽超凡按钮 = 29,
            仙侠修炼 = 30,
        }
        /// <summary>
        /// Battle-team slot indices (0-based) that currently show a timed reward. GetRewardList
        /// refills it only when it is empty, and OnCharacterRewardButtonClick removes claimed
        /// slots. The same list reference is assigned to playerContext.TimeRewardIndexList. OnTick
        /// only lets characters talk while this list is empty.
        /// </summary>
        private System.Collections.Generic.List<int> RewardIndexListCache = new System.Collections.Generic.List<int>();

        
        /// <summary>
        /// Story-board ids passed to StoryBoardTask.SetupForStart at three points of the new-player
        /// flow: before card selection, before the guided rename, and after the rename is accepted.
        /// </summary>
        private const Int32 _storyBoardIdBeforeCardSelect = 301;
        private const Int32 _storyBoardIdBeforeCreateName = 401;
        private const Int32 _storyBoardIdAfterCreateName = 501;

        /// <summary>
        /// Registers the task under its own type name. The daily-task and DaoChang return callbacks
        /// below pass that same name to StartUITask&lt;MainSceneUITask&gt; to come back to the hub.
        /// </summary>
        public MainSceneUITask()
            : base(typeof(MainSceneUITask).Name)
        {
        }


        /// <summary>
        /// Call before the task starts. _isFromLogIn makes OnLoadResComplete play one random
        /// welcome voice and is reset there once used. This entry point always clears the
        /// first-recharge flag, so a normal start does not open the mail list.
        /// </summary>
        public void SetupForStart(bool isFromLogin = false)
        {
            _isFromLogIn = isFromLogin;
            _isForGettingFirstRechargeGift = false;
        }

        /// <summary>
        /// Start mode for arriving from a first-recharge mail. PostUpdateDynamicDataToView sees the
        /// flag, clears it, requests the mail brief list and opens MailListUITask on success.
        /// </summary>
        public void SetupForStartFromGettingFirstRechargeMail()
        {
            _isFromLogIn = false;
            _isForGettingFirstRechargeGift = true;
        }

        /// <summary>
        /// Returns false to abort the start when a return to login was requested. Otherwise it
        /// loads the tick tuning values from configurable constants before the base start runs, so
        /// OnTick has them from its first call.
        /// </summary>
        protected override bool OnStart()
        {
            Debug.Log("MainSceneUITask::OnStart");
            
            if (ReturnToLoginNow)
            {
                Debug.Log("MainSceneUITask::OnStart    ReturnToLoginNow");
                // Clearing the flag before ReturnToLogin keeps a later start of this task from
                // bouncing straight back to login.
                ReturnToLoginNow = false;
                LoginTask.ReturnToLogin();                
                return false;
            }


            // Base delay for the title announcement rotation in OnTick. Unlike the talk values
            // below, it is used exactly as read, without the 1/1000 scaling.
            nextBroadcastDelayUpdateTime = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_81).Value;
            // Threshold for OnTick's roll of Random.Range(0, 10000). A character talks only when
            // the roll is above this value, so a value of 7000 lets rolls 7001..9999 through,
            // about a 30% chance per attempt.
            characterTalkProbability = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_83).Value;
            // The period and duration are divided by 1000 to match the seconds that OnTick
            // accumulates from Time.deltaTime; a constant of 8000 becomes 8.0.
            characterTalkPeriod = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_84).Value / 1000.0f;
            characterTalkDurationTime = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_85).Value / 1000.0f;
            // Starts the talk counter at the duration value, so the first talk attempt waits one
            // full period (see ResetTalkRangTimeToDelayTime).
            ResetTalkRangTimeToDelayTime();

            Quaterex.ProjectM.SDK.SDKManager.instance.ShowSDKToolbar(true);

            // This subscription is removed in OnStop. The handler re-enables input after a share
            // attempt and, on success, reports the share to the server.
            Quaterex.ProjectM.SDK.SDKManager.instance.EventOnShareToSocialNetwork += new Action<bool>(OnShareToSocialNetworkFinished);
            return base.OnStart();
        }

        protected override void OnStop()
        {
            Debug.Log("MainSceneUITask::OnStop");

            // Music is stopped here, and OnResume and OnLoadResComplete start the hub track again.
            Quaterex.ProjectM.Core.AudioManager.Instance.StopBackGroundMusic();

            // Each -= here matches a += in OnLoadResComplete. The null check skips unsubscription
            // when there is no player context to detach from.
            if (Core.GameClient.instance.playerContext != null)
            {
                Core.GameClient.instance.playerContext.EventOnDailyTaskInfoAck -= OnPlayerContextDailyTaskInfoAck;
                Core.GameClient.instance.playerContext.EventOnDailyTaskBonusBoxAck -= OnDailyTaskBonusBoxAck;
                Core.GameClient.instance.playerContext.EventOnTimeRewardNumberNtf -= OnTimeRewardNumberNtf;
                Core.GameClient.instance.playerContext.EventOnPlayerInfoUpdate -= UpdatePlayerInfo;
                Core.GameClient.instance.playerContext.EventOnNewMailReceiveNtf -= UpdateNewEventTagForMail;
                Core.GameClient.instance.playerContext.EventOnMailStateUpdate -= UpdateNewEventTagForMail;
                Core.GameClient.instance.playerContext.EventOnChatStateUpdate -= UpdateNewEventTagForChatLog;
            }

            // Nulling _charShowCtrl makes the null check in OnLoadResComplete pass on the next
            // start, so the controllers are looked up and all events are wired again.
            if (_charShowCtrl != null)
            {
                _charShowCtrl.ClearContext();
                _charShowCtrl = null;
            }

            if (_playerInfoUICtrl != null)
            {
                _playerInfoUICtrl.ClearContext();
                _playerInfoUICtrl = null;
            }

            if (_dailyTaskUICtrl != null)
            {
                _dailyTaskUICtrl.ClearContext();
                _dailyTaskUICtrl = null;
            }

            if (_reNameTaskUICtrl != null)
            {
                _reNameTaskUICtrl.ClearContext();
                _reNameTaskUICtrl = null;
            }

            SceneManager sceneManager = SceneManager.instance;
            // _bgLayer is only non-null once StartLoadLayerRes has run, and its presence is used
            // as the sign that the five layers below were created as well.
            if (_bgLayer != null)
            {
                sceneManager.DestroyLayer(_bgLayer);
                sceneManager.DestroyLayer(_characterShowLayer);
                sceneManager.DestroyLayer(_playerInfoUILayer);
                sceneManager.DestroyLayer(_dailyTaskUILayer);
                sceneManager.DestroyLayer(_renameUILayer);
            }

            // Clearing the queued guide callback keeps it from running on a later start, because
            // OnUserGuideEnd only fires what is still attached.
            mCharacterShadowPrefab = null;
            eventOnUserGuideEnd = null;

            // Matches the += in OnStart so the SDK no longer calls into a stopped task.
            SDK.SDKManager.instance.EventOnShareToSocialNetwork -= OnShareToSocialNetworkFinished;

            base.OnStop();
        }

        /// <summary>
        /// Coming back to the hub. It resets the talk counter and zeroes the last announcement
        /// length, so the next title change waits only the configured base delay. Then it either
        /// rebuilds the character models or pushes the layers back and replays the last view
        /// update.
        /// </summary>
        protected override bool OnResume()
        {
            Debug.Log("MainSceneUITask::OnResume");

            ResetTalkRangTimeToDelayTime();
            NextBroadcastDelayUpdateTime = 0;

            // The hub music is restarted here because OnStop stops it and other screens may have
            // played their own.
            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlayBackgroundMusicWithID("MainBG");

            
            if (IsNeedUpdateDynamicDataCache())
            {
                UpdateDynamicDataCache();
            }           

            // The team changed since the models were built. The task shows the loading screen, and
            // three ticks later it blocks input and starts the dynamic resource load.
            // OnDynamicResLoadFinished rebuilds the models, and OnLoadResComplete later hides the
            // loading screen.
            if (IsNeedReloadDynamicRes())
            {
                UITaskManager.Instance.ShowLoading(true);
                ExecAfterTicks(() =>
                {
                    this.BlockUIInput();
                    StartLoadDynamicRes(OnDynamicResLoadFinished);
                }, 3);
            }
            else
            {
                // No reload is needed, so the same four layers as OnLoadResComplete are pushed in
                // the same order (background, characters, main UI, daily task), then the view is
                // refreshed with the parameter kept by the base class.
                SceneManager.instance.PushStack(_bgLayer);
                SceneManager.instance.PushStack(_characterShowLayer);
                SceneManager.instance.PushStack(_mainSceneUILayer);
                SceneManager.instance.PushStack(_dailyTaskUILayer);
                UpdateDynamicDataToView(_storedUpdateViewParam);
            }              

            // The resume always reports success, even when the reload is deferred by
            // ExecAfterTicks.
            return true;
        }


        /// <summary>
        /// True when the player context's battle-team timestamp is later than the one recorded in
        /// OnDynamicResLoadFinished, meaning the team changed after the current models were
        /// instantiated. Before the first build, the field still holds default(DateTime), the
        /// minimum value.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            return Core.GameClient.instance.playerContext.LastBattleTeamInfoUpdateTime > this._lastBattleTeamInfoUpdateTime;
        }

        /// <summary>
        /// This task has no dynamic data cache of its own, so it reports that no cache update is
        /// needed.
        /// </summary>
        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        /// <summary>
        /// Clears the title text and any talk bubble, then removes all six layers from the scene
        /// stack. OnResume pushes back only four of them, so the player info and rename overlays
        /// are closed after returning.
        /// </summary>
        protected override void OnPause()
        {
            Debug.Log("MainSceneUITask::OnPause");

            _mainSceneUICtrl.SetTitleAdvertiseText(String.Empty);
            _mainSceneUICtrl.HideCharacterTalkText();

            SceneManager.instance.RemoveFromStack(_bgLayer);
            SceneManager.instance.RemoveFromStack(_characterShowLayer);
            SceneManager.instance.RemoveFromStack(_mainSceneUILayer);
            SceneManager.instance.RemoveFromStack(_playerInfoUILayer);
            SceneManager.instance.RemoveFromStack(_dailyTaskUILayer);
            SceneManager.instance.RemoveFromStack(_renameUILayer);

            // A guide callback queued before pausing would otherwise run on the first click after
            // resuming.
            eventOnUserGuideEnd = null;
            base.OnPause();
        }

        /// <summary>
        /// Creates or reuses six layers, each loaded from the resource path of the same name, and
        /// routes every layer's load events to OnLayerLoadFinished. Each layer drops that
        /// subscription once it reports LoadOk.
        /// </summary>
        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneManager = SceneManager.instance;

            //load UI resources
            _bgLayer = sceneManager.FindOrCreateLayer("MainSceneUIBG", ScreenLayerType.UI, new string[]
			{  
				ResourcePathHelper.GetResPath("MainSceneUIBG")
			});
            // One handler serves all layers. It tells them apart by layerName and checks overall
            // completion after every event.
            _bgLayer.events += OnLayerLoadFinished;

            _mainSceneUILayer = sceneManager.FindOrCreateLayer("MainSceneUI", ScreenLayerType.UI, new string[]
			{  
				ResourcePathHelper.GetResPath("MainSceneUI")
			});
            _mainSceneUILayer.events += OnLayerLoadFinished;

            // The character show layer is the only Scene-type layer; the others are UI layers. It
            // holds the instantiated character models that MainSceneCharacterShowController
            // drives.
            _characterShowLayer = sceneManager.FindOrCreateLayer("MainSceneCharacterShow", ScreenLayerType.Scene, new string[] {
                ResourcePathHelper.GetResPath("MainSceneCharacterShow")
            });
            _characterShowLayer.events += OnLayerLoadFinished;

            _playerInfoUILayer = sceneManager.FindOrCreateLayer("PlayerInfoUI", ScreenLayerType.UI, new string[]
			{  
				ResourcePathHelper.GetResPath("PlayerInfoUI")
			});
            _playerInfoUILayer.events += OnLayerLoadFinished;

            _renameUILayer = sceneManager.FindOrCreateLayer("PlayerNameChange", ScreenLayerType.UI, new string[]
            {  
                ResourcePathHelper.GetResPath("PlayerNameChange")
            });
            _renameUILayer.events += OnLayerLoadFinished;

            _dailyTaskUILayer = sceneManager.FindOrCreateLayer("DailyTaskUI", ScreenLayerType.UI, new string[]
			{
				ResourcePathHelper.GetResPath("DailyTaskUI")
			});
            _dailyTaskUILayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// Ignores events that arrive while the task is not Running. A background layer that fails
        /// throws at once. For the other layers a branch matches only LoadOk, so any other event
        /// from them skips the unsubscribe and goes straight to the completion check.
        /// </summary>
        protected override void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            if (this.state != TaskState.Running)
            {
                return;
            }

            SceneManager sceneManager = SceneManager.instance;
            // Each matched branch removes this handler from its layer, so later events from that
            // layer no longer reach it.
            if (layerName == _bgLayer.name)
            {
                if (eventName != ScreenLayerEvent.LoadOk)
                {
                    throw new System.Exception("_bgLayer load fail");
                }
                _bgLayer.events -= OnLayerLoadFinished;
            }
            else if (layerName == _mainSceneUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (eventName != ScreenLayerEvent.LoadOk)
                {
                    throw new System.Exception("_mainSceneUILayer load fail");
                }
                _mainSceneUILayer.events -= OnLayerLoadFinished;
            }
            else if (layerName == _characterShowLayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (eventName != ScreenLayerEvent.LoadOk)
                {
                    throw new System.Exception("_characterShowLayer load fail");
                }
                _characterShowLayer.events -= OnLayerLoadFinished;
            }
            else if (layerName == _playerInfoUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (eventName != ScreenLayerEvent.LoadOk)
                {
                    throw new System.Exception("_characterShowLayer load fail");
                }
                _playerInfoUILayer.events -= OnLayerLoadFinished;
            }
            else if (layerName == _dailyTaskUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (eventName != ScreenLayerEvent.LoadOk)
                {
                    throw new System.Exception("_dailyTaskUIlayer load fail");
                }
                _dailyTaskUILayer.events -= OnLayerLoadFinished;
            }
            else if (layerName == _renameUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (eventName != ScreenLayerEvent.LoadOk)
                {
                    throw new System.Exception("_reNameTaskUILayer load fail");
                }
                _renameUILayer.events -= OnLayerLoadFinished;
            }


            // Runs after every layer event, so whichever event completes the required set is the
            // one that triggers OnLoadResComplete.
            if (CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        /// <summary>
        /// Fills spriteDict with the sprites the hub builds from player data: the daily task icons
        /// and the full-body portrait of the lead battle-team card.
        /// UpdatePlayerInfoUIDynamicDataToView later reads that portrait back from _spriteDict
        /// using the same path key.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // Adds one icon per daily task; tasks that share an icon path share one entry.
            for (int i = 0; i < Core.GameClient.instance.playerContext.DailyTaskInfoList.Count; i++)
            {
                
                    // The task type comes from the player's daily task list and the icon from
                    // config. Assigning by key instead of calling Add lets a repeated icon path
                    // overwrite its entry rather than throw on a duplicate key.
                    Config.DailyTaskType taskType = (Config.DailyTaskType)Core.GameClient.instance.playerContext.DailyTaskInfoList[i].Type;
                    Config.ConfDailyTaskInfo taskInfo = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo(taskType);
                    SpriteInfo sp = new SpriteInfo(taskInfo.SpriteIcon);
                    spriteDict[taskInfo.SpriteIcon] = sp;

            }


            string allBodyPicPath = null;
            string twoBodyPicPath = null;
            // Battle-team index 0 is the card whose portrait the player info panel shows. Only the
            // full-body path is used, and the second out value is ignored.
            Core.PlayerContext.GetDetailIconPicFromCardID(Core.GameClient.instance.playerContext.GetCardInfoByBattleTeamIndex(0).CardId, out allBodyPicPath, out twoBodyPicPath);
            if (allBodyPicPath != null)
            {
                // The ContainsKey check guards Add, which throws on a duplicate key, in case a
                // daily task icon already used the same path.
                if (!spriteDict.ContainsKey(allBodyPicPath))
                {
                    spriteDict.Add(allBodyPicPath, new SpriteInfo(allBodyPicPath));
                }
            }
            else
            {
                Debug.LogError("MainSceneUITask::CollectAllSpriteForLoadDynamicRes GetDetailNormalPicFromCardID fail BattleTeamCardId = " + Core.GameClient.instance.playerContext.GetCardInfoByBattleTeamIndex(0).CardId);
            }


        }

        /// <summary>
        /// Adds the asset paths for the character scene: the body model of each of the first five
        /// battle-team cards, plus the shadow prefab. OnDynamicResLoadFinished looks up these same
        /// strings in loadedAssets, so both places must build the paths identically.
        /// </summary>
        protected override void CollectAllSpriteResPathForLoadDynamicRes(HashSet<string> atlasPaths, Dictionary<string, SpriteInfo> newDict, Dictionary<string, SpriteInfo> oldDict)
        {
            for (int i = 0; i < Core.GameClient.instance.playerContext.battleTeamCardList.Count && i < 5; i++)
            {
                ClientLogicData.ClientCardInfo cardInfo = Core.GameClient.instance.playerContext.battleTeamCardList[i];
               
                 // HashSet.Add ignores a duplicate, so two cards that share a body model load it
                 // once, while OnDynamicResLoadFinished still instantiates one copy per card.
                 atlasPaths.Add(cardInfo.ConfAvatarInfo.BodyModelRes);

            }
            // Built the same way as shadowprefabPath in OnDynamicResLoadFinished, which is the key
            // used to fetch the prefab back.
            atlasPaths.Add(ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.CHARACTER_SHADOW_PREFAB_NAME);

            base.CollectAllSpriteResPathForLoadDynamicRes(atlasPaths, newDict, oldDict);
        }

        /// <summary>
        /// Runs once the dynamic assets are loaded. It replaces every character model with fresh
        /// instances for the current team (first five cards), each with a shadow child, records the
        /// team timestamp so IsNeedReloadDynamicRes turns false, and then hands off to the base
        /// class.
        /// </summary>
        protected override void OnDynamicResLoadFinished(Task task)
        {
            // Only a LoadAssetsTask carries loadedAssets. Any other task type is logged and
            // returns without calling the base handler.
            LoadAssetsTask loadRes = task as LoadAssetsTask;
            if (loadRes == null)
            {
                Debug.LogError("Unexpected task.");
                return;
            }

            string shadowprefabPath = ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.CHARACTER_SHADOW_PREFAB_NAME;
            UnityEngine.Object shadowPref = null;
            bool ret = loadRes.loadedAssets.TryGetValue(shadowprefabPath, out shadowPref);
            if (!ret)
            {
                Debug.LogError("loadedAssets.TryGetValue fail", shadowprefabPath);
            }
            // The as cast yields null when the lookup failed or the asset is not a GameObject.
            mCharacterShadowPrefab = shadowPref as UnityEngine.GameObject;

            // Old instances are destroyed before the list is cleared, because this list is the
            // only reference the class keeps to them.
            foreach (UnityEngine.GameObject model in this._cardModelList)
            {
                UnityEngine.Object.Destroy(model);
            }
            this._cardModelList.Clear();
            // Recording the timestamp here marks the models as current for the team that was just
            // loaded, so the next OnResume skips the reload unless the team changes again.
            this._lastBattleTeamInfoUpdateTime = Core.GameClient.instance.playerContext.LastBattleTeamInfoUpdateTime;

            for (int i = 0; i < Core.GameClient.instance.playerContext.battleTeamCardList.Count && i < 5; i++)
            {
                ClientLogicData.ClientCardInfo cardInfo = Core.GameClient.instance.playerContext.battleTeamCardList[i];

                // A missing or non-GameObject asset skips that card with an error log, so
                // _cardModelList can end up with fewer entries than the team has members.
                if (!loadRes.loadedAssets.ContainsKey(cardInfo.ConfAvatarInfo.BodyModelRes))
                {
                    Debug.LogError("Can't get asset from loadtask" + cardInfo.ConfAvatarInfo.BodyModelRes);
                    continue;
                }
                var gameObjectFromAssetBundle = loadRes.loadedAssets[cardInfo.ConfAvatarInfo.BodyModelRes] as UnityEngine.GameObject;
                if (gameObjectFromAssetBundle == null)
                {
                    Debug.LogError("Can't get gameobject from asset" + cardInfo.ConfAvatarInfo.BodyModelRes);
                    continue;
                }

                // Instantiate clones the loaded asset, leaving the asset itself untouched for the
                // next clone.
                gameObjectFromAssetBundle = UnityEngine.GameObject.Instantiate(gameObjectFromAssetBundle) as UnityEngine.GameObject;

                // The shadow clone is parented under the model so it moves with it, and every card
                // gets the same fixed local rotation, position and scale.
                UnityEngine.GameObject shadowInstance = UnityEngine.GameObject.Instantiate(mCharacterShadowPrefab) as UnityEngine.GameObject;
                shadowInstance.transform.parent = gameObjectFromAssetBundle.transform;
                shadowInstance.transform.localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(27.7f, 0f, 9.5f));
                shadowInstance.transform.localPosition = new UnityEngine.Vector3(0.3f, 0, -0.61f);
                shadowInstance.transform.localScale = new UnityEngine.Vector3(0.06f, 1f, 0.06f);

                // Models are appended in battle-team order, and UpdateDynamicDataToViewImpl hands
                // this list to the character show controller through Init.
                this._cardModelList.Add(gameObjectFromAssetBundle);
            }

            Debug.Log("Load character model finished.");

            base.OnDynamicResLoadFinished(task);
        }

        /// <summary>
        /// Completion path. It hides loading and pushes the four base layers. On the first
        /// completion since the controllers were cleared, it looks up the sub-controllers and wires
        /// every event. Then it fills the view and plays the hub music, plus a welcome voice on a
        /// first entry from login.
        /// </summary>
        protected override void OnLoadResComplete()
        {
            Debug.Log("MainSceneUITask::OnLoadResComplete");
            // Hides the loading screen that OnResume shows before a model reload.
            UITaskManager.Instance.ShowLoading(false);
            SceneManager sceneManager = SceneManager.instance;

            sceneManager.PushStack(_bgLayer);
            sceneManager.PushStack(_characterShowLayer);
            sceneManager.PushStack(_mainSceneUILayer);
            sceneManager.PushStack(_dailyTaskUILayer);

            // The null check limits the lookup and the += wiring to runs where a controller
            // reference is missing, such as a fresh start after OnStop, so the handlers are not
            // attached a second time on a repeat completion.
            if (_charShowCtrl == null || _mainSceneUICtrl == null)
            {

                // includeInactive is true so the controllers are found even when their objects are
                // inactive. Each lookup keeps the first match and throws when there is none.
                MainSceneCharacterShowController[] charShowCtrls = _characterShowLayer.GetComponentsInChildren<MainSceneCharacterShowController>(true);
                if (charShowCtrls.Length == 0)
                {
                    throw new System.Exception("CharacterShowController can not find");
                }
                _charShowCtrl = charShowCtrls[0];

                MainSceneUIController[] mainSceneUICtrls = _mainSceneUILayer.GetComponentsInChildren<MainSceneUIController>(true);
                if (mainSceneUICtrls.Length == 0)
                {
                    throw new System.Exception("MainSceneUIController can not find");
                }
                _mainSceneUICtrl = mainSceneUICtrls[0];

                PlayerInfoUIController[] playerInfoUICtrls = _playerInfoUILayer.GetComponentsInChildren<PlayerInfoUIController>(true);
                if (playerInfoUICtrls.Length == 0)
                {
                    Debug.LogError("PlayerInfoUIController can not find");
                    throw new System.Exception("PlayerInfoUIController can not find");
                }
                _playerInfoUICtrl = playerInfoUICtrls[0];

                DailyTaskListUIController[] _dailyTaskUICtrls = _dailyTaskUILayer.GetComponentsInChildren<DailyTaskListUIController>(true);
                if (_dailyTaskUICtrls.Length == 0)
                {
                    Debug.LogError("DailyTaskListUIController can not find");
                    throw new System.Exception("DailyTaskListUIController can not find");
                }
                _dailyTaskUICtrl = _dailyTaskUICtrls[0];
                // The daily task list starts hidden, and OnDailyButtonClick shows it.
                _dailyTaskUICtrl.ShowDailyTaskListUI(false);

                RenameUIController[] _reNameTaskUICtrls = _renameUILayer.GetComponentsInChildren<RenameUIController>(true);
                if (_reNameTaskUICtrls.Length == 0)
                {
                    Debug.LogError("DailyTaskListUIController can not find");
                    throw new System.Exception("DailyTaskListUIController can not find");
                }
                _reNameTaskUICtrl = _reNameTaskUICtrls[0];

                // Routes the main UI events to their handlers. Some event names differ from their
                // handlers: Explode goes to OnDecomposeButtonClick, Character to
                // OnCardListButtonClick, HandBook to OnGalleryButtonClick.
                _mainSceneUICtrl.EventOnPVEButtonClick += OnPVEButtonClick;
                _mainSceneUICtrl.EventOnSettingsButtonClick += OnSettingsButtonClick;
                _mainSceneUICtrl.EventOnPlayerInfoButtonClick += OnPlayerInfoButtonClick;
                _mainSceneUICtrl.EventOnGoldMoneyButtonClick += OnGoldMoneyButtonClick;
                _mainSceneUICtrl.EventOnGameMoneyButtonClick += OnGameMoneyButtonClick;
                _mainSceneUICtrl.EventOnPVPButtonClick += OnPVPButtonClick;
                _mainSceneUICtrl.EventOnPVEExButtonClick += OnPVEExButtonClick;
                _mainSceneUICtrl.EventOnPackageButtonClick += OnPackageButtonClick;
                _mainSceneUICtrl.EventOnMallButtonClick += OnMallButtonClick;
                _mainSceneUICtrl.EventOnMailButtonClick += OnMailButtonClick;
                _mainSceneUICtrl.EventOnKongfuButtonClick += OnKongfuButtonClick;
                _mainSceneUICtrl.EventOnExplodeButtonClick += OnDecomposeButtonClick;
                _mainSceneUICtrl.EventOnEquipmentButtonClick += OnEquipmentButtonClick;
                _mainSceneUICtrl.EventOnDailyButtonClick += OnDailyButtonClick;
                _mainSceneUICtrl.EventOnCharacterButtonClick += OnCardListButtonClick;
                _mainSceneUICtrl.EventOnHandBookButtonClick += OnGalleryButtonClick;
                _mainSceneUICtrl.EventOnChatButtonClick += OnChatButtonClick;
                _mainSceneUICtrl.EventOnGuildButtonClick += OnGuildButtonClick;
                _mainSceneUICtrl.EventOnOtherButtonClick += OnOtherButtonClick;
                _mainSceneUICtrl.EventOnFaceBookShareButtonClick += OnFaceBookShareButtonClick;
                _mainSceneUICtrl.EventOnCharacterClick += OnCharacterShowClick;
                _mainSceneUICtrl.EventOnCharacterRewardButtonClick += OnCharacterRewardButtonClick;
                _mainSceneUICtrl.EventOnActivityButtonClick += OnActivityButtonClick;
                _mainSceneUICtrl.EventOnFormationButtonClick += OnFormationButtonClick;
                _mainSceneUICtrl.EventOnSignInyButtonClick += OnSignInButtonClick;
                _mainSceneUICtrl.EventOnFirstRechargeButtonClick += OnFirstRechargeButtonClick;
                // The energy and strength add buttons open refill dialogs, which choose the item
                // route or the gold route as described at ShowWindowForStrengthRefresh.
                _mainSceneUICtrl.EventOnButtonAddEnergy += ShowWindowForEnergyRefresh;
                _mainSceneUICtrl.EventOnButtonAddStrength += ShowWindowForStrengthRefresh;
                _mainSceneUICtrl.EventOnDaoChangButtonClick += OnDaoChangButtonClick;

                // Handlers for the daily task window: close, bonus box, and each row's claim and
                // go-to buttons.
                _dailyTaskUICtrl.EventOnButtonCloseClick += OnDailyTaskUICloseButtonClick;
                _dailyTaskUICtrl.EventOnBonusBoxClick += OnDailyTaskUIBonusBoxButtonClick;
                _dailyTaskUICtrl.EventOnTaskItemGetAwardButtonClick += OnDailyTaskListItemGetAwardButtonClick;
                _dailyTaskUICtrl.EventOnTaskItemGoToButtonClick += OnDailyTaskListItemGoToButtonClick;

                // The confirm button inside the game money supplement panel goes to
                // OnGameMoneyButtonConfirm, and OnGameMoneyButtonClick only opens that panel.
                _mainSceneUICtrl.GameMoneySupplement.EventOnButtonZhaoCaiJinBaoConfirmClick += OnGameMoneyButtonConfirm;

                // Player context push events. All seven are removed again in OnStop.
                Core.GameClient.instance.playerContext.EventOnDailyTaskInfoAck += OnPlayerContextDailyTaskInfoAck;
                Core.GameClient.instance.playerContext.EventOnDailyTaskBonusBoxAck += OnDailyTaskBonusBoxAck;
                Core.GameClient.instance.playerContext.EventOnTimeRewardNumberNtf += OnTimeRewardNumberNtf;
                Core.GameClient.instance.playerContext.EventOnPlayerInfoUpdate += UpdatePlayerInfo;
                Core.GameClient.instance.playerContext.EventOnNewMailReceiveNtf += UpdateNewEventTagForMail;
                Core.GameClient.instance.playerContext.EventOnMailStateUpdate += UpdateNewEventTagForMail;
                Core.GameClient.instance.playerContext.EventOnChatStateUpdate += UpdateNewEventTagForChatLog;

                // In the share panel, cancel and close both just hide the panel, while confirm
                // starts the SDK share.
                _mainSceneUICtrl.FaceBookShare.EventOnCannelButtonClick += FaceBookShare_EventOnCannelButtonClick;
                _mainSceneUICtrl.FaceBookShare.EventOnCloseButtonClick += FaceBookShare_EventOnCloseButtonClick;
                _mainSceneUICtrl.FaceBookShare.EventOnConfirmButtonClick += FaceBookShare_EventOnConfirmButtonClick;

            }

            // The class's Impl ignores its parameter, so an empty string is passed to the base
            // view update.
            UpdateDynamicDataToView(String.Empty);

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlayBackgroundMusicWithID("MainBG");

            if (_isFromLogIn)
            {                                                       
                // Picks one of four voice ids at random; Next(4) returns 0..3.
                List<string> voiceList = new List<string>() { "WelcomeVoice1", "WelcomeVoice2", "WelcomeVoice3", "WelcomeVoice4" };                
                string selVoiceStr = voiceList[Core.ThreadSafeRandom.ThisThreadsRandom.Next(voiceList.Count)];
                Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID(selVoiceStr);

                // Reset so later completions in the same run do not play the greeting again.
                _isFromLogIn = false;                
            }

        }

        /// <summary>
        /// Completion needs the background, main UI, character show, player info and daily task
        /// layers to be loaded, plus the dynamic-resource flag held by the base class. The rename
        /// layer is not part of this condition.
        /// </summary>
        protected override bool CheckLoadResComplete()
        {
            bool result = _bgLayer.isLoaded &&
                _mainSceneUILayer.isLoaded &&
                _characterShowLayer.isLoaded &&
                _isDynamicResLoaded &&
                _playerInfoUILayer.isLoaded &&
                _dailyTaskUILayer.isLoaded;
            return result;
        }

        /// <summary>
        /// Full refresh of the hub from the player context. It covers the reward slots and
        /// characters, the header stats, character screen positions, the daily task list, new-item
        /// badges, the first-recharge and DaoChang buttons, and the game money supplement panel.
        /// The param argument is not read.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(String param = "")
        {
            Core.PlayerContext playerCtx = Core.GameClient.instance.playerContext;

            // Reward buttons are hidden first, and UpdateCharacterRewardItemStates below then
            // receives the current reward indices.
            _mainSceneUICtrl.HideRewardButtons();
            // The cache is regenerated only when empty, so the same random slots keep their
            // rewards across refreshes until all are claimed. For example, [3, 0] stays until both
            // are clicked; then GetRewardList draws again with the already decremented
            // TimeRewardCount.
            if(RewardIndexListCache.Count <= 0)
            {
                RewardIndexListCache = GetRewardList();      
            }
            List<int> _rewardIndexList = RewardIndexListCache;
            // Assigning the reference shares this list object with the player context instead of
            // making a separate list.
            Core.GameClient.instance.playerContext.TimeRewardIndexList = _rewardIndexList;           
            _charShowCtrl.Init(_cardModelList, _rewardIndexList);

           _mainSceneUICtrl.SetLevel(playerCtx.bjLevel);
           _mainSceneUICtrl.SetBJName(playerCtx.bjName);
          
           _mainSceneUICtrl.SetEnergy(playerCtx.energy, playerCtx.energyMax);
           _mainSceneUICtrl.SetStrangth(playerCtx.strength, playerCtx.strengthMax);
           _mainSceneUICtrl.SetExp(playerCtx.bjExp, playerCtx.bjLevelUpExp);
           _mainSceneUICtrl.SetFightPower(playerCtx.fightPower);
           _mainSceneUICtrl.SetVIPLevel(Core.GameClient.instance.playerContext.VIPLevel);
           _mainSceneUICtrl.SetMoney(Core.GameClient.instance.playerContext.gameMoney, Core.GameClient.instance.playerContext.goldMoney);

           _mainSceneUICtrl.UpdateCharacterRewardItemStates(_rewardIndexList);

           // At most five characters are placed: with 3 models count is 3, with 7 it is 5. The
           // array is sized here, filled by GetCharacterScreenPositions through ref, then used to
           // place click colliders and reward markers.
           int count = _cardModelList.Count >= 5 ? 5 : _cardModelList.Count;
            UnityEngine.Vector3[] characterScreenPositions = new UnityEngine.Vector3[count];
            _charShowCtrl.GetCharacterScreenPositions(ref characterScreenPositions);
            _mainSceneUICtrl.UpdateCharacterColliderAndRewardPositions(characterScreenPositions);

            // _spriteDict supplies the task icons collected in CollectAllSpriteForLoadDynamicRes.
            _dailyTaskUICtrl.UpdateDailyTaskListUI(_spriteDict);
            UpdateNewEventTag();
            // Shown only while the player context says the next recharge would count as the first.
            _mainSceneUICtrl.SetFirstRechargeButtonValid(Core.GameClient.instance.playerContext.IsNextRechargeFirstRecharge);

            // DaoChang button rules. It is valid and open while registration runs and the player's
            // application is unfinished. It is valid but not open while the activity is processing
            // after the application finished. It is hidden in every other combination.
            var daoChangInfo = Core.GameClient.instance.playerContext.clientDaoChangInfo;
            bool setDaoChangButtonValid = false;
            bool setDaoChangButtonIsOpen = false;
            if (daoChangInfo.ApplicationFinished)
            {
                if (daoChangInfo.State == Config.DaoChangActivityState.Processing)//报名结束，活动进行中
                {
                    setDaoChangButtonValid = true;
                    setDaoChangButtonIsOpen = false;
                }
            }
            else
            {
                if (daoChangInfo.State == Config.DaoChangActivityState.Registering)//报名阶段
                {
                    setDaoChangButtonValid = true;
                    setDaoChangButtonIsOpen = true;
                }
            }
            _mainSceneUICtrl.SetDaoChangButtonValid(setDaoChangButtonValid);
            // The open flag and the DaoChang new-tag check together decide the button's look.
            _mainSceneUICtrl.SetDaoChangButtonState(setDaoChangButtonIsOpen, Core.GameClient.instance.playerContext.HasNewTag_MainSceneDaoChangButton());

            // Game money supplement preview. chosenIndex is the next use (used + 1), capped at the
            // VIP allowance, or 1 when the allowance is 0. With 2 uses and an allowance of 5 it is
            // 3; with 5 of 5 it would be 6 and is capped to 5, showing the last tier's price.
            Config.ConfVIPPrivilege vipPrivilegeInfo = Core.GameClient.instance.configLoader.GetVIPPrivilege(Core.GameClient.instance.playerContext.VIPLevel);
            int chosenIndex = Core.GameClient.instance.playerContext.GameMoneySupplementCount + 1;
            if (chosenIndex > vipPrivilegeInfo.GameMoneySupplementCount)
            {
                chosenIndex = vipPrivilegeInfo.GameMoneySupplementCount;
            }
            // Applied after the cap, so an allowance of 0 (which would cap to 0) still reads a
            // real tier row.
            if (vipPrivilegeInfo.GameMoneySupplementCount == 0)
            {
                chosenIndex = 1;
            }

            // Both values come from the same supplement tier row.
            int costAmount = LogicData.LogicDataHelper.ConfigDataLoader.GetGameMoneySupplement(chosenIndex).SupplementCost;
            int gameMoneyAmount = LogicData.LogicDataHelper.ConfigDataLoader.GetGameMoneySupplement(chosenIndex).GameMoneyGet;

            int useChance = vipPrivilegeInfo.GameMoneySupplementCount;
            // Remaining uses shown = allowance - used, for example 5 - 2 = 3.
            // OnGameMoneyButtonConfirm repeats the same tier selection when the player confirms.
            _mainSceneUICtrl.GameMoneySupplement.UpdateForStartInfo(useChance - Core.GameClient.instance.playerContext.GameMoneySupplementCount, costAmount, gameMoneyAmount);
        }

        /// <summary>
        /// Runs after a view refresh and decides which overlays open on top of the hub: the
        /// new-player story chain, a main-scene user guide or the login announcements, and the
        /// first-recharge mail list. Input is blocked while these run and released by their
        /// callbacks, and the last branch unblocks input for established players with no
        /// announcement pending.
        /// </summary>
        protected override void PostUpdateDynamicDataToView()
        {
            //play story step before login
            bool isNewPlayer = Core.GameClient.instance.playerContext.UserGuideCurrStep == (int)Config.UserGuideTriggerStage.DEFAULT_USER_GUIDE_NULL
                && Core.GameClient.instance.playerContext.bjLevel == 1 && Core.GameClient.instance.playerContext.bjExp == 0;
            // A player counts as new when no guide step is recorded and they are still level 1
            // with 0 exp.
            if (isNewPlayer)
            {
                // A player who has not yet picked a starting card sees the first story. This task
                // then pauses while CardSelectUITask runs, and that task resumes the hub when
                // selection finishes.
                if (!Core.GameClient.instance.playerContext.CardSelectOneInThreeFlag)
                {
                    // Input stays blocked from here until a later callback in this flow clears it.
                    _blockUIInput = true;
                    StoryBoardTask storyTask = UITaskManager.Instance.StartUITask<StoryBoardTask>(typeof(StoryBoardTask).Name,

                                          delegate(StoryBoardTask newTask)
                                          {
                                              newTask.SetupForStart(_storyBoardIdBeforeCardSelect);
                                          }
                                          );
                    // Runs when the story ends. The follow-up is skipped if a return to login was
                    // requested meanwhile.
                    storyTask.OnStoryEndEvent += delegate
                    {
                        //task is active again
                        if (!ReturnToLoginNow)
                        {
                            // Pausing before the card selection starts keeps hub clicks and layers
                            // out of the way. The setup delegate's callback resumes this task.
                            this.Pause();
                            UITaskManager.Instance.StartUITask<CardSelectUITask>(typeof(CardSelectUITask).Name,
                                                                 delegate(CardSelectUITask newTask)
                                                                 {
                                                                     newTask.SetupForStart(
                                                                                 delegate
                                                                                 {
                                                                                     this.Resume();
                                                                                 });
                                                                 }
                                                                 );
                        }

                    };
                }
                else
                {
                    // The card is already chosen, so the pre-rename story plays. Then the player
                    // info panel and the rename panel open in UserGuide mode, where the name
                    // change needs no rename item (see OnRenameUIConfirmButtonClick).
                    _blockUIInput = true;
                    StoryBoardTask storyTask = UITaskManager.Instance.StartUITask<StoryBoardTask>(typeof(StoryBoardTask).Name,

                                          delegate(StoryBoardTask newTask)
                                          {
                                              newTask.SetupForStart(_storyBoardIdBeforeCreateName);
                                          }
                                          );
                    storyTask.OnStoryEndEvent += delegate
                    {
                        //task is active again
                        if (!ReturnToLoginNow)
                        {
                            // The player info layer is pushed under the rename layer and filled
                            // first, so the panel behind the rename box shows current data.
                            SceneManager.instance.PushStack(_playerInfoUILayer);
                            UpdatePlayerInfoUIDynamicDataToView();
                            SceneManager.instance.PushStack(_renameUILayer);

                            // UserGuide mode changes three things: the item check is skipped, the
                            // request's cost flag is false, and a successful rename continues into
                            // OnUserGuideChangeNameEnd.
                            _reNameTaskUICtrl.SetMode("UserGuide");
                            // These handlers are removed in OnRenameUIConfirmButtonClick after a
                            // successful guided rename.
                            _reNameTaskUICtrl.EventOnConfirmButtonClick += OnRenameUIConfirmButtonClick;
                            _reNameTaskUICtrl.EventOnRandomReNameButtonClick += OnRandomReNameButtonClick;

                            // Input is released here for the guided rename, and
                            // OnRenameUIConfirmButtonClick blocks it again while its request runs.
                            _blockUIInput = false;
                        }

                    };
                }
            }
            // A guide registered for this screen that triggers on UI loading starts now. Its start
            // and finish delegates block and unblock input, and the next OnUserGuideEnd (called by
            // most click handlers) pauses the guide task.
            Config.ConfUserGuideData userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(MainSceneUITask).Name));
            if (userGuideData != null && userGuideData.IsActivateByUILoading)
            {
                // The finish callback is null, so the guide's progress is observed only through
                // the two delegates.
                LogicData.LogicDataHelper.UserGuideUIFinishCallback finishCallback = null;
                UserGuideUITask.LaunchUserGuide(userGuideData, finishCallback,
                delegate
                {
                    _blockUIInput = true;
                }
                        ,
                  delegate
                 {
                     _blockUIInput = false;
                 });


                // Queued for the next OnUserGuideEnd, which runs it once and then clears the
                // event.
                this.eventOnUserGuideEnd += delegate
                {
                   UITaskManager.Instance.PauseUITask("UserGuideUITask");
                };
            }
            else if (!isNewPlayer && Core.GameClient.instance.playerContext.canShowAnnouncement && Core.GameClient.instance.playerContext.proLoginAnnouncementInfo.Count > 0)
            {
                // Otherwise an established player with announcements to show gets
                // AnnouncementUITask. Its close callback clears canShowAnnouncement, so later
                // refreshes skip this branch, and it unblocks input.
                _blockUIInput = true;
                UITaskManager.Instance.StartUITask<AnnouncementUITask>(typeof(AnnouncementUITask).Name,
                    delegate(AnnouncementUITask announcementTask)
                    {
                        announcementTask.SetupForStart(
                            delegate
                            {
                                Core.GameClient.instance.playerContext.canShowAnnouncement = false;
                                _blockUIInput = false;
                            });
                    }
                );
            }

            // One-shot: the flag is cleared before the request, so later refreshes do not fetch
            // the mail list again.
            if (_isForGettingFirstRechargeGift)
            {
                _isForGettingFirstRechargeGift = false;
                // Fetches the mail briefs and opens the mail list on success; a failure shows the
                // relogin tip or the generic network tip.
                MailBriefInfoListReqNetTask netTask = new MailBriefInfoListReqNetTask();
                netTask.onStop += delegate(Task task)
                {

                    // The callback clears the block whatever the outcome, so input is free once
                    // the request has finished.
                    _blockUIInput = false;
                    MailBriefInfoListReqNetTask returnTask = task as MailBriefInfoListReqNetTask;
                    if (returnTask.isSuccess)
                    {
                        UITaskManager.Instance.StartUITask<MailListUITask>(typeof(MailListUITask).Name);
                    }
                    else
                    {
                        if (returnTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);                        
                        }
                    }
                };
                netTask.Start();
            }
            else if (!isNewPlayer && !Core.GameClient.instance.playerContext.canShowAnnouncement)
            {
                // Established players with no announcement pending get input back here; new
                // players keep whatever block the story branches set.
                _blockUIInput = false;
            }

            base.PostUpdateDynamicDataToView();
        }
        /// <summary>
        /// Header-only refresh raised by the player context's info update event. It sets the same
        /// labels as UpdateDynamicDataToViewImpl without rebuilding characters or panels.
        /// </summary>
        private void UpdatePlayerInfo()
        {
            Core.PlayerContext playerContext = Core.GameClient.instance.playerContext;
            _mainSceneUICtrl.SetVIPLevel(Core.GameClient.instance.playerContext.VIPLevel);
            _mainSceneUICtrl.SetMoney(Core.GameClient.instance.playerContext.gameMoney, Core.GameClient.instance.playerContext.goldMoney);
            _mainSceneUICtrl.SetLevel(playerContext.bjLevel);
            _mainSceneUICtrl.SetBJName(playerContext.bjName);
            _mainSceneUICtrl.SetEnergy(playerContext.energy, playerContext.energyMax);
            _mainSceneUICtrl.SetStrangth(playerContext.strength, playerContext.strengthMax);
            _mainSceneUICtrl.SetExp(playerContext.bjExp, playerContext.bjLevelUpExp);
            _mainSceneUICtrl.SetFightPower(playerContext.fightPower);
        }
        /// <summary>
        /// Sets the new badge on each main button from the player context's HasNewTag checks, then
        /// the mail badge and chat bubble. It is also attached to SignInUITask's state-change
        /// event.
        /// </summary>
        private void UpdateNewEventTag()
        {
            ActiveNewEventTag(this._mainSceneUICtrl.SignInyButton.transform, Core.GameClient.instance.playerContext.HasNewTag_Sigin());
            ActiveNewEventTag(this._mainSceneUICtrl.DailyButton.transform, Core.GameClient.instance.playerContext.HasNewTag_dailyTask());
            ActiveNewEventTag(this._mainSceneUICtrl.MallButton.transform, Core.GameClient.instance.playerContext.HasNewTag_Mall());
            ActiveNewEventTag(this._mainSceneUICtrl.ActivityButton.transform, Core.GameClient.instance.playerContext.HasNewTag_GameActivity());
            ActiveNewEventTag(this._mainSceneUICtrl.ExplodeButton.transform, Core.GameClient.instance.playerContext.HasNewTag_Decompose());
            ActiveNewEventTag(this._mainSceneUICtrl.PVPButton.transform, Core.GameClient.instance.playerContext.HasNewTag_PVP());
            ActiveNewEventTag(this._mainSceneUICtrl.PVEExButton.transform, Core.GameClient.instance.playerContext.HasNewTag_PVEEvent());
            ActiveNewEventTag(this._mainSceneUICtrl.FormationButton.transform, Core.GameClient.instance.playerContext.HasNewTag_MainSceneFormationButton());
            ActiveNewEventTag(this._mainSceneUICtrl.GuildButton.transform, Core.GameClient.instance.playerContext.HasNewTag_GuildPrayCount());
            UpdateNewEventTagForMail();
            UpdateNewEventTagForChatLog();
        }

        /// <summary>
        /// Also bound directly to the new-mail and mail-state events, so the mail badge updates
        /// without a full refresh.
        /// </summary>
        private void UpdateNewEventTagForMail()
        {
            ActiveNewEventTag(this._mainSceneUICtrl.MailButton.transform, Core.GameClient.instance.playerContext.HasNewTag_Mail());
        }

        /// <summary>
        /// The chat button uses an animated bubble instead of a NewEventTag child: RePlay when
        /// there is unread chat, Reset otherwise.
        /// </summary>
        private void UpdateNewEventTagForChatLog()
        {
            bool hasNew = Core.GameClient.instance.playerContext.HasNewTag_ChatLog();
            if (hasNew)
            {
                this._mainSceneUICtrl.ChatButtonOpenBubble.RePlay();
            }
            else
            {
                this._mainSceneUICtrl.ChatButtonOpenBubble.Reset();
            }
        }

        /// <summary>
        /// Shows or hides the child named NewEventTag under the given button. A button without that
        /// child is left unchanged, with no error.
        /// </summary>
        private void ActiveNewEventTag(UnityEngine.Transform transform, bool hasNew)
        {
            UnityEngine.Transform tag = transform.Find("NewEventTag");
            if (tag != null)
            {
                tag.gameObject.SetActive(hasNew);
            }
        }
    
        /// <summary>
        /// Draws distinct random battle-team slot indices until the list holds min(TimeRewardCount,
        /// fighting member count). Unity's integer Random.Range excludes the maximum, so indices
        /// run 0..count-1. For example, TimeRewardCount 2 with 5 fighters can give [3, 0], and a
        /// repeat draw of 3 is simply drawn again. If either count is 0 the loop does not run and
        /// the list is empty.
        /// </summary>
        List<int> GetRewardList()
        {
            List<int> res = new List<int>();

            // Bounding the size by the fighter count as well guarantees enough distinct values
            // exist for the retry loop to finish.
            while (res.Count < Core.GameClient.instance.playerContext.TimeRewardCount && res.Count < Core.GameClient.instance.playerContext.GetBattleTeamFightingCurrCount())
            {
                int randomNum = UnityEngine.Random.Range(0, Core.GameClient.instance.playerContext.GetBattleTeamFightingCurrCount());
                if (!res.Contains(randomNum))
                {
                    res.Add(randomNum);
                }
                else
                {
                    continue;
                }
            }

            return res;
        }
  
        /// <summary>
        /// Fills the player info panel: stamina and energy timers, the lead card's portrait from
        /// _spriteDict, and the exp, gold, level, money, name and VIP labels.
        /// </summary>
        protected void UpdatePlayerInfoUIDynamicDataToView(String param = "")
        {
            Core.PlayerContext playerCtx = Core.GameClient.instance.playerContext;
            UpdatePlayerInfoUIStrengthEnergy(playerCtx);

            // The same battle-team index 0 that CollectAllSpriteForLoadDynamicRes used to collect
            // the portrait path.
            int cardId = Core.GameClient.instance.playerContext.GetCardInfoByBattleTeamIndex(0).CardId;
            string allBodyPicPath = null;
            string twoBodyPicPath = null;

            Core.PlayerContext.GetDetailIconPicFromCardID(cardId, out allBodyPicPath, out twoBodyPicPath);
          
            if (allBodyPicPath != null)
            {
                // The path must already be in _spriteDict, since the dictionary indexer throws
                // KeyNotFoundException for a missing key. It was added during the dynamic resource
                // collection for this same card.
                _playerInfoUICtrl.SetCharacterHead(_spriteDict[allBodyPicPath]);
            }
            else
            {
                Debug.LogError("MainSceneUITask::SetGuildMemberDetailInfo SetGuildMemberDetailInfo fail BattleTeamCardId = " + cardId);
            }

            _playerInfoUICtrl.SetEXPValueLabel(playerCtx.bjExp, playerCtx.bjLevelUpExp);
            _playerInfoUICtrl.SetGoldValueLabel(playerCtx.goldMoney);
            _playerInfoUICtrl.SetLevelValueLabel(playerCtx.bjLevel);
            _playerInfoUICtrl.SetMoneyValueLabel(playerCtx.gameMoney);
            _playerInfoUICtrl.SetNameValueLabel(playerCtx.bjName);
            _playerInfoUICtrl.SetVipValueLabel(playerCtx.VIPLevel);
        }
        /// <summary>
        /// Called about once a second from OnTick and on each panel refresh. It returns early until
        /// the player info controller exists, and it also keeps the header's energy and strength
        /// values in step.
        /// </summary>
        private void UpdatePlayerInfoUIStrengthEnergy(Core.PlayerContext playerCtx)
        {
            if (_playerInfoUICtrl == null)
            {
                return;
            }
            _playerInfoUICtrl.SetEnergyNextIncTime(playerCtx.GetEnergyIncTimeDateTime());
            _playerInfoUICtrl.SetEnergyFullTimeLabel(playerCtx.GetEnergyFullTime());
            _playerInfoUICtrl.SetEnergyValueLabel(playerCtx.energy, playerCtx.energyMax);
            _playerInfoUICtrl.SetStrengthNextIncTimeLabel(playerCtx.GetStrengthIncTimeDateTime());
            _playerInfoUICtrl.SetStrengthFullTimeLabel(playerCtx.GetStrengthFullTime());
            _playerInfoUICtrl.SetStrengthValueLabel(playerCtx.strength, playerCtx.strengthMax);

            _mainSceneUICtrl.SetEnergy(playerCtx.energy, playerCtx.energyMax);
            _mainSceneUICtrl.SetStrangth(playerCtx.strength, playerCtx.strengthMax);
        }

        #region tick播角色

        /// <summary>
        /// Per-frame work on three independent timers: a once-a-second stamina refresh, the idle
        /// character talk roll, and the title announcement rotation. It returns true to keep
        /// ticking.
        /// </summary>
        protected override bool OnTick()
        {
            // Comparing Time.time against the last refresh limits the player info refresh to about
            // once per second.
            if ((UnityEngine.Time.time - lastTimeInfoUpdateTime) > 1.0f)
            {
                lastTimeInfoUpdateTime = UnityEngine.Time.time;
                UpdatePlayerInfoUIStrengthEnergy(Core.GameClient.instance.playerContext);
            }

            // Talk attempts come every period + duration seconds, and only while the character
            // controller exists and no reward slots are shown. With a period of 8 and a duration
            // of 3, an attempt fires once the counter passes 11.
            lastCharacterChangeAnimationUpdateTime += UnityEngine.Time.deltaTime;
            if (lastCharacterChangeAnimationUpdateTime > characterTalkPeriod + characterTalkDurationTime
                && _charShowCtrl != null
                && RewardIndexListCache.Count == 0)
            {
                // The counter restarts at 0 for this attempt. Only a failed roll moves it to the
                // duration value instead.
                lastCharacterChangeAnimationUpdateTime = 0.0f;

                // Roll 0..9999. Above characterTalkProbability the character talks; otherwise the
                // counter is reset to the duration value, so the next attempt comes one period
                // later.
                int probability = UnityEngine.Random.Range(0, 10000);
                if (probability > this.characterTalkProbability)
                {
                    // The speaker is a random slot among the shown models (at most five), and its
                    // card is looked up by the same battle-team index.
                    int count = this._cardModelList.Count >= 5 ? 5 : this._cardModelList.Count;
                    int talkCharacterIndex = Core.ThreadSafeRandom.ThisThreadsRandom.Next(count);
                    ClientLogicData.ClientCardInfo cardInfo = Core.GameClient.instance.playerContext.GetCardInfoByBattleTeamIndex(talkCharacterIndex);
                    string talkText = Core.PlayerContext.GetCardTalkText(cardInfo);
                    // A card without talk text shows no bubble for this attempt.
                    if (!String.IsNullOrEmpty(talkText))
                    {
                        if (this._mainSceneUICtrl != null)
                        {
                            _mainSceneUICtrl.SetCharacterTalk(talkCharacterIndex, talkText, this.characterTalkDurationTime);
                        }
                    }
                }
                else
                {
                    ResetTalkRangTimeToDelayTime();
                }
            }

            // Announcement rotation. SetTitleAdvertiseText returns a value that is stored and
            // added to the configured base delay to time the next change. OnResume zeroes the
            // stored part, so the first change after a resume waits only the base delay.
            this.broadcastUpdateDateTime += UnityEngine.Time.deltaTime;
            if (this.broadcastUpdateDateTime > this.NextBroadcastDelayUpdateTime + this.nextBroadcastDelayUpdateTime)
            {
                this.broadcastUpdateDateTime = 0.0f;

                if (this._mainSceneUICtrl != null)
                {
                    this.NextBroadcastDelayUpdateTime = this._mainSceneUICtrl.SetTitleAdvertiseText(Quaterex.ProjectM.Core.GameClient.instance.playerContext.GetPlayerAnnouncement());
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the talk counter to the duration value, so the period + duration threshold is
        /// reached after one more period; with 3 out of 11 already counted, 8 remain. It is also
        /// called after a failed roll and after a character click.
        /// </summary>
        private void ResetTalkRangTimeToDelayTime()
        {
            this.lastCharacterChangeAnimationUpdateTime = this.characterTalkDurationTime;
        }
        #endregion

        #region 点击事件

        /// <summary>
        /// Public and reused by the daily task go-to handler. It applies the shared guard, sound
        /// and guide step, then hands off to EnterPveIntanceUI.
        /// </summary>
        public void OnPVEButtonClick()
        {
            Debug.Log("MainSceneUITask::OnPVEButtonClick");

            // Shared guard of the click handlers: ignore the click while _blockUIInput is set or
            // when the task is in any state other than Running.
            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("FunctionButton");
            OnUserGuideEnd();

            EnterPveIntanceUI();
        }
        /// <summary>
        /// Checks the configured PVE level requirement; below it a tip shows and the hub stays. On
        /// a pass the hub pauses before PveInstanceTask starts, and the returned task is not used.
        /// </summary>
        private void EnterPveIntanceUI()
        {
            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_PVE);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }
            Pause();
            PveInstanceTask pveInstanceTask = UITaskManager.Instance.StartUITask<PveInstanceTask>(typeof(PveInstanceTask).Name, null);
        }

        /// <summary>
        /// Opens the player info overlay on top of the hub without pausing. The panel's close,
        /// gallery, rename and privilege handlers are added on each open, after ClearContext runs.
        /// </summary>
        private void OnPlayerInfoButtonClick()
        {
            Debug.Log("MainSceneUITask::OnPlayerInfoButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            SceneManager.instance.PushStack(_playerInfoUILayer);
            this._playerInfoUICtrl.ClearContext();
            UpdatePlayerInfoUIDynamicDataToView();
            _playerInfoUICtrl.EventOnCloseButtonClick += OnPlayerInfoUICloseButtonClick;
            _playerInfoUICtrl.EventOnGalleryButtonClick += OnGalleryButtonClick;
            _playerInfoUICtrl.EventOnNameChangeButtonClick += OnNameChangeButtonClick;
            _playerInfoUICtrl.EventOnPrivilegeButtonClick += OnPrivilegeButtonClick;
        }

        /// <summary>
        /// Gold button: checks the CHARGE level requirement, then pauses the hub and opens
        /// RechargeUITask on its "Recharge" page.
        /// </summary>
        private void OnGoldMoneyButtonClick()
        {
            Debug.Log("MainSceneUITask::OnGoldMoneyButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_CHARGE);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            Pause();
            UITaskManager.Instance.StartUITask<RechargeUITask>(typeof(RechargeUITask).Name,
                delegate(RechargeUITask uiTask)
                {
                    RechargeUITask task = uiTask as RechargeUITask;
                    task.SetupForStart("Recharge", null);
                }
            );
        }

        /// <summary>
        /// Only shows the supplement panel; the purchase itself happens in
        /// OnGameMoneyButtonConfirm.
        /// </summary>
        private void OnGameMoneyButtonClick()
        {
            Debug.Log("MainSceneUITask::OnGameMoneyButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            this._mainSceneUICtrl.GameMoneySupplement.SetActiveShowAni();
        }

        /// <summary>
        /// Buys a game money supplement. It repeats the tier selection of
        /// UpdateDynamicDataToViewImpl, stops when the uses are exhausted, sends a lack of gold to
        /// LackMoneyMsgBoxUITask, and otherwise sends the request with input blocked until the
        /// reply.
        /// </summary>
        private void OnGameMoneyButtonConfirm()
        {
            Debug.Log("MainSceneUITask::OnGameMoneyButtonConfirm");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            Config.ConfVIPPrivilege vipPrivilegeInfo = Core.GameClient.instance.configLoader.GetVIPPrivilege(Core.GameClient.instance.playerContext.VIPLevel);
            int chosenIndex = Core.GameClient.instance.playerContext.GameMoneySupplementCount + 1;
            if (chosenIndex > vipPrivilegeInfo.GameMoneySupplementCount)
            {
                chosenIndex = vipPrivilegeInfo.GameMoneySupplementCount;
            }
            if (vipPrivilegeInfo.GameMoneySupplementCount == 0)
            {
                chosenIndex = 1;
            }
            int costAmount = LogicData.LogicDataHelper.ConfigDataLoader.GetGameMoneySupplement(chosenIndex).SupplementCost;
            int gameMoneyAmount = LogicData.LogicDataHelper.ConfigDataLoader.GetGameMoneySupplement(chosenIndex).GameMoneyGet;

            int useChance = vipPrivilegeInfo.GameMoneySupplementCount;

            // Uses are exhausted when used equals the allowance. With an allowance of 0 and 0 uses
            // this is already true, so the tier-1 fallback above only affects the displayed price.
            if (Core.GameClient.instance.playerContext.GameMoneySupplementCount == useChance)//已到用尽次数
            {             
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameMoneySupplementCountMax", "GameMoneySupplementCountMax").Value, Config.TipsVisibility.alertVisibleType);
                return;            
            }

            // Not enough gold for this tier. The message box gets two callbacks: one calls
            // OnUIMainUIButtonClick, the other pauses this task.
            if (Core.GameClient.instance.playerContext.goldMoney < costAmount)
            {
                UITaskManager.Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name,
                   delegate(LackMoneyMsgBoxUITask task)
                   {

                       task.SetupForStart
                       (
                           delegate
                           {
                               OnUIMainUIButtonClick();
                           },
                           delegate
                           {
                               this.Pause();
                           }
                       );

                   }
                );
            }
            else
            {
                BlockUIInput();
                GameMoneySupplementReqNetTask netTask = new GameMoneySupplementReqNetTask();
                netTask.onStop += delegate(Task task)
                {

                    // Input is released first because OnGameMoneySuccess, called below, returns at
                    // once while _blockUIInput is set.
                    UnblockUIInput();
                    GameMoneySupplementReqNetTask returnTask = task as GameMoneySupplementReqNetTask;
                    if (returnTask.isSuccess)
                    {
                        // The default return code means success and plays the reward effect.
                        // NumLimit and NoMoney show tips, and Annouuce is only logged. Any
                        // successful reply then refreshes the whole view so the money and
                        // remaining uses update.
                        if (returnTask.Msg.Result == (int)Config.ConfGlobalReturnCode.CONFIG_GLOBAL_RETURN_CODE_DEFAULT)
                        {
                            OnGameMoneySuccess(returnTask.Msg);
                        }
                        else if (returnTask.Msg.Result == (int)Protocol.ProGameMoneySupplementResult.NumLimit)//-1
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameMoneySupplementCountMax", "GameMoneySupplementCountMax").Value, Config.TipsVisibility.alertVisibleType);
                        }
                        else if (returnTask.Msg.Result == (int)Protocol.ProGameMoneySupplementResult.NoMoney)//-2
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EquipInfoUI_NeedMoreGoldMoney").Value, Config.TipsVisibility.alertVisibleType);
                        }
                        else if (returnTask.Msg.Result == (int)Protocol.ProGameMoneySupplementResult.Annouuce)//-3
                        {
                            Debug.Log("MainSceneUITask::OnGameMoneyButtonConfirm returnTask.Msg.Result == -3 ");
                        }
                        UpdateDynamicDataToViewImpl();
                    }
                    else
                    {
                        if (returnTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                        }
                    }
                };
                netTask.Start();
            }
        }

        /// <summary>
        /// Cancel and close behave the same: they hide the share panel.
        /// </summary>
        private void FaceBookShare_EventOnCannelButtonClick(FaceBookShareUIController obj)
        {
            Debug.Log("MainSceneUITask::FaceBookShare_EventOnCannelButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            this._mainSceneUICtrl.FaceBookShare.ShowAndHide(false);
        }
        private void FaceBookShare_EventOnCloseButtonClick(FaceBookShareUIController obj)
        {
            Debug.Log("MainSceneUITask::FaceBookShare_EventOnCloseButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            this._mainSceneUICtrl.FaceBookShare.ShowAndHide(false);
        }

        /// <summary>
        /// Input stays blocked until the SDK reports back through OnShareToSocialNetworkFinished,
        /// which OnStart subscribed.
        /// </summary>
        private void FaceBookShare_EventOnConfirmButtonClick(FaceBookShareUIController obj)
        {
            Debug.Log("MainSceneUITask::FaceBookShare_EventOnConfirmButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            BlockUIInput();
            Quaterex.ProjectM.SDK.SDKManager.instance.ShareToSocialNetwork();
        }
        /// <summary>
        /// Called by the SDK after a share attempt. On success it blocks input again and reports
        /// the share. A reply with reward items opens GetItemUITask, and a reply with none shows a
        /// plain success tip. A failed share only shows a tip.
        /// </summary>
        private void OnShareToSocialNetworkFinished(bool isSuccess)
        {
            UnblockUIInput();
            if (isSuccess)
            {
                BlockUIInput();
                var netTask = new FaceBookShareReqNetTask();
                netTask.onStop += delegate(Task task)
                {
                    _blockUIInput = false;
                    FaceBookShareReqNetTask returnTask = task as FaceBookShareReqNetTask;
                    if (returnTask.isSuccess)
                    {
                        if (returnTask.Msg.ItemGet.Count > 0)
                        {
                            Debug.Log("FaceBook Share");
                            UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name,
                                delegate(GetItemUITask getitemTask)
                                {
                                    getitemTask.SetupForStart(returnTask.Msg.ItemGet);
                                }
                            );
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("FaceBookShareSucceed", "FaceBookShareSucceed").Value, Config.TipsVisibility.alertVisibleType);
                        }
                    }
                    else
                    {
                        if (returnTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                        }
                    }
                };
                netTask.Start();
            }
            else
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("FailedToShareToFacebook", "Failed to share to facebook").Value, Config.TipsVisibility.alertVisibleType);
            }
        }

        /// <summary>
        /// Plays the reward sound and picks the effect from CriticalTimes: 1 or less uses the
        /// normal effect, 2 or more the super effect with the multiplier. It runs from the request
        /// callback after input was released, which its own guard requires.
        /// </summary>
        private void OnGameMoneySuccess(Protocol.GameMoneySupplementAck msg)
        {
            Debug.Log("MainSceneUITask::OnGameMoneyButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }


            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("GetItems");

            if (msg.CriticalTimes <= 1)
            {
                this._mainSceneUICtrl.GameMoneySupplement.ShowEffectNormal(msg.GameMoneyGet);
            }
            else
            {
                this._mainSceneUICtrl.GameMoneySupplement.ShowEffectSuper(msg.CriticalTimes,msg.GameMoneyGet);
            }

           

        }


        /// <summary>
        /// A strength refill offers the item route when the player owns the refill item, whose id
        /// is a configurable constant. Otherwise it offers a gold purchase priced by
        /// GetStrengthSupplementCost; a cost of -1 shows only a tip.
        /// </summary>
        private void ShowWindowForStrengthRefresh()
        {
            uint strengthSupplementItemNum = Core.GameClient.instance.playerContext.GetItemCountById(LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_96).Value);
            if (strengthSupplementItemNum > 0)
            {
                UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name,
                    delegate(TipsWindowUITask task)
                    {
                        // The owned count is cast from uint to int for the dialog.
                        task.SetupForStartByStrengthSupplyByItem((int)strengthSupplementItemNum);
                        task.SetEventOnConfirm(OnStrengthRefreshByItemConfirm);
                    }
                );
            }
            else
            {
                int strengthSupplementCost = Core.GameClient.instance.playerContext.GetStrengthSupplementCost();
                if (strengthSupplementCost != -1)//-1 user get max energy-refresh-count
                {
                    UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name,
                        delegate(TipsWindowUITask task)
                        {
                            task.SetupForStartByStrengthRefresh(LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_77).Value,
                                Core.GameClient.instance.playerContext.GetReleaseStrengthSupplementCount(), strengthSupplementCost);
                            task.SetEventOnConfirm(OnStrengthRefreshByGoldConfirm);
                        }
                    );
                }
                else
                {
                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EnergyRefreshNotValid", "EnergyRefreshNotValid").Value, Config.TipsVisibility.alertVisibleType);
                }
            }
        }
        /// <summary>
        /// Uses one refill item through ItemUseNetTask with the arguments 1 and 0, and refreshes
        /// the whole view on success.
        /// </summary>
        private void OnStrengthRefreshByItemConfirm()
        {
            ClientLogicData.ClientItemInfo itemInfo = Core.GameClient.instance.playerContext.GetItemInfoById(LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_96).Value);
            BlockUIInput();
            var netTask = new ItemUseNetTask(itemInfo, 1, 0);
            netTask.onStop += delegate(Task task)
            {
                UnblockUIInput();
                ItemUseNetTask returnTask = task as ItemUseNetTask;
                if (returnTask.isSuccess)
                {
                    UpdateDynamicDataToViewImpl();
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }
        /// <summary>
        /// Confirm handler for buying strength with gold. When it fires, it re-checks the remaining
        /// refills and the player's gold, then sends the strength-only request with input blocked.
        /// </summary>
        private void OnStrengthRefreshByGoldConfirm()
        {
            if (Core.GameClient.instance.playerContext.GetReleaseStrengthSupplementCount() == 0)
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("StrengthRefreshCountMax", "StrengthRefreshCountMax").Value, Config.TipsVisibility.alertVisibleType);
                return;
            }
            if (Core.GameClient.instance.playerContext.goldMoney < Core.GameClient.instance.playerContext.GetStrengthSupplementCost())
            {
                UITaskManager.Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name,
                     delegate(LackMoneyMsgBoxUITask task)
                     {

                         task.SetupForStart
                         (
                             delegate
                             {
                                 OnUIMainUIButtonClick();
                             },
                             delegate
                             {
                                 this.Pause();
                             }
                         );

                     }
                );
                return;
            }
            
            BlockUIInput();
            var netTask = new StrengthEnergySupplementReqNetTask(isStrengthRefresh: true, isEnergyRefresh: false);
            netTask.onStop += delegate(Task task)
            {
                UnblockUIInput();
                StrengthEnergySupplementReqNetTask returnTask = task as StrengthEnergySupplementReqNetTask;
                if (returnTask.isSuccess)
                {
                    UpdateDynamicDataToViewImpl();
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }
        /// <summary>
        /// Same flow as ShowWindowForStrengthRefresh, with the energy item constant, the energy
        /// cost and the energy dialog setup.
        /// </summary>
        private void ShowWindowForEnergyRefresh()
        {
            uint energySupplementItemNum = Core.GameClient.instance.playerContext.GetItemCountById(LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_97).Value);
            if (energySupplementItemNum > 0)
            {
                UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name,
                    delegate(TipsWindowUITask task)
                    {
                        task.SetupForStartByEnergySupplyByItem((int)energySupplementItemNum);
                        task.SetEventOnConfirm(OnEnergyRefreshByItemConfirm);
                    }
                );
            }
            else
            {
                int energySupplementCost = Core.GameClient.instance.playerContext.GetEnergySupplementCost();
                if (energySupplementCost != -1)//-1 user get max energy-refresh-count
                {
                    UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name,
                        delegate(TipsWindowUITask task)
                        {
                            task.SetupForStartByEnergyRefresh(LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_78).Value,
                                Core.GameClient.instance.playerContext.GetReleaseEnergySupplementCount(), energySupplementCost);
                            task.SetEventOnConfirm(OnEnergyRefreshByGoldConfirm);
                        }
                        );
                }
                else
                {
                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EnergyRefreshNotValid", "EnergyRefreshNotValid").Value, Config.TipsVisibility.alertVisibleType);
                }
            }
        }
        /// <summary>
        /// Energy counterpart of OnStrengthRefreshByItemConfirm, using the energy refill item id.
        /// </summary>
        private void OnEnergyRefreshByItemConfirm()
        {
            ClientLogicData.ClientItemInfo itemInfo = Core.GameClient.instance.playerContext.GetItemInfoById(LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_97).Value);
            BlockUIInput();
            var netTask = new ItemUseNetTask(itemInfo, 1, 0);
            netTask.onStop += delegate(Task task)
            {
                UnblockUIInput();
                ItemUseNetTask returnTask = task as ItemUseNetTask;
                if (returnTask.isSuccess)
                {
                    UpdateDynamicDataToViewImpl();
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }
        /// <summary>
        /// Energy counterpart of OnStrengthRefreshByGoldConfirm. On the exhausted-refill path it
        /// also calls UnblockUIInput before returning.
        /// </summary>
        private void OnEnergyRefreshByGoldConfirm()
        {
            if (Core.GameClient.instance.playerContext.GetReleaseEnergySupplementCount() == 0)
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("EnergyRefreshCountMax", "EnergyRefreshCountMax").Value, Config.TipsVisibility.alertVisibleType);
                UnblockUIInput();
                return;
            }
            if (Core.GameClient.instance.playerContext.goldMoney < Core.GameClient.instance.playerContext.GetEnergySupplementCost())
            {
                UITaskManager.Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name,
                      delegate(LackMoneyMsgBoxUITask task)
                      {

                          task.SetupForStart
                          (
                              delegate
                              {
                                  OnUIMainUIButtonClick();
                              } ,
                              delegate
                              {
                                  this.Pause();
                              }
                          );

                      }
                 );
                return;
            }

            BlockUIInput();
            var netTask = new StrengthEnergySupplementReqNetTask(isStrengthRefresh: false, isEnergyRefresh: true);
            netTask.onStop += delegate(Task task)
            {
                UnblockUIInput();
                StrengthEnergySupplementReqNetTask returnTask = task as StrengthEnergySupplementReqNetTask;
                if (returnTask.isSuccess)
                {
                    UpdateDynamicDataToViewImpl();
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }
        /// <summary>
        /// Opens the rename overlay in Normal mode, where OnRenameUIConfirmButtonClick requires the
        /// rename item. Handlers are added on each open, and the close and confirm ones are removed
        /// after a successful rename.
        /// </summary>
        private void OnNameChangeButtonClick()
        {
            Debug.Log("MainSceneUITask::OnNameChangeButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            
            SceneManager.instance.PushStack(_renameUILayer);
            _reNameTaskUICtrl.SetMode("Normal");


            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            _reNameTaskUICtrl.EventOnCloseButtonClick += OnReNameClose;
            _reNameTaskUICtrl.EventOnConfirmButtonClick += OnRenameUIConfirmButtonClick;
            _reNameTaskUICtrl.EventOnRandomReNameButtonClick += OnRandomReNameButtonClick;
        }

        /// <summary>
        /// Opens the team formation screen focused on the first battle-team card and pauses the
        /// hub. When the hub resumes, OnResume rebuilds the models if the team timestamp moved.
        /// </summary>
        private void OnFormationButtonClick()
        {
            Debug.Log("MainSceneUITask::OnFormationButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            this.Pause();
            UITaskManager.Instance.StartUITask<BattleTeamUITask>(typeof(BattleTeamUITask).Name,
                delegate(BattleTeamUITask task)
                {
                    UInt64 selectedCardInstanceId = Core.GameClient.instance.playerContext.battleTeamCardList[0].CardInstanceId;
                    task.SetupForStartByNormalSelfTeam(selectedCardInstanceId);
                }
            );
        }

        /// <summary>
        /// Checks the SIGNIN level requirement, fetches sign-in info, and opens SignInUITask only
        /// on success, attaching its state-change event to UpdateNewEventTag.
        /// </summary>
        private void OnSignInButtonClick()
        {
            Debug.Log("MainSceneUITask::OnSignInyButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_SIGNIN);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            this._blockUIInput = true;
            var netTask = new PlayerSignInfoReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                this._blockUIInput = false;
                PlayerSignInfoReqNetTask returnTask = task as PlayerSignInfoReqNetTask;
                if (returnTask.isSuccess)
                {
                    UITaskManager.Instance.StartUITask<SignInUITask>(typeof(SignInUITask).Name,
                        delegate(SignInUITask signInUITask)
                        {
                            // Removing the handler before adding it means this call does not leave
                            // a second copy of it on the event.
                            signInUITask.EventOnSignInStateUpdate -= UpdateNewEventTag;
                            signInUITask.EventOnSignInStateUpdate += UpdateNewEventTag;
                        }
                    );
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// A character click restarts the idle talk counter. A slot with a pending time reward
        /// plays the celebrate animation; otherwise a show animation chosen by the card's fight
        /// process type plays. Any current sound is stopped before the card's talk sound starts.
        /// </summary>
        private void OnCharacterShowClick(int idx)
        {
            Debug.Log("MainSceneUiTask::OnCharacterShowClick");

            if ( _blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            this.ResetTalkRangTimeToDelayTime();

            ClientLogicData.ClientCardInfo cardInfo = Core.GameClient.instance.playerContext.GetCardInfoByBattleTeamIndex(idx);

            if (Core.GameClient.instance.playerContext.CheckTimeReward(idx))
            {
                _charShowCtrl.ShowCelebrateAnimation(idx);
            }
            else
            {
                _charShowCtrl.CharacterShowAnimation(idx, Core.PlayerContext.GetCardFightProcessType(cardInfo));
            }
            Core.AudioManager.Instance.StopSound();
            Core.AudioManager.Instance.PlaySound(Core.PlayerContext.GetCardTalkSound(cardInfo));
        }

        /// <summary>
        /// Claims a time reward; the request carries no slot index. On success the items are shown,
        /// the local TimeRewardCount drops by one and the clicked slot leaves the cache before the
        /// view refreshes. For example, [3, 0] becomes [0] after clicking 3.
        /// </summary>
        private void OnCharacterRewardButtonClick(int idx)
        {
            Debug.Log("MainSceneUiTask::OnCharacterRewardButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            this.OnUserGuideEnd();


            _blockUIInput = true;
            var netTask = new TimeRewardReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                _blockUIInput = false;
                TimeRewardReqNetTask returnTask = task as TimeRewardReqNetTask;
                if (returnTask.isSuccess)
                {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name,
                        delegate(GetItemUITask getitemTask)
                        {
                            getitemTask.SetupForStart(returnTask.ItemList);
                        }
                    );
                    Core.GameClient.instance.playerContext.TimeRewardCount = Core.GameClient.instance.playerContext.TimeRewardCount - 1;
                    if (this.RewardIndexListCache.Contains(idx))
                    {
                        this.RewardIndexListCache.Remove(idx);
                    }
                    // With the cache now shorter, the refresh hides the claimed slot's reward.
                    // Once the last slot is claimed, the refresh draws a new list.
                    UpdateDynamicDataToView();
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();

        }

        /// <summary>
        /// Fetches activity info and, on success, pauses the hub and opens the activity screen. The
        /// daily task go-to reuses it for the daily activity type.
        /// </summary>
        private void OnActivityButtonClick()
        {
            Debug.Log("MainSceneUiTask::OnActivityButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            

            this.OnUserGuideEnd();

            _blockUIInput = true;
            GameActivityInfoReqNetTask netTask = new GameActivityInfoReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                _blockUIInput = false;
                GameActivityInfoReqNetTask returnTask = task as GameActivityInfoReqNetTask;
                if (returnTask.isSuccess)
                {
                    Pause();
                    UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name,
                        delegate(GameActivityUITask uiTask)
                        {
                            uiTask.SetupForStartUpdateTabItem();
                        }
                    );
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
            
        }

        /// <summary>
        /// Opens the card list with fixed setup arguments, pausing the hub.
        /// </summary>
        private void OnCardListButtonClick()
        {
            Debug.Log("MainSceneUiTask::OnCardListButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            
            this.OnUserGuideEnd();

            this.Pause();
            UITaskManager.Instance.StartUITask<CardListUITask>(typeof(CardListUITask).Name,
              delegate(CardListUITask task)
              {
                  CardListUITask cardListUITask = task as CardListUITask;
                  cardListUITask.SetupForStart("CardList", 0, 0, true);
              }
          );
        }

        /// <summary>
        /// Hides the daily task list and refreshes only the daily button's badge. The go-to handler
        /// also calls it before switching to the game money or share panels.
        /// </summary>
        private void OnDailyTaskUICloseButtonClick()
        {
            Debug.Log("MainSceneUiTask::OnDailyTaskUICloseButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CancelButton");
            
            this.OnUserGuideEnd();

            _dailyTaskUICtrl.ShowDailyTaskListUI(false);

            //update dailyButton
            ActiveNewEventTag(this._mainSceneUICtrl.DailyButton.transform, Core.GameClient.instance.playerContext.HasNewTag_dailyTask());
        }

        /// <summary>
        /// Opens the bonus box reward view for box _idx and passes that box controller's current
        /// state as a byte; _idx indexes BonusBoxCtrls directly.
        /// </summary>
        private void OnDailyTaskUIBonusBoxButtonClick(int _idx)
        {
            Debug.Log("MainSceneUiTask::OnDailyTaskUIBonusBoxButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            this.OnUserGuideEnd();

            UITaskManager.Instance.StartUITask<DailyTaskBonusBoxRewardUITask>(typeof(DailyTaskBonusBoxRewardUITask).Name,
                delegate(DailyTaskBonusBoxRewardUITask task)
                {
                    task.SetupForStart(_idx, (byte)_dailyTaskUICtrl.BonusBoxCtrls[_idx].BoxState);
                }
            );
        }

        /// <summary>
        /// Claims one daily task's reward by its task type, then shows the dropped items from the
        /// reply.
        /// </summary>
        private void OnDailyTaskListItemGetAwardButtonClick(DailyTaskListItemController ctrl)
        {
            Debug.Log("MainSceneUiTask::OnDailyTaskListItemGetAwardButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            this.OnUserGuideEnd();


            _blockUIInput = true;
            var netTask = new DailyTaskSingleRewardReqNetTask(ctrl.TaskType);
            netTask.onStop += delegate(Task task)
            {
                _blockUIInput = false;
                DailyTaskSingleRewardReqNetTask returnTask = task as DailyTaskSingleRewardReqNetTask;
                if (returnTask.isSuccess)
                {
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name,
                        delegate(GetItemUITask getitemTask)
                        {
                            getitemTask.SetupForStart(returnTask.Msg.DropItem);
                        }
                    );
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Sends a daily task's go-to button to the matching screen, mostly by reusing the main
        /// button handlers, which apply their own guard and level checks. The inline cases here
        /// start their tasks without a level check.
        /// </summary>
        private void OnDailyTaskListItemGoToButtonClick(DailyTaskListItemController ctrl)
        {
            Debug.Log("MainSceneUiTask::OnDailyTaskListItemGoToButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            this.OnUserGuideEnd();

            switch (ctrl.TaskType)
            {
                case Config.DailyTaskType.DAILY_TASK_TYPE_PVE:
                    {
                        // OnPVEButtonClick repeats the guard and the OnUserGuideEnd call already
                        // done above.
                        this.OnPVEButtonClick();
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_KUNGFU_STEALING:
                    {
                        //goto KungFoo robber
                        this.Pause();
                        // The Kongfu rob task is paused inside its setup delegate. Its return
                        // action starts MainSceneUITask by name rather than resuming this
                        // instance.
                        UITaskManager.Instance.StartUITask<KongfuRobUITask>(typeof(KongfuRobUITask).Name, 
                        delegate(KongfuRobUITask newTask) {
                            newTask.Pause();
                            newTask.SetupForStartWithNewReturnAction(Core.GameClient.instance.playerContext.clientKongfuFragmentList, Core.GameClient.instance.playerContext.avoidBattleEndTime, delegate{
                                UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                            });
                        });
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_PVP:
                    {
                        //goto arena
                        EnterArenaUI();
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_KILL_MONSTER:
                    {
                        this.Pause();
                        UITaskManager.Instance.StartUITask<EquipListUITask>(typeof(EquipListUITask).Name,
                               delegate(EquipListUITask task)
                               {

                                   task.SetupForStart("EquipList", null, Config.EquipSubType.EQUIP_SUBTYPE_NON);
                               }
                           );
                        break;
                    }
                // Types without a destination only log an error and leave the hub as it is.
                case Config.DailyTaskType.DAILY_TASK_TYPE_GUILD_PRAY:
                    {
                        Debug.LogError("task not implemented, type: " + ctrl.TaskType);
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_MEET_GOD:
                    {
                        //goto 闯王宝藏
                        //show 闯王宝藏UI

                        _blockUIInput = true;
                        // Fetches the active instance data, then pauses the hub and opens its UI.
                        // That UI's close callback pauses it and resumes this task.
                        var netTask = new ActiveInstanceReqNetTask();
                        netTask.onStop += delegate(Task task)
                        {
                            _blockUIInput = false;
                            ActiveInstanceReqNetTask returnTask = task as ActiveInstanceReqNetTask;
                            if (returnTask.isSuccess)
                            {
                                this.Pause();
                                UITaskManager.Instance.StartUITask<ChuangWangBaoZangUITask>(typeof(ChuangWangBaoZangUITask).Name,
                                    delegate(ChuangWangBaoZangUITask uiTask)
                                    {
                                        uiTask.SetupForStart(returnTask.Msg,
                                            delegate
                                            {
                                                uiTask.Pause();
                                                Resume();
                                            }
                                        );
                                    }
                                );
                            }
                            else
                            {
                                if (returnTask.isRelogin)
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                                }
                            }
                        };
                        netTask.Start();


                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_SHORP:
                    {
                        OnMallButtonClick();
                        break;
                    }

                case Config.DailyTaskType.DAILY_TASK_TYPE_BATTLE_FOR_JU_XIANZHUANG:
                    {
                        //goto 巨险庄

                        _blockUIInput = true;
                        var netTask = new JuxianzhuangActiveInfoReqNetTask();
                        netTask.onStop += delegate(Task task)
                        {
                            JuxianzhuangActiveInfoReqNetTask returnTask = task as JuxianzhuangActiveInfoReqNetTask;
                            _blockUIInput = false;
                            if (returnTask.isSuccess)
                            {
                                this.Pause();
                                UITaskManager.Instance.StartUITask<JuXianZhuangWeiRenUITask>(typeof(JuXianZhuangWeiRenUITask).Name,
                                    delegate(JuXianZhuangWeiRenUITask JuXianZhuangtask)
                                    {
                                        // DefaultActive wins when the server sent one, otherwise
                                        // DynamicActive is used, and isDefaultActive tells the UI
                                        // which source it got.
                                        Protocol.ProJuxianzhuangActiveInfo ubSCZInfo = returnTask.Msg.DefaultActive == null ? returnTask.Msg.DynamicActive : returnTask.Msg.DefaultActive;
                                        bool isDefaultActive = returnTask.Msg.DefaultActive != null;
                                        JuXianZhuangtask.SetupForStart(ubSCZInfo, isDefaultActive,
                                            delegate
                                            {
                                                Resume();
                                            }
                                        );
                                    }
                                );
                            }
                            else
                            {
                                if (returnTask.isRelogin)
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                                }
                            }
                        };
                        netTask.Start();
                        break;
                    }

                case Config.DailyTaskType.DAILY_TASK_TYPE_DAILY_ACTIVITY:
                    {
                        //goto 活动

                        OnActivityButtonClick();
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_FUWEN_PVE_SELECT:
                    {
                        Debug.LogError("task not implemented, type: " + ctrl.TaskType);
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_ENERGY_ADVENTURE:
                    {
                        _blockUIInput = true;
                        // Fetches adventure info; the adventure UI's return callback resumes this
                        // task.
                        var netTask = new AdventrueInfoReqNetTask();
                        netTask.onStop += delegate(Task task)
                        {
                            AdventrueInfoReqNetTask returnTask = task as AdventrueInfoReqNetTask;
                            _blockUIInput = false;
                            if (returnTask.isSuccess)
                            {
                                this.Pause();
                                UITaskManager.Instance.StartUITask<AdventureUITask>(typeof(AdventureUITask).Name,
                                    delegate(AdventureUITask returnUIStartTask)
                                    {

                                        returnUIStartTask.SetupForStart(
                                            delegate
                                            {
                                                Resume();
                                            }
                                        );

                                    }
                                );
                            }
                            else
                            {
                                if (returnTask.isRelogin)
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                                }
                            }
                        };
                        netTask.Start();
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_SONG_SHUIYUN_EXPRESS:
                    {
                        //goto 送水人

                        _blockUIInput = true;
                        // Fetches express info; its return callback pauses the express UI before
                        // resuming this task.
                        var netTask = new SFExpressInfoNetTask();
                        netTask.onStop += delegate(Task task)
                        {
                            SFExpressInfoNetTask returnTask = task as SFExpressInfoNetTask;
                            _blockUIInput = false;
                            if (returnTask.isSuccess)
                            {
                                this.Pause();
                                UITaskManager.Instance.StartUITask<SFExpressageUITask>(typeof(SFExpressageUITask).Name,
                                    delegate(SFExpressageUITask returnUIStartTask)
                                    {

                                        returnUIStartTask.SetupForStart("ExpressageStart",
                                            delegate
                                            {
                                                returnUIStartTask.Pause();
                                                Resume();
                                            }
                                        );

                                    }
                                );
                            }
                            else
                            {
                                if (returnTask.isRelogin)
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                                }
                            }
                        };
                        netTask.Start();
                        break;
                    }
                case Config.DailyTaskType.DAILY_TASK_TYPE_GAME_MONEY_SUPPLEMENT:
                    {
                        //goto 招财

                        OnDailyTaskUICloseButtonClick();//share daily task ui close, so cleoar animations and so on
                        OnGameMoneyButtonClick();
                        break;
                    }

                case Config.DailyTaskType.DAILY_TASK_TYPE_FACEBOOK_SHARE:
                    {
                        OnDailyTaskUICloseButtonClick();//share daily task ui close, so cleoar animations and so on
                        OnFaceBookShareButtonClick();
                        break;
                    }


                // This task type value is treated as invalid and only logged.
                case Config.DailyTaskType.DEFAULT_USER_GUIDE_NULL:
                    {
                        Debug.LogError("invalid task type");
                        break;
                    }

            }
        }

        /// <summary>
        /// Handles the daily task info push. It ends any queued guide step, rebuilds the list from
        /// _spriteDict, and fills the two reward caches on the first push only.
        /// </summary>
        private void OnPlayerContextDailyTaskInfoAck()
        {
            this.OnUserGuideEnd();

            // The rebuilt rows relay their buttons through the window's events, which this task
            // subscribed to once.
            if (this._dailyTaskUICtrl != null && this._spriteDict != null)
            {
                this._dailyTaskUICtrl.UpdateDailyTaskListUI(this._spriteDict);
            }

            // Bonus box rewards for boxes 0, 1 and 2 are converted once; later pushes leave the
            // dictionary alone because its Count is no longer 0.
            if (this._dailyTaskBonusBoxItems.Count == 0)
            {
                Config.ConfDailyTaskBonusBox bonusBox0 = LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(0);
                List<Protocol.ProDropItemInfo> bonusBoxDropItems0 = this.GetDropItemsFromRewardList(bonusBox0.Reward);
                this._dailyTaskBonusBoxItems[0] = bonusBoxDropItems0;

                Config.ConfDailyTaskBonusBox bonusBox1 = LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(1);
                List<Protocol.ProDropItemInfo> bonusBoxDropItems1 = this.GetDropItemsFromRewardList(bonusBox1.Reward);
                this._dailyTaskBonusBoxItems[1] = bonusBoxDropItems1;

                Config.ConfDailyTaskBonusBox bonusBox2 = LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(2);
                List<Protocol.ProDropItemInfo> bonusBoxDropItems2 = this.GetDropItemsFromRewardList(bonusBox2.Reward);
                this._dailyTaskBonusBoxItems[2] = bonusBoxDropItems2;
            }


            // Per-task rewards are keyed by the task type's int value, and types with no config
            // row are skipped. They are built only while the dictionary is empty.
            if (this._dailyTaskSingleTaskItems.Count == 0)
            {
                Core.PlayerContext playerCtx = Core.GameClient.instance.playerContext;
                for (int i = 0; i < playerCtx.DailyTaskInfoList.Count; i++)
                {
                    Config.DailyTaskType taskType = (Config.DailyTaskType)Core.GameClient.instance.playerContext.DailyTaskInfoList[i].Type;
                    Config.ConfDailyTaskInfo taskInfo = LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo(taskType);
                    if (taskInfo == null)
                    {
                        continue;
                    }
                    List<Protocol.ProDropItemInfo> singleTaskRewardDropItems = this.GetDropItemsFromRewardList(taskInfo.Reward);
                    this._dailyTaskSingleTaskItems[(int)taskType] = singleTaskRewardDropItems;
                }
            }


        }

        /// <summary>
        /// A result of 0 refreshes the bonus box states; other results change nothing here.
        /// </summary>
        private void OnDailyTaskBonusBoxAck(Protocol.DailyTaskBonusBoxAck msg)
        {
            if (msg.Result == 0)
            {
                _dailyTaskUICtrl.UpdateBonusBoxState();
            }
        }

        /// <summary>
        /// The pushed number is not read. The refresh takes its state from the player context and
        /// runs only while the task is Running.
        /// </summary>
        private void OnTimeRewardNumberNtf(int timeRewardNumber)
        {
            Debug.Log("MainSceneUITask::OnTimeRewardNumberNtf");

            if (this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            UpdateDynamicDataToView();
        }

        /// <summary>
        /// Converts config bonus box rewards into protocol drop items with matching Id, Type (cast
        /// to Int32) and Num; an empty reward list gives an empty result. The overload below does
        /// the same for per-task rewards.
        /// </summary>
        private List<Protocol.ProDropItemInfo> GetDropItemsFromRewardList(List<Config.DailyTaskBonusBoxReward> _bonusRewards)
        {
            List<Protocol.ProDropItemInfo> _dropItems = new List<Protocol.ProDropItemInfo>();
            foreach (var reward in _bonusRewards)
            {
                Protocol.ProDropItemInfo dropItemInfo = new Protocol.ProDropItemInfo();
                dropItemInfo.Id = reward.Id;
                dropItemInfo.Type = (Int32)reward.Type;
                dropItemInfo.Num = reward.Num;
                _dropItems.Add(dropItemInfo);
            }
            return _dropItems;
        }

        private List<Protocol.ProDropItemInfo> GetDropItemsFromRewardList(List<Config.DailyTaskInfoReward> _taskRewards)
        {
            List<Protocol.ProDropItemInfo> _dropItems = new List<Protocol.ProDropItemInfo>();
            foreach (var reward in _taskRewards)
            {
                Protocol.ProDropItemInfo dropItemInfo = new Protocol.ProDropItemInfo();
                dropItemInfo.Id = reward.Id;
                dropItemInfo.Type = (Int32)reward.Type;
                dropItemInfo.Num = reward.Num;
                _dropItems.Add(dropItemInfo);

            }
            return _dropItems;
        }

        /// <summary>
        /// Shows the dropped items when the reply's result is 0 and logs an error otherwise.
        /// </summary>
        private void OnPlayerContextDailyTaskSingleRewardAck(Protocol.DailyTaskSingleRewardAck _msg)
        {
            if (_msg.Result == 0)
            {
                UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name,
                delegate(GetItemUITask getitemTask)
                {
                    getitemTask.SetupForStart(_msg.DropItem);
                });
            }
            else
            {
                Debug.LogError("DailyTaskSingleRewardAck result error");
            }
        }

        /// <summary>
        /// Shows the daily task list over the hub without pausing, after the DAILY level check. It
        /// then starts any loading-triggered guide registered for the DailyTaskUI location, with
        /// the same block, unblock and pause-on-next-click wiring as PostUpdateDynamicDataToView.
        /// </summary>
        private void OnDailyButtonClick()
        {
            Debug.Log("MainSceneUITask::OnDailyButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
               LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_DAILY);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            _dailyTaskUICtrl.ShowDailyTaskListUI(true);

            Config.ConfUserGuideData userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName("DailyTaskUI"));
            if (userGuideData != null && userGuideData.IsActivateByUILoading) {
                LogicData.LogicDataHelper.UserGuideUIFinishCallback finishCallback = null;
                UserGuideUITask.LaunchUserGuide(userGuideData, finishCallback,
                delegate
                {
                    _blockUIInput = true;
                }
                        ,
                  delegate
                 {
                     _blockUIInput = false;
                 });


                this.eventOnUserGuideEnd += delegate
                {
                  UITaskManager.Instance.PauseUITask("UserGuideUITask");
                };
            }
        }

        /// <summary>
        /// Opens the equipment list with no sub-type filter, pausing the hub.
        /// </summary>
        private void OnEquipmentButtonClick()
        {
            Debug.Log("MainSceneUITask::OnEquipmentButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            this.Pause();
            UITaskManager.Instance.StartUITask<EquipListUITask>(typeof(EquipListUITask).Name,
                   delegate(EquipListUITask task)
                   {
                       EquipListUITask equipListUITask = task as EquipListUITask;
                       equipListUITask.SetupForStart("EquipList", null, Config.EquipSubType.EQUIP_SUBTYPE_NON);
                   }
               );
        }

        /// <summary>
        /// Checks the DECOMPOSE level requirement, then pauses the hub and opens DecomposeUITask.
        /// </summary>
        private void OnDecomposeButtonClick()
        {
            Debug.Log("MainSceneUITask::OnDecomposeButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
              LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_DECOMPOSE);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            this.Pause();
            UITaskManager.Instance.StartUITask<DecomposeUITask>(typeof(DecomposeUITask).Name,
                   delegate(DecomposeUITask task)
                   {
                       task.SetupForStart(true, "Decompose");
                   }
               );
        }

        /// <summary>
        /// Closes the player info overlay by calling ClearContext and removing the layer.
        /// OnPlayerInfoButtonClick adds its handlers again on the next open.
        /// </summary>
        private void OnPlayerInfoUICloseButtonClick()
        {
            Debug.Log("MainSceneUITask::OnPlayerInfoUICloseButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CancelButton");
            OnUserGuideEnd();

            this._playerInfoUICtrl.ClearContext();
            SceneManager.instance.RemoveFromStack(_playerInfoUILayer);
        }

        /// <summary>
        /// Only removes the rename layer from the stack.
        /// </summary>
        private void OnReNameClose()
        {
            Debug.Log("MainSceneUITask::OnReNameClose");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CancelButton");
            OnUserGuideEnd();

            SceneManager.instance.RemoveFromStack(_renameUILayer);
        }
        /// <summary>
        /// Validates and submits a new name. The checks run in this order: empty name, rename item
        /// (skipped in UserGuide mode), then the local character check. The request's second
        /// argument is true outside UserGuide mode.
        /// </summary>
        private void OnRenameUIConfirmButtonClick(String newName)
        {
            Debug.Log("MainSceneUITask::OnRenameUIConfirmButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }
            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            Int32 itemId = LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_74).Value;
            uint hasItemNum = Core.GameClient.instance.playerContext.GetItemCountById(itemId);
            // An empty name returns without a tip; the item count has already been read by then.
            if (String.IsNullOrEmpty(newName))
            {
                return;
            }
            //for user guide change new name
            if (hasItemNum <= 0 && this._reNameTaskUICtrl.GetMode() != "UserGuide")
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NeedReNameItem", "NeedReNameItem").Value, Config.TipsVisibility.alertVisibleType);
                return;
            }
            if (!LogicData.LogicDataHelper.ConfigDataLoader.NameCharacterValidCheck(newName))
            {
                TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("IllegalName", "IllegalName").Value, Config.TipsVisibility.alertVisibleType);
                return;
            }

            _blockUIInput = true;

            var netTask = new PlayerNameChangeReqNetTask(newName, this._reNameTaskUICtrl.GetMode() != "UserGuide");
            netTask.onStop += delegate(Task task)
            {
                // _blockUIInput is cleared first because OnUserGuideChangeNameEnd, called below,
                // returns at once while it is set.
                _blockUIInput = false;
                PlayerNameChangeReqNetTask returnTask = task as PlayerNameChangeReqNetTask;
                if (returnTask.isSuccess)
                {
                    if (this._reNameTaskUICtrl.GetMode() != "UserGuide")
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ReNameSucceed", "ReNameSucceed").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    // On success the rename layer closes in both modes. In UserGuide mode the
                    // player info layer opened with it also closes and the guided flow continues.
                    SceneManager.instance.RemoveFromStack(_renameUILayer);
                    //for user guide change new name
                    if (this._reNameTaskUICtrl.GetMode() == "UserGuide")
                    {
                        SceneManager.instance.RemoveFromStack(_playerInfoUILayer);
                        OnUserGuideChangeNameEnd();
                        _reNameTaskUICtrl.EventOnRandomReNameButtonClick -= OnRandomReNameButtonClick;
                    }
                    // The close and confirm handlers are removed in both modes, the random-name
                    // handler only in UserGuide mode.
                    _reNameTaskUICtrl.EventOnCloseButtonClick -= OnReNameClose;
                    _reNameTaskUICtrl.EventOnConfirmButtonClick -= OnRenameUIConfirmButtonClick;
                    // The local name and the header take the reply's NewName, then the player info
                    // panel refreshes.
                    Core.GameClient.instance.playerContext.SetBjName(returnTask.NewName);
                    _mainSceneUICtrl.SetBJName(returnTask.NewName);
                    UpdatePlayerInfoUIDynamicDataToView();
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        // Server result codes map to specific tips, and any code not listed falls
                        // back to the generic network failure tip.
                        switch (returnTask.result)
                        {
                            case (int)Config.ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_ILLEGAL://-1
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("IllegalName", "IllegalName").Value, Config.TipsVisibility.alertVisibleType);
                                    break;
                                }
                            case (int)Config.ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_SAMENAME://-2
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Repetitive", "Repetitive").Value, Config.TipsVisibility.alertVisibleType);
                                    break;
                                }
                            case (int)Config.ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_COST://-3
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NeedReNameItem", "NeedReNameItem").Value, Config.TipsVisibility.alertVisibleType);
                                    break;
                                }
                            case (int)Config.ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_TOO_LONG://-4
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("TooLong", "TooLong").Value, Config.TipsVisibility.alertVisibleType);
                                    break;
                                }
                            default:
                                {
                                    TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                                    break;
                                }
                        }
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Final step of the guided rename. It tells the server the change-name guide stage is
        /// done, records a UserGuide event and plays the after-rename story. When the story ends it
        /// triggers the change-name guide condition, launches any loading-triggered main-scene
        /// guide and releases input.
        /// </summary>
        private void OnUserGuideChangeNameEnd()
        {
            Debug.Log("MainSceneUITask::OnUserGuideChangeNameEnd");
            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            var netTask = new UserGuideReqNetTask(userGuideStep: (Int32)Config.UserGuideTriggerStage.USER_GUIDE_CHANGE_NAME);
            netTask.onStop += delegate(Task task)
            {
                UserGuideReqNetTask returnTask = task as UserGuideReqNetTask;
                if (returnTask.isSuccess)
                {
                    DataEyeManger.instance.OnEvent("UserGuide", "CreatePlayerName");
                    StoryBoardTask storyTask = UITaskManager.Instance.StartUITask<StoryBoardTask>(typeof(StoryBoardTask).Name,

                   delegate(StoryBoardTask newTask)
                   {
                       newTask.SetupForStart(_storyBoardIdAfterCreateName);
                   }
                   );
                    storyTask.OnStoryEndEvent += delegate
                    {
                        UserGuideUITask.TriggerUserGuide(UserGuideUITask.CreateTriggerCondByChangeNameFinished());

                        Config.ConfUserGuideData userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(MainSceneUITask).Name));
                        if (userGuideData != null && userGuideData.IsActivateByUILoading)
                        {
                            LogicData.LogicDataHelper.UserGuideUIFinishCallback finishCallback = null;
                            UserGuideUITask.LaunchUserGuide(userGuideData, finishCallback,
                                delegate
                                {
                                    _blockUIInput = true;
                                }
                                        ,
                                  delegate
                                 {
                                     _blockUIInput = false;
                                 });


                            this.eventOnUserGuideEnd += delegate
                            {
                                UITaskManager.Instance.PauseUITask("UserGuideUITask");
                            };
                        }
                        // Runs right after the guide launch, so input is free once the story ends.
                        // The guide's own start delegate may block it again.
                        _blockUIInput = false;
                    };
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }


        /// <summary>
        /// Fills the rename box with a name from the config's random name source.
        /// </summary>
        private void OnRandomReNameButtonClick()
        {
            Debug.Log("MainSceneUITask::OnRandomReNameButtonClick");

            if ( _blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            string randomName = string.Empty;
            randomName = LogicData.LogicDataHelper.ConfigDataLoader.GetRandomName();
		
            _reNameTaskUICtrl.SetRandomName(randomName);
        }

        /// <summary>
        /// Checks the GALLERY level requirement, fetches gallery info and opens the book UI with
        /// its card, kongfu and equipment lists, pausing the hub. The player info panel can also
        /// reach it.
        /// </summary>
        private void OnGalleryButtonClick()
        {
            Debug.Log("MainSceneUITask::OnGalleryButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();


            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
              LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_GALLERY);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            _blockUIInput = true;
            var netTask = new GalleryInfoReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                _blockUIInput = false;
                GalleryInfoReqNetTask returnTask = task as GalleryInfoReqNetTask;
                if (returnTask.isSuccess)
                {
                    this.Pause();
                    UITaskManager.Instance.StartUITask<BookUITask>(typeof(BookUITask).Name,
                                           delegate(BookUITask bookUITask)
                                           {

                                               bookUITask.SetupForStartForOldUIState(returnTask.Msg.Cards, returnTask.Msg.Kongfu, returnTask.Msg.Equips);
                                           }
                                       );
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Opens the chat log over the hub without pausing and without calling OnUserGuideEnd.
        /// </summary>
        private void OnChatButtonClick()
        {
            Debug.Log("MainSceneUITask::OnGalleryButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            UITaskManager.Instance.StartUITask<ChatLogUITask>(typeof(ChatLogUITask).Name,
                       delegate(ChatLogUITask chatLogUITask)
                       {
                           chatLogUITask.SetupForStart(string.Empty);
                       }
                   );
        }

        /// <summary>
        /// Opens RechargeUITask on its VIP privilege page, pausing the hub.
        /// </summary>
        private void OnPrivilegeButtonClick()
        {
            Debug.Log("MainSceneUITask::OnPrivilegeButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            this.Pause();
            UITaskManager.Instance.StartUITask<RechargeUITask>(typeof(RechargeUITask).Name,
                delegate(RechargeUITask task)
                {
                    RechargeUITask rechargeTask = task as RechargeUITask;
                    rechargeTask.SetupForStart("VIPPrivilege", null);
                }
             );
        }

        #endregion
        /// <summary>
        /// Thin SDK passthroughs with no guard and no input block.
        /// </summary>
        public void OnAntiAddictionButtonClick()
        {
            Quaterex.ProjectM.SDK.SDKManager.instance.AntiAddictionQuery();
        }
        public void OnRealNameRegisterButtonClick()
        {
            Quaterex.ProjectM.SDK.SDKManager.instance.RealNameRegister();
        }

        /// <summary>
        /// Opens the kongfu list with no sub-type filter, pausing the hub.
        /// </summary>
        private void OnKongfuButtonClick()
        {
            Debug.Log("MainSceneUITask::OnKongfuButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            this.Pause();
            UITaskManager.Instance.StartUITask<KongfuListUITask>(typeof(KongfuListUITask).Name,
                       delegate(KongfuListUITask task)
                       {
                           KongfuListUITask kongfuListUITask = task as KongfuListUITask;
                           kongfuListUITask.SetupForStart("KongfuList", null, Config.KongfuSubType.KONGFU_SUBTYPE_NON);
                       }
                   );
        }
        /// <summary>
        /// Opens the activity screen directly on the first-recharge tab, without a prior info
        /// request.
        /// </summary>
        private void OnFirstRechargeButtonClick()
        {
            Debug.Log("MainSceneUITask::OnFirstRechargeButtonClick");
            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            this.Pause();
            UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name,
                delegate(GameActivityUITask task)
                {
                    GameActivityUITask gameActivityUITask = task as GameActivityUITask;
                    gameActivityUITask.SetupForStartByCustomTabType(GameActivityUIController.ActivityType.FirstRecharge);
                }
            );
        }
        /// <summary>
        /// Here the level check runs before OnUserGuideEnd, so a click rejected by the level check
        /// does not advance the guide. On success the DaoChang UI's return callback starts
        /// MainSceneUITask by name.
        /// </summary>
        private void OnDaoChangButtonClick()
        {
            Debug.Log("MainSceneUITask::OnDaoChangButtonClick");
            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            Quaterex.ProjectM.Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                      LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_DAO_CHANG);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }
            OnUserGuideEnd();

            _blockUIInput = true;
            DaoChangInfoReqNetTask netTask = new DaoChangInfoReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                _blockUIInput = false;
                DaoChangInfoReqNetTask returnTask = task as DaoChangInfoReqNetTask;
                if (returnTask.isSuccess)
                {
                    this.Pause();
                    UITaskManager.Instance.StartUITask<DaoChangUITask>(typeof(DaoChangUITask).Name,
                        delegate(DaoChangUITask uiTask) {
                            uiTask.SetupForStart(Core.GameClient.instance.playerContext.clientDaoChangInfo.State, delegate() {                               
                                UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);                               
                            });
                        }
                    );
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }
        /// <summary>
        /// Mail button: the same mail fetch as the first-recharge path in
        /// PostUpdateDynamicDataToView, followed by the mail list on success.
        /// </summary>
        private void OnMailButtonClick()
        {
            Debug.Log("MainSceneUITask::OnMailButtonClick");
            if ( _blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            _blockUIInput = true;
            var netTask = new MailBriefInfoListReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                _blockUIInput = false;
                MailBriefInfoListReqNetTask returnTask = task as MailBriefInfoListReqNetTask;
                if (returnTask.isSuccess)
                {
                    UITaskManager.Instance.StartUITask<MailListUITask>(typeof(MailListUITask).Name);
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Uses the CHARGE level requirement, the same one as the gold button. Mall info is fetched
        /// only when the player context has none yet, and both paths open MallUITask on its
        /// "GambleCharacter" page.
        /// </summary>
        private void OnMallButtonClick()
        {
            Debug.Log("MainSceneUITask::OnMallButtonClick");

            if ( _blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();
            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                      LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_CHARGE);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            if (Core.GameClient.instance.playerContext.MallInfo == null)
            {
                _blockUIInput = true;
                MallInfoReqNetTask netTask = new MallInfoReqNetTask();
                netTask.onStop += delegate(Task task)
                {
                    _blockUIInput = false;
                    MallInfoReqNetTask returnTask = task as MallInfoReqNetTask;
                    if (returnTask.isSuccess)
                    {
                        this.Pause();
                        UITaskManager.Instance.StartUITask<MallUITask>(typeof(MallUITask).Name,
                            delegate(MallUITask uiTask)
                            {
                                MallUITask task1 = uiTask as MallUITask;
                                task1.SetupForStart("GambleCharacter");
                            }
                        );
                    }
                    else
                    {
                        if (returnTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                        }
                    }
                };
                netTask.Start();
            }
            else
            {
                this.Pause();
                UITaskManager.Instance.StartUITask<MallUITask>(typeof(MallUITask).Name,
                            delegate(MallUITask uiTask)
                            {
                                MallUITask task1 = uiTask as MallUITask;
                                task1.SetupForStart("GambleCharacter");
                            }
                        );
            }
        }

        /// <summary>
        /// Opens the item list, pausing the hub.
        /// </summary>
        private void OnPackageButtonClick()
        {
            Debug.Log("MainSceneUITask::OnPackageButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();


            this.Pause();
            UITaskManager.Instance.StartUITask<ItemListUITask>(typeof(ItemListUITask).Name,
                   delegate(ItemListUITask task)
                   {
                       ItemListUITask qsrTask = task as ItemListUITask;
                       qsrTask.SetupForStart(true);
                   }
               );
        }

        /// <summary>
        /// Checks the PVE_EVENT level requirement, then fetches the same Juxianzhuang active info
        /// as the daily go-to case but opens PVEEventUITask with the whole reply.
        /// </summary>
        private void OnPVEExButtonClick()
        {
            Debug.Log("MainSceneUITask::OnPVEExButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("FunctionButton");
            OnUserGuideEnd();

            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_PVE_EVENT);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            _blockUIInput = true;
            var netTask = new JuxianzhuangActiveInfoReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                JuxianzhuangActiveInfoReqNetTask returnTask = task as JuxianzhuangActiveInfoReqNetTask;
                _blockUIInput = false;
                if (returnTask.isSuccess)
                {
                    this.Pause();
                    UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name,
                        delegate(PVEEventUITask startTask)
                        {
                            startTask.SetupForStart(returnTask.Msg);
                        }
                    );
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }

        /// <summary>
        /// Hands off to EnterArenaUI, which checks the guard again.
        /// </summary>
        private void OnPVPButtonClick()
        {
            Debug.Log("MainSceneUITask::OnPVPButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("FunctionButton");
            OnUserGuideEnd();

            EnterArenaUI();
        }

        /// <summary>
        /// Checks the guard and the PVP level requirement, fetches arena info, then pauses the hub
        /// and opens the arena UI with the reply.
        /// </summary>
        private void EnterArenaUI() {
            Debug.Log("MainSceneUITask::EnterArenaUI");
            if ( _blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_PVP);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            _blockUIInput = true;
            var netTask = new PVPArenaInfoReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                _blockUIInput = false;
                PVPArenaInfoReqNetTask returnTask = task as PVPArenaInfoReqNetTask;
                if (returnTask.isSuccess)
                {
                    this.Pause();
                    UITaskManager.Instance.StartUITask<PvpArenaUITask>(typeof(PvpArenaUITask).Name,
                        delegate(PvpArenaUITask uiTask)
                        {
                            uiTask.SetupForStart(returnTask.Msg);
                        }
                    );
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();                
        }
       
        /// <summary>
        /// Opens settings without pausing the hub.
        /// </summary>
        private void OnSettingsButtonClick()
        {
            Debug.Log("MainSceneUITask::OnSetupButtonClick");

            if ( _blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

        
            UITaskManager.Instance.StartUITask<SettingsUITask>(typeof(SettingsUITask).Name);
        }

        /// <summary>
        /// Checks the GUILD level requirement and fetches guild info. A guild id that is non-empty
        /// and not "0" then opens the guild detail; anything else opens the list-and-create screen.
        /// </summary>
        protected void OnGuildButtonClick()
        {

            Debug.Log("MainSceneUITask::OnGuildButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();
    
            Debug.Log("MainSceneUITask::Guild");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Config.ConfMainSceneUIFunctionLevelRequirement levelRequirement =
                LogicData.LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(Config.UIFunctionType.UI_FUNCTION_TYPE_GUILD);
            if (Core.GameClient.instance.playerContext.bjLevel < levelRequirement.NeedLevel)
            {
                TipsBoxTask.Show(levelRequirement.LowerLevelInfo, Config.TipsVisibility.alertVisibleType);
                return;
            }

            this._blockUIInput = true;
            OnGuildInfoReqNetTask netTask = new OnGuildInfoReqNetTask();
            netTask.onStop += delegate(Task task)
            {
                this._blockUIInput = false;
                OnGuildInfoReqNetTask returnTask = task as OnGuildInfoReqNetTask;
                if (returnTask.isSuccess)
                {
                    this.Pause();
                    if (!string.IsNullOrEmpty(Core.GameClient.instance.playerContext.GuildCtx.guildId) && Core.GameClient.instance.playerContext.GuildCtx.guildId != "0")
                    {
                        UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name,
                             delegate(GuildDetailInfoUITak guildTask)
                             {
                                 guildTask.SetupForStart("DetailInfo");
                             }
                       );
                    }
                    else
                    {
                        UITaskManager.Instance.StartUITask<GuildListAndCreateUITak>(typeof(GuildListAndCreateUITak).Name);
                    }
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", "NetTaskFailRelogin").Value, Config.TipsVisibility.alertVisibleType);
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", "NetTaskFail").Value, Config.TipsVisibility.alertVisibleType);
                    }
                }
            };
            netTask.Start();
        }

       

        /// <summary>
        /// Only plays the click sound and advances the guide.
        /// </summary>
        protected void OnOtherButtonClick()
        {

            Debug.Log("MainSceneUITask::OnOtherButtonClick");

            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();
        }
        /// <summary>
        /// A tourist login can share only when the Facebook binding preference stored under
        /// SettingsUITask's key is 1; otherwise a fixed literal tip shows. Before the panel opens,
        /// it is filled with the reward amount from a configurable constant and the count from the
        /// share task's first reward entry.
        /// </summary>
        private void OnFaceBookShareButtonClick()
        {
            Debug.Log("MainSceneUITask::OnFaceBookShareButtonClick");
            if (_blockUIInput || this.state != Quaterex.ProjectM.Core.TaskState.Running)
            {
                return;
            }

            Quaterex.ProjectM.CommonUtility.PMCommonUtility.PlaySoundWithID("CommonButton");

            if (Core.GameClient.instance.IsTouristLogin)
            {
                if (!(UnityEngine.PlayerPrefs.HasKey(SettingsUITask.strPrefKeyForFacebookBinding) && UnityEngine.PlayerPrefs.GetInt(SettingsUITask.strPrefKeyForFacebookBinding) == 1))
                {
                    TipsBoxTask.Show("抱歉，访客身份无法分享", Config.TipsVisibility.alertVisibleType);
                    return;
                }
            }

            OnUserGuideEnd();
            Config.ConfDailyTaskInfo taskConfigInfo = LogicData.LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo(Config.DailyTaskType.DAILY_TASK_TYPE_FACEBOOK_SHARE);

            int shareGameMoney = LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst(Config.ConfigableConstId.CONFIG_CONSTANTS_ID_170).Value;
             int shareTimes= (int)taskConfigInfo.Reward[0].Num;            
             this._mainSceneUICtrl.FaceBookShare.InitFaceBookShare(shareGameMoney, shareTimes);
             this._mainSceneUICtrl.FaceBookShare.ShowAndHide(true);
        }
        /// <summary>
        /// Called at the start of most click handlers. It runs and clears any queued guide-end
        /// callback, then launches a guide for this screen that triggers on click, if one exists,
        /// and queues the next pause. Clearing before the new += keeps the new callback for the
        /// following click.
        /// </summary>
        protected override void OnUserGuideEnd()
        {
            if (this.eventOnUserGuideEnd != null)
            {
                this.eventOnUserGuideEnd();
                eventOnUserGuideEnd = null;
            }

            Config.ConfUserGuideData userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(MainSceneUITask).Name));
            if (userGuideData != null && userGuideData.IsActivateByUIClicked)
            {
                LogicData.LogicDataHelper.UserGuideUIFinishCallback finishCallback = null;
                UserGuideUITask.LaunchUserGuide(userGuideData, finishCallback,
                 delegate
                 {
                     _blockUIInput = true;
                 }
                        ,
                  delegate
                 {
                     _blockUIInput = false;
                 });

                this.eventOnUserGuideEnd += delegate
                {
                    UITaskManager.Instance.PauseUITask("UserGuideUITask");
                };
            }

        }


        #region 属性
        /// <summary>
        /// Aliases for the base class's _uiLayer and _uiCtrl. The controller getter uses as, so it
        /// yields null when _uiCtrl holds another type.
        /// </summary>
        private QuaterexScreenLayer _mainSceneUILayer
        {
            get { return _uiLayer; }
            set { _uiLayer = value; }
        }
        private MainSceneUIController _mainSceneUICtrl
        {
            get { return _uiCtrl as MainSceneUIController; }
            set { _uiCtrl = value; }
        }

        /// <summary>
        /// Layers created in StartLoadLayerRes and destroyed in OnStop.
        /// </summary>
        private QuaterexScreenLayer _bgLayer;
        private QuaterexScreenLayer _characterShowLayer;
        private QuaterexScreenLayer _playerInfoUILayer;
        private QuaterexScreenLayer _dailyTaskUILayer;
        private QuaterexScreenLayer _renameUILayer;

        /// <summary>
        /// Sub-controllers found in OnLoadResComplete and cleared in OnStop.
        /// </summary>
        private MainSceneCharacterShowController _charShowCtrl;
        private PlayerInfoUIController _playerInfoUICtrl;
        private DailyTaskListUIController _dailyTaskUICtrl;
        private RenameUIController _reNameTaskUICtrl;

        /// <summary>
        /// Instantiated character models in battle-team order, at most five, owned by this task and
        /// replaced in OnDynamicResLoadFinished.
        /// </summary>
        private System.Collections.Generic.List<UnityEngine.GameObject> _cardModelList = new System.Collections.Generic.List<UnityEngine.GameObject>();

        /// <summary>
        /// Loaded shadow prefab that OnDynamicResLoadFinished clones under each model; OnStop drops
        /// the reference.
        /// </summary>
        protected UnityEngine.GameObject mCharacterShadowPrefab = null;



        /// <summary>
        /// Queued callbacks that OnUserGuideEnd runs once and then clears; OnPause and OnStop drop
        /// them without running them.
        /// </summary>
        private event Action eventOnUserGuideEnd;


        /// <summary>
        /// Reward caches keyed by bonus box index (0-2) and by daily task type value, filled in
        /// OnPlayerContextDailyTaskInfoAck.
        /// </summary>
        private System.Collections.Generic.Dictionary<Int32, System.Collections.Generic.List<Protocol.ProDropItemInfo>> _dailyTaskBonusBoxItems = new System.Collections.Generic.Dictionary<Int32, System.Collections.Generic.List<Protocol.ProDropItemInfo>>();
        private System.Collections.Generic.Dictionary<Int32, System.Collections.Generic.List<Protocol.ProDropItemInfo>> _dailyTaskSingleTaskItems = new System.Collections.Generic.Dictionary<Int32, System.Collections.Generic.List<Protocol.ProDropItemInfo>>();
        /// <summary>
        /// Start-mode flags set by the SetupForStart methods and each cleared when used.
        /// </summary>
        private bool _isFromLogIn;
        private bool _isForGettingFirstRechargeGift;
        #endregion

        /// <summary>
        /// Tick accumulators in seconds: the last stamina refresh time, the talk counter, and the
        /// announcement counter.
        /// </summary>
        private float lastTimeInfoUpdateTime = 0.0f;
        private float lastCharacterChangeAnimationUpdateTime = 0.0f;
        private float nextBroadcastDelayUpdateTime = 0.0f;
        private float broadcastUpdateDateTime = 0.0f;
        /// <summary>
        /// Talk threshold out of 10000 and the talk period and duration in seconds, all set in
        /// OnStart; see OnTick.
        /// </summary>
        private Int32 characterTalkProbability = 0;
        private float characterTalkPeriod = 0.0f;
        private float characterTalkDurationTime = 0.0f;

        /// <summary>
        /// Value returned by the last SetTitleAdvertiseText call. It differs from
        /// nextBroadcastDelayUpdateTime, the configured base delay, only in letter case.
        /// </summary>
        private float NextBroadcastDelayUpdateTime = 0.0f;
        /// <summary>
        /// Set around net requests, stories and guides, and every guarded handler returns while it
        /// is true.
        /// </summary>
        private bool _blockUIInput = false;

        /// <summary>
        /// Team timestamp of the current models. It stays at default(DateTime), the minimum value,
        /// until the first model build.
        /// </summary>
        private System.DateTime _lastBattleTeamInfoUpdateTime = new System.DateTime();


    }
}
