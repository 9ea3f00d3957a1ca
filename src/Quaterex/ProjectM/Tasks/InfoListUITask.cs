/*
 * Shows a popup listing text lines. SetupForStart copies the lines, the layer loads, the
 * controller is bound once and given the list, and the close button pauses the task.
 */
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    public class InfoListUITask : UITaskBase
    {
        /// <summary>
        /// The task keeps its own list. SetupForStart clears it and then copies the caller's lines,
        /// so lines from an earlier run do not remain and later edits to the caller's list do not
        /// show; a null argument makes AddRange throw.
        /// </summary>
        List<string> _infoList = new List<string>();

        public InfoListUITask() : base(typeof(InfoListUITask).Name)
        {
        }

        public void SetupForStart(List<string> infoList)
        {
            _infoList.Clear();
            _infoList.AddRange(infoList);
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            var sceneMgr = SceneManager.instance;
            _uiLayer = sceneMgr.FindOrCreateLayer("InfoListUIPrefab", ScreenLayerType.UI, new string[]
            {
                    ResourcePathHelper.GetResPath("InfoListUIPrefab"),
            });

            _uiLayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// No data cache and no sprites are needed; the view uses only the stored strings.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl()
        {

        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
        }

        protected override void OnLoadResComplete()
        {
            Debug.Log(this.GetType().Name + "::OnLoadResComplete");

            var sceneMgr = SceneManager.instance;
            sceneMgr.PushStack(_uiLayer);
            if (_baseController == null)
            {
                InfoListUIController[] controllers = _uiLayer.GetComponentsInChildren<InfoListUIController>(true);
                if (controllers.Length == 0)
                {
                    throw new Exception("InfoListUIController can not find");
                }
                _baseController = controllers[0];
                _baseController.eventOnCloseButtonClick += OnCloseButtonClick;
            }

            UpdateDynamicDataToView();

            UnblockUIInput();
        }

        /// <summary>
        /// The handler is removed once this layer reports LoadOk while the task is not stopped. The
        /// completion check still runs on every event, whichever layer sent it.
        /// </summary>
        protected override void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            if (layerName == _uiLayer.name && eventName == ScreenLayerEvent.LoadOk && state != TaskState.Stopped)
            {
                _uiLayer.events -= OnLayerLoadFinished;
            }

            if (CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            _baseController.UpdateInfoItems(_infoList);
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        #region UI_Callback

        /// <summary>
        /// Ignored unless the task is running and the UI is unlocked; otherwise it plays the sound
        /// and pauses the task.
        /// </summary>
        public void OnCloseButtonClick()
        {
            if (state != TaskState.Running || uiLocked)
                return;
          
            PMCommonUtility.PlaySoundWithID("CommonButton");
            Pause();
        }

        #endregion UI_Callback

        InfoListUIController _baseController
        {
            get
            {
                return _uiCtrl as InfoListUIController;
            }
            set
            {
                _uiCtrl = value;
            }
        }
    }
}
