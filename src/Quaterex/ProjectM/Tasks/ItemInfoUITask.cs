/*
 * Shows the details of a single item. The item comes from a config entry (with or without a count)
 * or from server drop info, which is turned into a ConfItem holding name, icon and detail text.
 * The icon is loaded as a sprite when present. The find button opens a drop-lookup task, and its
 * callback reopens the calling task, chosen by name.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    class ItemInfoUITask : UITaskBase
    {
        /// <summary>
        /// Item whose name, icon and detail are shown; every SetupForStart overload sets it.
        /// </summary>
        ConfItem _itemInfo;
        Protocol.ProDropItemInfo _dropItemInfo;
        int _itemNum = 0;

        /// <summary>
        /// Name of the task that opened this one. Null hides the source-dependent flag in the view,
        /// and the find callback uses it to decide which task to reopen.
        /// </summary>
        string _srcTask;

        public ItemInfoUITask() : base(typeof(ItemInfoUITask).Name)
        {
        }

        /// <summary>
        /// The count is reset to 0 so a value from an earlier run does not carry over.
        /// </summary>
        public void SetupForStart(ConfItem itemInfo, string srcTaskName = null)
        {
            _itemInfo = itemInfo;

            _itemNum = 0;

            _srcTask = srcTaskName;
        }

        public void SetupForStart(ConfItem itemInfo, int Num, string srcTaskName = null)
        {
            _itemInfo = itemInfo;

            _itemNum = Num;

            _srcTask = srcTaskName;
        }

        /// <summary>
        /// Fills a new ConfItem with only the name, icon and detail read from the drop info. The
        /// source task is cleared, so the find callback reopens nothing.
        /// </summary>
        public void SetupForStart(Protocol.ProDropItemInfo dropItemInfo, int num = 0)
        {
            _dropItemInfo = dropItemInfo;

            string icon;
            string name;
            string detail;
            bool tmp = false;
            PlayerContext.GetDetailFromDropItemInfo(dropItemInfo, out icon, out name, out detail, ref tmp);

            ConfItem itemInfo = new ConfItem();
            itemInfo.Name = name;
            itemInfo.Icon = icon;
            itemInfo.DetailDesc = detail;
            _itemInfo = itemInfo;

            _itemNum = num;

            _srcTask = null;
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            var sceneMgr = SceneManager.instance;
            _uiLayer = sceneMgr.FindOrCreateLayer("ItemInfoUI", ScreenLayerType.UI, new string[]
            {
                    ResourcePathHelper.GetResPath("ItemInfoUI"),
            });

            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            // Only a non-empty icon is queued for loading.
            if (false == string.IsNullOrEmpty(_itemInfo.Icon))
            {
                spriteDict.Add(_itemInfo.Icon, new SpriteInfo(_itemInfo.Icon));
            }
        }

        protected override void OnLoadResComplete()
        {
            Debug.Log("CardInfoUITask::OnLoadResComplete");

            var sceneMgr = SceneManager.instance;
            sceneMgr.PushStack(_uiLayer);
            if (_baseController == null)
            {
                ItemInfoUIController[] controllers = _uiLayer.GetComponentsInChildren<ItemInfoUIController>(true);
                if (controllers.Length == 0)
                {
                    throw new Exception("ItemInfoUIController can not find");
                }
                _baseController = controllers[0];
                _baseController.EventOnCloseButtonClick += OnCloseButtonClick;
                _baseController.EventOnFindButtonClick += OnFindButtonClick;
            }

            UpdateDynamicDataToView();

            UnblockUIInput();
        }

        /// <summary>
        /// If the icon is set and its sprite loaded, the view gets the sprite and count, with the
        /// last flag true only when a source task was given. Otherwise it gets no sprite, count 0
        /// and true.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            SpriteInfo _lockIconSprite;
            if (false == string.IsNullOrEmpty(_itemInfo.Icon) && _spriteDict.TryGetValue(_itemInfo.Icon, out _lockIconSprite))
            {
                if (_srcTask == null)
                {
                    _baseController.InitWithItemConfig(_itemInfo, _lockIconSprite, _itemNum, false);
                }
                else
                {
                    _baseController.InitWithItemConfig(_itemInfo, _lockIconSprite, _itemNum, true);
                }
            }
            else
            {
               _baseController.InitWithItemConfig(_itemInfo, null, 0, true);
            }
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return true;
        }

        /// <summary>
        /// Close checks only the UI lock, not the task state, and pauses the task.
        /// </summary>
        private void OnCloseButtonClick()
        {
            if(uiLocked)
                return;
            
            PMCommonUtility.PlaySoundWithID("CancelButton");
            Pause();
        }

        private void OnFindButtonClick()
        {
            Debug.Log("ItemInfoUITask::OnFindButtonClick");
            if (uiLocked || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            // Passes the source task (looked up by name) together with this task to the lookup
            // task.
            UITaskBase[] paramTask = new UITaskBase[2] { UITaskManager.Instance.GetUITask(_srcTask) as UITaskBase, this };

            // Looks the item up in the player context first; when that returns null, it tries the
            // lookup for items outside the context.
            var temp = GameClient.instance.playerContext.GetItemInfoById(_itemInfo.ID);
            if (temp == null)
            {
                temp = GameClient.instance.playerContext.GetItemInfoByIdNotInContext(_itemInfo.ID);
            }
            UITaskManager.Instance.StartUITask<LookForDropUITask>(typeof(LookForDropUITask).Name, (task) =>
            {
                task.SetupForStart(temp, paramTask,() =>
                {
                    // Only these four names reopen a task. Any other name, or a null name (a null
                    // string goes to default in a C# switch), does nothing.
                    switch (_srcTask)
                    {
                        case "ItemListUITask":
                            UITaskManager.Instance.StartUITask<ItemListUITask>(typeof(ItemListUITask).Name);
                            break;
                        case "CardInfoUITask":
                            UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name);
                            break;
                        case "ShopListUITask":
                            UITaskManager.Instance.StartUITask<ShopListUITask>(typeof(ShopListUITask).Name);
                            break;
                        case "PveInstanceLevelsBoxRewardUITask":
                            UITaskManager.Instance.StartUITask<PveInstanceLevelsBoxRewardUITask>(typeof(PveInstanceLevelsBoxRewardUITask).Name);
                            break;
                        default:
                            break;
                    }
                });
            });
        }

        ItemInfoUIController _baseController
        {
            get
            {
                return _uiCtrl as ItemInfoUIController;
            }
            set
            {
                _uiCtrl = value;
            }
        }
    }
}
