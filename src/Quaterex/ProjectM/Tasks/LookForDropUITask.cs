/*
 * Shows where an item or a card's fragments drop. The two SetupForStart forms fill the name, the
 * held count and the drop list from the player context's dictionaries, and they pause the source
 * screens. On load the controller's two events are wired once and each drop becomes one line of
 * text. Close pauses this task and runs the return action. A level click pauses it and opens
 * PveInstanceLevelsTask, whose return action starts LookForDropUITask again by name.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows how many of an item or of a card's fragments are held and the levels that drop them
    /// (the drop data PlayerContext fills from the levels' drop lists); a level's button opens it.
    /// The source screens are paused while it shows; closing runs the return action.
    /// </summary>
    public class LookForDropUITask : UITaskBase
    {
        private string _itemName;
        /// <summary>
        /// A string because it takes two forms: an item's plain count, or a fragment's held count
        /// over the needed count.
        /// </summary>
        private string _count;
        private List<FragmentDropInfo> _drops;
        private Action _returnAction;

        public LookForDropUITask() : base(typeof(LookForDropUITask).Name)
        {
        }

        /// <summary>
        /// Null entries in srcTasks are skipped when pausing.
        /// </summary>
        public void SetupForStart(ClientItemInfo itemInfo, UITaskBase[] srcTasks, Action returnAction)
        {
            _itemName = itemInfo.confItem.Name;
            _count = itemInfo.Count.ToString();
            _drops = DropsOf(GameClient.instance.playerContext.ItemDropDict, itemInfo.confItem.ID);
            PauseSources(srcTasks);
            _returnAction = returnAction;
        }

        /// <summary>
        /// The leave action runs right after the source is paused and before the return action is
        /// stored.
        /// </summary>
        public void SetupForStart(ClientCardFragmentInfo fragmentInfo, UITaskBase srcTask, Action returnAction, Action leaveAction, bool isHighStar)
        {
            _itemName = fragmentInfo.CardName;
            // For example, CurrCount 3 and CombineCount 10 give "3/10".
            _count = fragmentInfo.CurrCount + "/" + fragmentInfo.CombineCount;
            _drops = DropsOf(GameClient.instance.playerContext.CardFragmentDropDict, fragmentInfo.CardId);
            PauseSources(new UITaskBase[] { srcTask });
            if (leaveAction != null)
            {
                leaveAction();
            }
            _returnAction = returnAction;
        }

        /// <summary>
        /// An id with no entry gives a new empty list, so the screen shows no levels.
        /// </summary>
        private static List<FragmentDropInfo> DropsOf(Dictionary<int, List<FragmentDropInfo>> dropDict, int id)
        {
            List<FragmentDropInfo> drops;
            return dropDict.TryGetValue(id, out drops) ? drops : new List<FragmentDropInfo>();
        }

        private static void PauseSources(UITaskBase[] srcTasks)
        {
            foreach (UITaskBase task in srcTasks)
            {
                if (task != null)
                {
                    task.Pause();
                }
            }
        }

        private LookForDropUIController _dropCtrl
        {
            get { return _uiCtrl as LookForDropUIController; }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("LookForDropUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("LookForDropUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            // The handlers are wired only on the first load, so a later load does not add them
            // twice.
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<LookForDropUIController>(true)[0];
                _dropCtrl.EventOnCloseButtonClick += OnCloseButtonClick;
                _dropCtrl.EventOnDropLevelClick += OnDropLevelClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // The level's format comes from the string table with a fallback, filled with the
            // instance name, its difficulty and the level's config name; the lines keep the order
            // of _drops.
            var levels = _drops.ConvertAll(drop => string.Format(
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("LookForDrop_Level", "{0} {1}: {2}").Value,
                drop.GetPveInstanceName(), drop.GetPveInstanceDifficultyInfo(), LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(drop.PveLevelId).Name));
            _dropCtrl.SetDropInfo(_itemName, _count, levels);
        }

        private void OnCloseButtonClick()
        {
            // Clicks are ignored while input is blocked or the task is not running.
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            Pause();
            if (_returnAction != null)
            {
                _returnAction();
            }
        }

        /// <summary>Opens the instance's levels at the dropping level, in its difficulty.</summary>
        private void OnDropLevelClick(int index)
        {
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // The index lines up with _drops because the lines were built from it in the same
            // order.
            FragmentDropInfo drop = _drops[index];
            Pause();
            // The difficulty is passed by name after adding 1, so difficultyId 0 gives the name of
            // the InstanceDifficultType member whose value is 1.
            UITaskManager.Instance.StartUITask<PveInstanceLevelsTask>(typeof(PveInstanceLevelsTask).Name, task =>
                task.SetupForStart(drop.PveInstanceId, drop.PveLevelId, ((InstanceDifficultType)(drop.difficultyId + 1)).ToString(),
                    () => UITaskManager.Instance.StartUITask<LookForDropUITask>(typeof(LookForDropUITask).Name)));
        }
    }
}
