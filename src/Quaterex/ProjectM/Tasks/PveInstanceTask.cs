/*
 * Shows the sorted PVE chapter list and opens a chapter's levels. Once the layer has loaded, it is
 * pushed on the scene stack and the controller's chapter and main-UI clicks are wired. The view is
 * then filled from the player context and input is unblocked. A chapter click either shows a
 * locked tip, or pauses this task and starts PveInstanceLevelsTask for that chapter's instance id.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the PVE chapters with their stars; a locked one tells so, an open one shows its levels.
    /// </summary>
    public class PveInstanceTask : UITaskBase
    {
        public PveInstanceTask() : base(typeof(PveInstanceTask).Name)
        {
        }

        private PveInstanceUIController _ctrl
        {
            get { return _uiCtrl as PveInstanceUIController; }
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("PveInstanceUIPrefab", ScreenLayerType.UI, ResourcePathHelper.GetResPath("PveInstanceUIPrefab"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(_uiLayer);
            // The controller is looked up and its events hooked only on the first load, so a later
            // reload of the same layer does not add the handlers twice.
            if (_uiCtrl == null)
            {
                _uiCtrl = _uiLayer.GetComponentsInChildren<PveInstanceUIController>(true)[0];
                _ctrl.EventOnChapterItemClick += OnChapterItemClick;
                _ctrl.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // A new list is filled by the player context on every redraw, so each draw starts from
            // an empty list.
            var instances = new List<ClientPveInstanceInfo>();
            GameClient.instance.playerContext.GetSortedClientInstanceList(instances);
            _ctrl.SetChapters(instances);
        }

        private void OnChapterItemClick(PveInstanceChapterItemController item)
        {
            // Clicks are dropped while input is blocked or the task is not running, for example
            // while it is paused under the levels screen.
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (item.Instance.IsLock)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PveInstance_Locked", "PveInstance_Locked").Value, 2);
                return;
            }
            Pause();
            UITaskManager.Instance.StartUITask<PveInstanceLevelsTask>(typeof(PveInstanceLevelsTask).Name, task => task.SetupForStart(item.Instance.InstanceId, 0, null));
        }
    }
}
