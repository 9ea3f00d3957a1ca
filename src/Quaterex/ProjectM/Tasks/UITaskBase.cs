using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A screen: loads its layers and dynamic sprites with input blocked, then shows its data. The
    /// view is refreshed on resume; the layer leaves the stack on pause and is destroyed on stop.
    /// </summary>
    public class UITaskBase : Task
    {
        protected const string UVParam_DataCacheUpdated = "[DataCacheUpdated]";
        protected const string UVParam_DyResLoaded = "[DyResLoaded]";

        protected QuaterexScreenLayer _uiLayer;
        protected UIControllerBase _uiCtrl;
        protected Dictionary<string, SpriteInfo> _spriteDict = new Dictionary<string, SpriteInfo>();
        protected string _storedUpdateViewParam = "";
        protected bool _isDynamicResLoaded;
        protected bool _isBlockUIInput;

        // Names under which the subclasses read the same input lock.
        protected bool uiLocked { get { return _isBlockUIInput; } }
        protected bool bpc { get { return _isBlockUIInput; } }
        protected bool isBlockingInput { get { return _isBlockUIInput; } }
        protected bool isBlockUIInput { get { return _isBlockUIInput; } }
        protected bool isInInputBlocked { get { return _isBlockUIInput; } }
        protected bool isPauseUpdateUI { get { return _isBlockUIInput; } }
        protected bool isUserGuideActivated { get { return _isBlockUIInput; } }

        public UITaskBase(string name) : base(name)
        {
        }

        public void BlockUIInput()
        {
            _isBlockUIInput = true;
        }

        public void UnblockUIInput()
        {
            _isBlockUIInput = false;
        }

        public bool IsBlockUIInput()
        {
            return _isBlockUIInput;
        }

        protected override bool OnStart()
        {
            BlockUIInput();
            if (IsNeedUpdateDynamicDataCache())
            {
                UpdateDynamicDataCache();
            }
            StartLoadLayerRes(OnLayerLoadFinished);
            StartLoadDynamicRes(OnDynamicResLoadFinished);
            return true;
        }

        protected override void OnPause()
        {
            if (_uiLayer != null)
            {
                SceneManager.instance.RemoveFromStack(_uiLayer);
            }
        }

        protected override bool OnResume()
        {
            if (IsNeedUpdateDynamicDataCache())
            {
                UpdateDynamicDataCache();
            }
            if (IsNeedReloadDynamicRes())
            {
                BlockUIInput();
                StartLoadDynamicRes(OnDynamicResLoadFinished);
            }
            else
            {
                SceneManager.instance.PushStack(_uiLayer);
                UpdateDynamicDataToView(_storedUpdateViewParam);
            }
            return true;
        }

        protected override void OnStop()
        {
            if (_uiCtrl != null)
            {
                _uiCtrl.ClearContext();
            }
            if (_uiLayer != null)
            {
                SceneManager.instance.DestroyLayer(_uiLayer);
            }
        }

        protected virtual void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
        }

        protected virtual void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            if (_uiLayer != null && layerName == _uiLayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                _uiLayer.events -= OnLayerLoadFinished;
            }
            if (state == TaskState.Running && CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        protected virtual bool CheckLoadResComplete()
        {
            return _uiLayer != null && _uiLayer.isLoaded && _isDynamicResLoaded;
        }

        protected virtual void OnLoadResComplete()
        {
        }

        protected virtual bool IsNeedReloadDynamicRes()
        {
            return false;
        }

        protected virtual bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        protected virtual void UpdateDynamicDataCacheImpl()
        {
        }

        protected virtual void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
        }

        protected virtual void UpdateDynamicDataToViewImpl(string param = "")
        {
        }

        protected virtual void PostUpdateDynamicDataToView()
        {
        }

        protected virtual void OnUserGuideEnd()
        {
        }

        /// <summary>Whether a click is to be ignored: input is blocked, or the screen is not running.</summary>
        protected bool IsInputIgnored()
        {
            return IsBlockUIInput() || state != TaskState.Running;
        }

        /// <summary>The string table's text for the key (or the default format), formatted with the arguments.</summary>
        protected static string Text(string key, string defaultFormat, params object[] args)
        {
            return string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(key, defaultFormat).Value, args);
        }

        /// <summary>Leaves this screen for the caller's return action, or for the main scene when there is none.</summary>
        protected void ReturnTo(Action returnAction)
        {
            if (returnAction == null)
            {
                OnUIMainUIButtonClick();
                return;
            }
            Pause();
            returnAction();
        }

        /// <summary>
        /// Goes back to the main screen, which waits paused while other screens show. Run as a caller's
        /// return action (this screen no longer running), it brings the main screen back over whatever
        /// the action opened: resumed, or started again where it was stopped.
        /// </summary>
        protected virtual void OnUIMainUIButtonClick()
        {
            if (state == TaskState.Running)
            {
                if (IsBlockUIInput())
                {
                    return;
                }
                Pause();
            }
            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        protected virtual void StartLoadDynamicRes(Action<Task> onFinished)
        {
            var newDict = new Dictionary<string, SpriteInfo>();
            CollectAllSpriteForLoadDynamicRes(newDict);
            var paths = new HashSet<string>();
            foreach (SpriteInfo sprite in newDict.Values)
            {
                paths.Add(sprite.atlasPath);
            }
            LoadDynamicRes(paths, newDict, onFinished);
        }

        /// <summary>
        /// Loads the paths, gives each collected sprite its atlas and makes them the sprite dictionary.
        /// </summary>
        protected void LoadDynamicRes(HashSet<string> paths, Dictionary<string, SpriteInfo> newDict, Action<Task> onFinished)
        {
            _isDynamicResLoaded = false;
            var assets = new Dictionary<string, UnityEngine.Object>();
            var load = new LoadAssetsTask(name + "DynamicRes", paths, assets);
            load.onStop += task =>
            {
                foreach (SpriteInfo sprite in newDict.Values)
                {
                    UnityEngine.Object asset;
                    if (assets.TryGetValue(sprite.atlasPath, out asset) && asset is GameObject)
                    {
                        sprite.atlas = ((GameObject)asset).GetComponent<UIAtlas>();
                    }
                }
                _spriteDict = newDict;
                onFinished(task);
            };
        }

        protected virtual void OnDynamicResLoadFinished(Task task)
        {
            _isDynamicResLoaded = true;
            AddStoredUpdateViewParam(UVParam_DyResLoaded);
            if (state == TaskState.Running && CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        protected void AddStoredUpdateViewParam(string param)
        {
            if (!_storedUpdateViewParam.Contains(param))
            {
                _storedUpdateViewParam += param;
            }
        }

        protected void UpdateDynamicDataCache()
        {
            UpdateDynamicDataCacheImpl();
            AddStoredUpdateViewParam(UVParam_DataCacheUpdated);
        }

        protected void UpdateDynamicDataToView(string param = "")
        {
            _storedUpdateViewParam = "";
            UpdateDynamicDataToViewImpl(param);
            PostUpdateDynamicDataToView();
        }

        /// <summary>
        /// Refreshes the data, then the view; when the new data needs sprites not loaded yet, they
        /// are loaded first and the view is shown as the load completes (OnLoadResComplete).
        /// </summary>
        protected void UpdateDynamicDataAndView()
        {
            UpdateDynamicDataCache();
            if (IsNeedReloadDynamicRes())
            {
                BlockUIInput();
                StartLoadDynamicRes(OnDynamicResLoadFinished);
                return;
            }
            UpdateDynamicDataToView(_storedUpdateViewParam);
        }
    }
}
