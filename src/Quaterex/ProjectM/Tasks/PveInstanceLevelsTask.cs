/*
 * Drives the PVE chapter levels screen. The selection lives in three fields, and Instance,
 * Difficulty and Level resolve them on every read with fallbacks: chapter id 0 means the current
 * chapter, a difficulty not found means easy, and a level not found means the last unlocked one.
 * Loading collects drop icons for every level of every difficulty; OnLoadResComplete then wires
 * the controller once and draws. Each handler either changes the selection and redraws or hands
 * off. A fight stops this task and starts a battle task, and a box pauses it for the box screen. A
 * sweep or a refresh blocks input around a net task and redraws on success.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A chapter's levels by difficulty, with stars, locks and the star boxes. Clicking the selected
    /// level again, or the fight button, starts its battle; a level of three stars can be swept, a
    /// level whose challenges are used can be refreshed for gold; a box shows its reward and opens.
    /// While a user guide at this screen names UserGuidePveBattleTask, the fight is that guided one.
    /// </summary>
    public class PveInstanceLevelsTask : UITaskBase
    {
        private int _instanceId;
        private int _levelId;
        private string _difficulty;
        /// <summary>
        /// Set on each redraw from the user guide at this screen, and read by the fight button.
        /// </summary>
        private bool _isGuideBattle;
        private Action _returnAction;

        public PveInstanceLevelsTask() : base(typeof(PveInstanceLevelsTask).Name)
        {
        }

        /// <summary>
        /// The chapter to show, and the level and difficulty (an InstanceDifficultType name) to
        /// select; 0 and null select the chapter's furthest open level of its easy difficulty.
        /// Return goes to the returnAction's screen when one is given, else to the chapters.
        /// </summary>
        public void SetupForStart(int instanceId, int levelId, string difficulty, Action returnAction = null)
        {
            _returnAction = returnAction;
            _instanceId = instanceId;
            _levelId = levelId;
            _difficulty = difficulty;
        }

        private PveInstanceLevelsUIController _ctrl
        {
            get { return _uiCtrl as PveInstanceLevelsUIController; }
        }

        private ClientPveInstanceInfo Instance
        {
            get
            {
                PlayerContext playerContext = GameClient.instance.playerContext;
                // A chapter id of 0 uses the player's current chapter. If no chapter is found, the
                // first chapter of the sorted list is used.
                ClientPveInstanceInfo instance = playerContext.GetInstanceInfoById(_instanceId != 0 ? _instanceId : playerContext.currInstanceId);
                if (instance == null)
                {
                    var instances = new List<ClientPveInstanceInfo>();
                    playerContext.GetSortedClientInstanceList(instances);
                    instance = instances[0];
                }
                return instance;
            }
        }

        private ClientPveInstanceDifficultInfo Difficulty
        {
            // When GetDifficultInfo returns null for the stored name, the chapter's easy
            // difficulty is used.
            get { return Instance.GetDifficultInfo(_difficulty) ?? Instance.DifficultEasyInfo; }
        }

        private ClientPveLevelInfo Level
        {
            // When GetLevelById finds nothing for the stored id, the level that
            // GetLastUnlockedLevel names is used. Because this runs on each read, the fallback
            // follows the current unlocks.
            get { return Difficulty.GetLevelById(_levelId) ?? Difficulty.GetLevelById(Difficulty.GetLastUnlockedLevel()); }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("PveInstanceLevelsUIPrefab", ScreenLayerType.UI, ResourcePathHelper.GetResPath("PveInstanceLevelsUIPrefab"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        /// <summary>
        /// The icons of every drop of the chapter's levels.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // The levels of every difficulty are walked, not only the shown one, so the set also
            // covers any tab the player switches to.
            foreach (ClientPveInstanceDifficultInfo difficulty in Instance.DifficultList)
            {
                foreach (ClientPveLevelInfo level in difficulty.LevelList)
                {
                    foreach (ProDropItemInfo drop in Drops(level))
                    {
                        string icon, itemName;
                        bool isFragment = false;
                        PlayerContext.GetDetailFromDropItemInfo(drop, out icon, out itemName, ref isFragment);
                        // Empty icons are skipped. The key check keeps Dictionary.Add from
                        // throwing when two drops share an icon.
                        if (!string.IsNullOrEmpty(icon) && !spriteDict.ContainsKey(icon))
                        {
                            spriteDict.Add(icon, new SpriteInfo(icon));
                        }
                    }
                }
            }
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            // Handlers are hooked only when the controller is first found, so a task that loads
            // again does not subscribe them twice.
            if (_uiCtrl == null)
            {
                // Passing true includes inactive children; the first controller found is used.
                _uiCtrl = _uiLayer.GetComponentsInChildren<PveInstanceLevelsUIController>(true)[0];
                _ctrl.EventOnDifficultyTabClick += OnDifficultyTabClick;
                _ctrl.EventOnLevelItemClick += OnLevelItemClick;
                _ctrl.EventOnBoxItemClick += OnBoxItemClick;
                _ctrl.EventOnFightButtonClick += OnFightButtonClick;
                _ctrl.EventOnSweepButtonClick += OnSweepButtonClick;
                _ctrl.EventOnRefreshButtonClick += OnRefreshButtonClick;
                _ctrl.EventOnReturnButtonClick += OnReturnButtonClick;
                _ctrl.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
            }
            UpdateDynamicDataToView();
            // Input is released only after the first draw.
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // Level is resolved once here, so the list highlight, the detail panel and the drops
            // all use the same level.
            ClientPveLevelInfo level = Level;
            _ctrl.SetInstanceInfo(Instance, Difficulty);
            _ctrl.SetLevels(Difficulty.LevelList, level);
            _ctrl.SetBoxes(Difficulty);
            var names = new List<string>();
            var sprites = new List<SpriteInfo>();
            var fragments = new List<bool>();
            foreach (ProDropItemInfo drop in Drops(level))
            {
                string icon, itemName;
                bool isFragment = false;
                PlayerContext.GetDetailFromDropItemInfo(drop, out icon, out itemName, ref isFragment);
                SpriteInfo sprite;
                names.Add(itemName);
                // A null icon, or one missing from _spriteDict, gets an empty sprite. That keeps
                // names, sprites and fragments the same length, each matching the drops index by
                // index.
                sprites.Add(icon != null && _spriteDict.TryGetValue(icon, out sprite) ? sprite : new SpriteInfo(string.Empty));
                fragments.Add(isFragment);
            }
            _ctrl.SetSelectedLevel(level, names, sprites, fragments);

            ConfUserGuideData guide = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(PveInstanceLevelsTask).Name));
            // The fight button starts the guided battle only while the guide for this screen has
            // UserGuidePveBattleTask as its Param.
            _isGuideBattle = guide != null && guide.Param == typeof(UserGuidePveBattleTask).Name;
            if (guide != null && guide.IsActivateByUILoading)
            {
                // A guide set to activate on UI loading starts here, with this task's block and
                // unblock methods as its callbacks.
                UserGuideUITask.LaunchUserGuide(guide, null, BlockUIInput, UnblockUIInput);
            }
        }

        /// <summary>
        /// What a level may drop: its wave drops, then its boss drops.
        /// </summary>
        private static List<ProDropItemInfo> Drops(ClientPveLevelInfo level)
        {
            var drops = new List<ProDropItemInfo>();
            // Each entry counts as one item. For example, two wave entries and one boss entry give
            // three drops, with the wave ones first.
            foreach (PveLevelInfoItemDropList item in level.ConfPveLevelInfo.ItemDropList)
            {
                drops.Add(new ProDropItemInfo { Type = (int)item.Type, Id = item.Id, Num = 1 });
            }
            // Boss drops come from a dictionary keyed by item type, so there is at most one per
            // type, in the dictionary's enumeration order.
            foreach (KeyValuePair<ItemType, int> item in level.BossbonusItemList)
            {
                drops.Add(new ProDropItemInfo { Type = (int)item.Key, Id = item.Value, Num = 1 });
            }
            return drops;
        }

        private void OnDifficultyTabClick(InstanceDifficultType difficulty)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            _difficulty = difficulty.ToString();
            // Level id 0 is looked up in the new difficulty; when nothing is found, Level falls
            // back to that difficulty's last unlocked level.
            _levelId = 0;
            UpdateDynamicDataToView();
        }

        private void OnLevelItemClick(PveInstanceLevelItemController item)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (item.Level.IsLock)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevel_Locked", "PveLevel_Locked").Value, 2);
                return;
            }
            // A click on the level already selected starts its fight, so the first click selects
            // and the second click fights.
            if (item.Level == Level)
            {
                OnFightButtonClick();
                return;
            }
            _levelId = item.Level.LevelId;
            UpdateDynamicDataToView();
        }

        private void OnFightButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            // The selection is copied into locals before Stop, so the battle's setup callback gets
            // these objects instead of resolving them later through the properties.
            ClientPveInstanceInfo instance = Instance;
            ClientPveInstanceDifficultInfo difficulty = Difficulty;
            ClientPveLevelInfo level = Level;
            // For example, 3 completed out of 3 allowed shows the limit tip and neither stops this
            // task nor starts a battle.
            if (level.CompletedCountToday >= level.MaxChallengeCount)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevel_ChallengeCountMax", "PveLevel_ChallengeCountMax").Value, 2);
                return;
            }
            PMCommonUtility.PlaySoundWithID("FunctionButton");
            Stop();
            if (_isGuideBattle)
            {
                UITaskManager.Instance.StartUITask<UserGuidePveBattleTask>(typeof(UserGuidePveBattleTask).Name, task => task.SetupForStart(instance, difficulty, level));
                return;
            }
            UITaskManager.Instance.StartUITask<PveBattleTask>(typeof(PveBattleTask).Name, task => task.SetupForStart(instance, difficulty, level));
        }

        private void OnSweepButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            ClientPveLevelInfo level = Level;
            if (level.CompletedCountToday >= level.MaxChallengeCount)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevel_ChallengeCountMax", "PveLevel_ChallengeCountMax").Value, 2);
                return;
            }
            // Sweep and refresh follow the same steps: block input, send the net task, unblock in
            // onStop, then redraw on success or show the net failure tip.
            BlockUIInput();
            // The request takes the resolved chapter, difficulty type and level ids, not the raw
            // stored fields, which may be 0 or null.
            var netTask = new InstanceSweepReqNetTask(Instance.InstanceId, Difficulty.diffcultType, level.LevelId);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (((InstanceSweepReqNetTask)task).isSuccess)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevel_SweepDone", "PveLevel_SweepDone").Value, 2);
                    UpdateDynamicDataToView();
                }
                else
                {
                    ShowNetFail((NetworkTransactionTask)task);
                }
            };
            netTask.Start();
        }

        private void OnRefreshButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            PlayerContext playerContext = GameClient.instance.playerContext;
            int instanceId = Instance.InstanceId;
            InstanceDifficultType difficulty = Difficulty.diffcultType;
            int levelId = Level.LevelId;
            // A release count of 0 means no refresh remains: the tip shows, and no gold check or
            // request follows.
            if (playerContext.GetPveLevelReleaseRefreshCount(instanceId, difficulty, levelId) == 0)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveLevel_RefreshCountMax", "PveLevel_RefreshCountMax").Value, 2);
                return;
            }
            // When CheckGold returns false, the refresh stops here; the callback it receives
            // starts this screen again by name.
            if (!UITaskManager.CheckGold(playerContext.GetPveLevelRefreshCost(instanceId, difficulty, levelId), this, () => UITaskManager.Instance.StartUITask<PveInstanceLevelsTask>(name)))
            {
                return;
            }
            BlockUIInput();
            var netTask = new InstanceChallengeRefreshReqNetTask(instanceId, difficulty, levelId);
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (((InstanceChallengeRefreshReqNetTask)task).isSuccess)
                {
                    UpdateDynamicDataToView();
                }
                else
                {
                    ShowNetFail((NetworkTransactionTask)task);
                }
            };
            netTask.Start();
        }

        private static void ShowNetFail(NetworkTransactionTask task)
        {
            // isRelogin chooses which string table entry the tip shows.
            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(task.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail").Value, 2);
        }

        private void OnBoxItemClick(PveInstanceLevelsBoxItemController box)
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // The chapter and difficulty are copied into locals before Pause, while the box index
            // is read when the setup callback runs. Pause, not Stop, is used here, and the box
            // screen's return starts this task again by name.
            int instanceId = Instance.InstanceId;
            InstanceDifficultType difficulty = Difficulty.diffcultType;
            Pause();
            UITaskManager.Instance.StartUITask<PveInstanceLevelsBoxRewardUITask>(typeof(PveInstanceLevelsBoxRewardUITask).Name, task => task.SetupForStart(instanceId, difficulty, box.BoxIndex));
        }

        private void OnReturnButtonClick()
        {
            if (IsInputIgnored())
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            Stop();
            if (_returnAction != null)
            {
                _returnAction();
                return;
            }
            UITaskManager.Instance.StartUITask<PveInstanceTask>(typeof(PveInstanceTask).Name);
        }
    }
}
