/*
 * Runs the item list screen. It loads four UI layers (list, item info, use-count selector and
 * rename), caches the player's items with their icon sprites and renders them as a sorted list.
 * Items flow from playerContext.clientItemDict into _cachedItemList whenever the player's list
 * timestamp is newer, and from there into the list controller. An item's use button fills the
 * _currSelectedItem* fields, the +/- buttons change the count and confirm either passes the
 * selection on or sends an ItemUseNetTask. Rename items open the rename popup, which sends a
 * PlayerNameChangeReqNetTask. Handlers do nothing while input is blocked or the task is not
 * Running, and each network call keeps input blocked until its task stops.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.ClientLogicData;
using Math = System.Math;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// 物品列表UI任务
    /// </summary>
    internal class ItemListUITask : UITaskBaseWithLoading
    {
        #region ctor
        public ItemListUITask()
            :base(typeof(ItemListUITask).Name)
        {
            
        }
        
        /// <summary>
        /// Typed view of the base _uiCtrl. The `as` cast yields null when _uiCtrl holds any other
        /// type, and the setter writes straight through to _uiCtrl.
        /// </summary>
        private ItemListUIController _itemListUICtrl
        {
            get { return _uiCtrl as ItemListUIController; }
            set { _uiCtrl = value; }
        }

        /// <summary>
        /// Markers matched by substring in the update-view param string. ReinitBySetup forces a
        /// full list rebuild, and NoInitList asks for a data-only refresh unless a rebuild marker
        /// is also present.
        /// </summary>
        protected static string UVParam_ReinitBySetup = "[ReinitBySetup]";
        protected static string UVParam_NoInitList = "[NoInitList]";
        #endregion

        #region SetupForStart

        /// <summary>
        /// One-shot scroll flag: it is read and reset to null by the next
        /// UpdateDynamicDataToViewImpl, and null counts the same as false.
        /// </summary>
        bool? _keepScrollPosition;

        /// <summary>
        /// Adds the ReinitBySetup marker to the stored update-view params, so a view update that
        /// carries it rebuilds the whole list instead of only refreshing row data.
        /// </summary>
        public void SetupForStart(bool reinitList = true)
        {
            AddStoredUpdateViewParam(UVParam_ReinitBySetup);
        }

        #endregion

        #region OnStart/OnStop/OnResume/OnPause
        protected override bool OnStart()
        {
            Quaterex.Debug.Log("ItemListUITask::OnStart");
            return base.OnStart();
        }

        /// <summary>
        /// Clears the info and rename controllers and drops their references, so a later
        /// OnLoadResComplete looks them up again and hooks fresh handlers. Then it destroys those
        /// two layers before the base stop runs.
        /// </summary>
        protected override void OnStop()
        {
            Quaterex.Debug.Log("ItemListUITask::OnStop");

            if (_itemInfoUICtrl != null)
            {
                _itemInfoUICtrl.ClearContext();
                _itemInfoUICtrl = null;
            }

            if (_reNameTaskUICtrl != null)
            {
                _reNameTaskUICtrl.ClearContext();
                _reNameTaskUICtrl = null;
            }

            SceneManager.instance.DestroyLayer(_itemInfoUILayer);
            SceneManager.instance.DestroyLayer(_reNameTaskUILayer);
            base.OnStop();
        }

        protected override bool OnResume()
        {
            Quaterex.Debug.Log("ItemListUITask::OnResume");
            return base.OnResume();
        }

        /// <summary>
        /// Takes the info and rename popups off the scene stack before the base pause, so neither
        /// stays stacked while the task is paused.
        /// </summary>
        protected override void OnPause()
        {
            Quaterex.Debug.Log("ItemListUITask::OnPause");
            SceneManager.instance.RemoveFromStack(_itemInfoUILayer);
            SceneManager.instance.RemoveFromStack(_reNameTaskUILayer);

            base.OnPause();
        }
        #endregion 

        #region Load Resource & Dynamic Res
        private QuaterexScreenLayer _itemInfoUILayer;
        private ItemInfoUIController _itemInfoUICtrl;

        private QuaterexScreenLayer _reNameTaskUILayer;
        private RenameUIController _reNameTaskUICtrl;

        /// <summary>
        /// Use-count selector layer. The factory controller is found on load, while
        /// _selectUseItemUICtrl is replaced every time ResetSelectItemUIInfo asks the factory for a
        /// controller.
        /// </summary>
        private QuaterexScreenLayer _selectUseItemUILayer;
        private SelectMultiItemFactoryController _selectUIFactoryCtrl;
        private SelectMultiItemUIController _selectUseItemUICtrl;

        /// <summary>
        /// Pushes the list layer, then looks up each controller in its layer and hooks its events,
        /// throwing if a prefab lacks the component. Finally it renders the cached items and
        /// unblocks input.
        /// </summary>
        protected override void OnLoadResComplete()
        {
            Quaterex.Debug.Log("ItemListUITask::OnLoadResComplete");
            SceneManager.instance.PushStack(_uiLayer);

            // The null check means handlers are hooked only when the controller is first resolved,
            // so loading the resources again while it is held does not add them twice.
            if (_itemListUICtrl == null)
            {
                ItemListUIController[] ctrlArray = _uiLayer.GetComponentsInChildren<ItemListUIController>(true);
                if (ctrlArray.Length == 0)
                {
                    throw new Exception("ItemListUIController can not find");
                }
                _itemListUICtrl = ctrlArray[0];
                _itemListUICtrl.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
                // Both icon and use clicks come from the list's shared row controller; each
                // handler receives the clicked row's controller and reads its ItemId.
                _itemListUICtrl.anyItemListPrefabUIController.EventOnItemIconSpriteClick += OnItemIconSpriteClick;
                _itemListUICtrl.anyItemListPrefabUIController.EventOnItemUseButtonClick += OnItemUseButtonClick;
            }

            if (_itemInfoUICtrl == null)
            {
                ItemInfoUIController[] ctrlArray = _itemInfoUILayer.GetComponentsInChildren<ItemInfoUIController>(true);
                if (ctrlArray.Length == 0)
                {
                    throw new Exception("ItemInfoUIController can not find");
                }
                _itemInfoUICtrl = ctrlArray[0];
                _itemInfoUICtrl.EventOnCloseButtonClick += OnInfoUICloseButtonClick;
            }

            if (_selectUseItemUICtrl == null)
            {
                SelectMultiItemFactoryController[] ctrlArray = _selectUseItemUILayer.GetComponentsInChildren<SelectMultiItemFactoryController>(true);
                if (ctrlArray.Length == 0)
                {
                    throw new Exception("SelectMultiItemFactoryController can not find");
                }
                // Only the factory is kept here; the actual selector controller is fetched per
                // operation type in ResetSelectItemUIInfo.
                _selectUIFactoryCtrl = ctrlArray[0];
            }

            if (_reNameTaskUICtrl == null)
            {
                RenameUIController[] ctrlArray = _reNameTaskUILayer.GetComponentsInChildren<RenameUIController>(true);
                if (ctrlArray.Length == 0)
                {
                    throw new Exception("RenameUIController can not find");
                }
                _reNameTaskUICtrl = ctrlArray[0];
                _reNameTaskUICtrl.EventOnCloseButtonClick += OnReNameUICloseButtonClick;
                _reNameTaskUICtrl.EventOnConfirmButtonClick += OnReNameUIConfirmButtonClick;
            }

            //since UpdateDynamicDataAndView is not called in this logicpath
            //we manually call UpdateDynamicDataToView once
            UpdateDynamicDataToView();

            // Every click handler checks isBlockUIInput, so unblocking only after this first
            // render keeps them inert until the list shows the cached items.
            UnblockUIInput();
        }

        /// <summary>
        /// Detaches this handler from each sub-layer once that layer reports LoadOk, unless the
        /// task has already stopped. Every event, including the main list layer's, is then passed
        /// on to the base handler.
        /// </summary>
        protected override void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            if (layerName == _itemInfoUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (state != TaskState.Stopped)
                {
                    _itemInfoUILayer.events -= OnLayerLoadFinished;
                }
            }

            if (layerName == _selectUseItemUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (state != TaskState.Stopped)
                {
                    _selectUseItemUILayer.events -= OnLayerLoadFinished;
                }
            }

            if (layerName == _reNameTaskUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                if (state != TaskState.Stopped)
                {
                    _reNameTaskUILayer.events -= OnLayerLoadFinished;
                }
            }

            base.OnLayerLoadFinished(layerName, eventName, param);
        }

        /// <summary>
        /// The parameter shadows the method of the same name, so the delegate passed in is the one
        /// subscribed to all four layers. Their isLoaded flags are what CheckLoadResComplete polls.
        /// </summary>
        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneMgr = SceneManager.instance;

            _uiLayer = sceneMgr.FindOrCreateLayer("ItemListUI", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("ItemListUI"));
            _uiLayer.events += OnLayerLoadFinished;

            _itemInfoUILayer = sceneMgr.FindOrCreateLayer("ItemInfoUI", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("ItemInfoUI"));
            _itemInfoUILayer.events += OnLayerLoadFinished;

            _selectUseItemUILayer = sceneMgr.FindOrCreateLayer("SelectItemNumPrefab", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("SelectItemNumPrefab"));
            _selectUseItemUILayer.events += OnLayerLoadFinished;

            _reNameTaskUILayer = sceneMgr.FindOrCreateLayer("PlayerNameChange", ScreenLayerType.UI,
                ResourcePathHelper.GetResPath("PlayerNameChange"));
            _reNameTaskUILayer.events += OnLayerLoadFinished;
        }


        /// <summary>
        /// Snapshot of the player's items, refilled by UpdateDynamicDataCacheImpl and sorted in
        /// place before every full list rebuild.
        /// </summary>
        List<ClientItemInfo> _cachedItemList = new List<ClientItemInfo>();

        /// <summary>
        /// Asks for another sprite load when any cached item's icon is missing from _spriteDict,
        /// for example after a refresh adds an item whose icon was never loaded. An empty cache
        /// never needs one.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            foreach (ClientItemInfo itemInfo in _cachedItemList)
            {
                if (!_spriteDict.ContainsKey(itemInfo.confItem.Icon))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region DynamicDataCache & DynamicRes
        /// <summary>
        /// Starts at DateTime's default value, so the first comparison treats any later player
        /// timestamp as newer and fills the cache.
        /// </summary>
        DateTime _lastItemListUpdateTime = new DateTime();

        /// <summary>
        /// The comparison is strict, so an equal timestamp means the cache is current and no
        /// refresh is done.
        /// </summary>
        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return _lastItemListUpdateTime < GameClient.instance.playerContext.lastItemListUpdateTime;
        }

        /// <summary>
        /// Replaces the cache with the current values of clientItemDict, in dictionary order
        /// (sorting happens at render time), and records the timestamp the snapshot reflects.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl()
        {
            PlayerContext playerContext = GameClient.instance.playerContext;

            _cachedItemList.Clear();
            _cachedItemList.AddRange(playerContext.clientItemDict.Values);
            _lastItemListUpdateTime = playerContext.lastItemListUpdateTime;
        }

        /// <summary>
        /// Adds one SpriteInfo per distinct icon name. The ContainsKey check means items that share
        /// an icon add it only once, and it also stops Dictionary.Add from throwing on a duplicate
        /// key.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            foreach (ClientItemInfo itemInfo in _cachedItemList)
            {
                if (!spriteDict.ContainsKey(itemInfo.confItem.Icon))
                {
                    SpriteInfo spriteInfo = new SpriteInfo(itemInfo.confItem.Icon);
                    spriteDict.Add(itemInfo.confItem.Icon, spriteInfo);
                }
            }
        }
        #endregion

        #region UpdateView
        /// <summary>
        /// Loading counts as complete only when all four layers and the dynamic sprites are loaded;
        /// if any one is missing, the result is false.
        /// </summary>
        protected override bool CheckLoadResComplete()
        {
            return _reNameTaskUILayer.isLoaded && _selectUseItemUILayer.isLoaded
                && _uiLayer.isLoaded && _itemInfoUILayer.isLoaded && _isDynamicResLoaded;
        }

        /// <summary>
        /// Chooses a full rebuild or a data-only refresh from the markers in param. For example,
        /// "[NoInitList]" alone refreshes data only, but combined with the DyResLoaded marker it
        /// still rebuilds, because that check runs second. An empty param rebuilds.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            Quaterex.Debug.Log("ItemListUITask::UpdateDynamicDataToView");
         
            bool needPerformance = true;
            if (param.Contains(UVParam_NoInitList))
            {
                needPerformance = false;
            }

            if (param.Contains(UVParam_DataCacheUpdated)
                || param.Contains(UVParam_DyResLoaded)
                || param.Contains(UVParam_ReinitBySetup))
            {
                needPerformance = true;
            }

            // The scroll flag is used up here whichever path runs, so a true value affects at most
            // one update.
            bool keepScrollPosition = false;
            if (_keepScrollPosition != null)
            {
                keepScrollPosition = (bool)_keepScrollPosition;
            }
            _keepScrollPosition = null;

            PlayerContext playerContext = GameClient.instance.playerContext;

            if(needPerformance)
            {
                // The in-place sort puts the rows in SortType.Default order before InitWithList
                // builds them.
                GameClient.instance.playerContext.SortItem(_cachedItemList, SortType.Default);
                _itemListUICtrl.anyItemListPrefabUIController.InitWithList(_cachedItemList, _spriteDict,
                    "ItemUseButton", keepScrollPosition);     
            }
            else
            {
                // The data-only path keeps the existing rows and hands over the cached list as it
                // stands.
                _itemListUICtrl.anyItemListPrefabUIController.UpdateListItemData(_cachedItemList);
            }
        }
        #endregion

        #region callback

        /// <summary>
        /// Selection state for the use flow: the item picked in OnItemUseButtonClick, the chosen
        /// count and the most that may be chosen. The cancel handler resets all three.
        /// </summary>
        private ClientItemInfo _currSelectedItemInfo;
        private int _currSelectedItemUseNum;
        private int _currSelectedItemTotalNum;

        /// <summary>
        /// Writes the selection state into the selector's labels. The max-use tip, built from a
        /// string table entry and the same configurable constant that caps the count, is formatted
        /// only on the first update after the selector opens.
        /// </summary>
        private void UpdateSelectItemUIInfo(bool isFirstUpdate = false)
        {
            if (isFirstUpdate)
            {
                //最大使用数量提示
                _selectUseItemUICtrl.SetTipsLabelInfo(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("UseItem_MaxUseCountTips", string.Empty).Value,
                    LogicDataHelper.ConfigDataLoader.GetConfigableConst((ConfigableConstId)(86)).Value.ToString()));
            }

            //设置选择的数量
            _selectUseItemUICtrl.SetNumberValueLabel(_currSelectedItemUseNum);

            //设置选择物品的数量
            _selectUseItemUICtrl.SetReleaseTimesValueLabel(_currSelectedItemUseNum, _currSelectedItemTotalNum);
        }

        private void ResetSelectItemUIInfo(SelectMultiItemFactoryController.OperationType type)
        {
            //every time we call this func, it will do something like 'create ui'
            //so if we use EventUIController.SetOnButtonClickHandler, we will reset the old handler
            _selectUseItemUICtrl = _selectUIFactoryCtrl.GetSelectUIControllerByType(type);
            _selectUseItemUICtrl.EventOnCancelButtonClick += OnSelectItemUICancelButtonClick;
            _selectUseItemUICtrl.EventOnConfirmButtonClick += OnSelectItemUIConfirmButtonClick;
            _selectUseItemUICtrl.EventOnUpdateBuyNumButtonClick += OnSelectItemUpdateBuyNumButtonClick;
        }

        /// <summary>
        /// Plays a sound and opens the item's config view with count 1 through
        /// UITaskManager.ShowConfItem. It passes two callbacks: one starts an ItemListUITask by
        /// name and the other pauses this task.
        /// </summary>
        private void OnItemIconSpriteClick(ItemListItemUIController ctrl)
        {
            Quaterex.Debug.Log("ItemListUITask::OnItemIconSpriteClick");
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("PageButton");
            ConfItem item = LogicDataHelper.ConfigDataLoader.GetItemInfo(ctrl.ItemId);
            UITaskManager.ShowConfItem(item, 1, this.name, delegate()
            {
                UITaskManager.Instance.StartUITask<ItemListUITask>(typeof(ItemListUITask).Name);
            },
                delegate()
                {
                    this.Pause();
                });
        }

        /// <summary>
        /// Works out how many of the clicked item may be used, then opens the count selector at 1.
        /// Rename items go to the rename popup instead. A missing key, a missing box or having no
        /// guild stops the flow with a tip and leaves the selection unchanged.
        /// </summary>
        private void OnItemUseButtonClick(ItemListItemUIController ctrl)
        {
            Quaterex.Debug.Log("ItemListUITask::OnItemUseButtonClickClick");
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");
            ClientItemInfo itemInfo = GameClient.instance.playerContext.GetItemInfoById(ctrl.ItemId);

            if (itemInfo.confItem.UseFunId == ItemUseFunctionType.ItemUseFunctionTypeChangePlayerName)
            {
                OnItemUseSubSolutionForChangeNameItem(ctrl, itemInfo);
                return;
            }

            // For boxes and chests whose needed item has a config, the cap is the smaller of boxes
            // and keys held; for example, 5 boxes and 2 keys allow 2. When the needed id resolves
            // to no config, the cap is the box count alone.
            if (itemInfo.confItem.UseFunId == ItemUseFunctionType.ItemUseFunctionTypeBuyChest
                || itemInfo.confItem.UseFunId == ItemUseFunctionType.ItemUseFunctionTypeOpenBox)
            {
                ConfItem key = LogicDataHelper.ConfigDataLoader.GetItemInfo(itemInfo.confItem.NeedItemId);
                if (key != null)
                {
                    uint boxCount = itemInfo.Count;
                    uint keyCount = GameClient.instance.playerContext.GetItemCountById(itemInfo.confItem.NeedItemId);
                    //无钥匙点击提示
                    if (itemInfo.confItem.NeedItemId != 0 && keyCount == 0)
                    {
                        ConfItem key_info = LogicDataHelper.ConfigDataLoader.GetItemInfo(itemInfo.confItem.NeedItemId);
                        var ShowText = string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OpenBoxNeedKey", string.Empty).Value, key_info.Name);
                        TipsBoxTask.Show(ShowText);
                        return;
                    }
                    _currSelectedItemInfo = itemInfo;
                    _currSelectedItemTotalNum = (int)Math.Min(boxCount, keyCount);
                    
                }
                else
                {
                    _currSelectedItemInfo = itemInfo;
                    _currSelectedItemTotalNum = (int)itemInfo.Count;
                }
            }
            else if (itemInfo.confItem.UseFunId == ItemUseFunctionType.ItemUseFunctionTypeKey)
            {
                uint keyCount = itemInfo.Count;
                uint boxCount = GameClient.instance.playerContext.GetItemCountById(itemInfo.confItem.NeedItemId);

                if (boxCount == 0)
                {
                    ConfItem box_info = LogicDataHelper.ConfigDataLoader.GetItemInfo(itemInfo.confItem.NeedItemId);	
                    var ShowText = string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("UseKeyNeedBox", string.Empty).Value, box_info.Name);	
                    TipsBoxTask.Show(ShowText);	
                    return;
                }
				
                _currSelectedItemInfo = itemInfo;
                _currSelectedItemTotalNum = (int)Math.Min(boxCount, keyCount);
            }
            else if (itemInfo.confItem.UseFunId == ItemUseFunctionType.ItemUseFunctionreateGuild)
            {
                if (string.IsNullOrEmpty(GameClient.instance.playerContext.GuildCtx.guildId) && GameClient.instance.playerContext.GuildCtx.proGuildDetailInfo == null)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildNotHave", "GuildNotHave").Value);
                    return;
                }

                _currSelectedItemInfo = itemInfo;
                _currSelectedItemTotalNum = (int)_currSelectedItemInfo.Count;
            }
            else
            {
                _currSelectedItemInfo = itemInfo;
                _currSelectedItemTotalNum = (int)_currSelectedItemInfo.Count;
            }

            // The count always starts at 1 here; it is checked against the cap only when the +/-
            // buttons are pressed.
            _currSelectedItemUseNum = 1;

            // The selector controller has to be fetched and wired before UpdateSelectItemUIInfo
            // writes its labels and before its layer is pushed.
            ResetSelectItemUIInfo(SelectMultiItemFactoryController.OperationType.UseItem);
            UpdateSelectItemUIInfo(true);

            SceneManager.instance.PushStack(_selectUseItemUILayer);
        }

        /// <summary>
        /// Opens the rename popup in "Normal" mode; the name change itself is sent from
        /// OnReNameUIConfirmButtonClick.
        /// </summary>
        private void OnItemUseSubSolutionForChangeNameItem(ItemListItemUIController ctrl, ClientItemInfo itemInfo)
        {
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }
            _reNameTaskUICtrl.SetMode("Normal");
            SceneManager.instance.PushStack(_reNameTaskUILayer);
        }

        private void OnInfoUICloseButtonClick()
        {
            Quaterex.Debug.Log("ItemListUITask::OnInfoUICloseButtonClick");
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            SceneManager.instance.RemoveFromStack(_itemInfoUILayer);
        }

        /// <summary>
        /// Clears the whole selection before closing the selector, so a later confirm cannot reuse
        /// a stale item or count.
        /// </summary>
        private void OnSelectItemUICancelButtonClick()
        {
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            _currSelectedItemUseNum = 0;
            _currSelectedItemInfo = null;
            _currSelectedItemTotalNum = 0;
            SceneManager.instance.RemoveFromStack(_selectUseItemUILayer);
        }

        /// <summary>
        /// Closes the selector first. It then either hands the selection to MultiSelectBoxTask or
        /// sends it through ItemUseNetTask, with input blocked until that task stops.
        /// </summary>
        private void OnSelectItemUIConfirmButtonClick()
        {
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            SceneManager.instance.RemoveFromStack(_selectUseItemUILayer);

            if (_currSelectedItemInfo.confItem.UseFunId == ItemUseFunctionType.ItemUseFunctionTypeMutiSelectBox)
            {
                // The lambda reads the selection fields when it runs, not when it is created,
                // because it captures this rather than copies of their values.
                UITaskManager.Instance.StartUITask<MultiSelectBoxTask>(typeof(MultiSelectBoxTask).Name, newTask =>
                {
                    newTask.SetupForStart(_currSelectedItemInfo, _currSelectedItemUseNum);
                }
                );

            }
            else
            {
                // Input stays blocked until onStop runs, so a second use cannot be sent while this
                // one is pending.
                BlockUIInput();
                ItemUseNetTask task = new ItemUseNetTask(_currSelectedItemInfo, _currSelectedItemUseNum);
                task.onStop += delegate(Task tTask)
                {
                    ItemUseNetTask returnTask = tTask as ItemUseNetTask;
                    UnblockUIInput();
                    if (returnTask.isSuccess)
                    {
                        // The list is refreshed with its scroll position kept before any result
                        // popup or tip is opened.
                        UpdateListAfterUseItem();
                        // Box, key and chest uses show the received items from the ack's ItemList
                        // in GetItemUITask. Resource, stamina and guild uses show UseSuccessDesc
                        // as it is. Rename shows nothing. Any other type shows the text only when
                        // it is non-empty.
                        switch (returnTask.ItemInfo.confItem.UseFunId)
                        {
                            case ItemUseFunctionType.ItemUseFunctionTypeOpenBox:
                            case ItemUseFunctionType.ItemUseFunctionTypeKey:
                            case ItemUseFunctionType.ItemUseFunctionTypeBuyChest:

                                UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, newTask =>
                                {
                                    newTask.SetupForStart(returnTask.Msg.ItemList);
                                }
                                );												
                                break;						
                            case ItemUseFunctionType.ItemUseFunctionTypeBuyRes:
                            case ItemUseFunctionType.ItemUseFunctionTypeBuyStamina:
                            case ItemUseFunctionType.ItemUseFunctionreateGuild:
                                {
                                    TipsBoxTask.Show(returnTask.ItemInfo.confItem.UseSuccessDesc);
                                }
                                break;
                            case ItemUseFunctionType.ItemUseFunctionTypeChangePlayerName:
                                {
                                    //nothing
                                }
                                break;
                            default:
                                if (!string.IsNullOrEmpty(returnTask.ItemInfo.confItem.UseSuccessDesc))
                                {
                                    TipsBoxTask.Show(returnTask.ItemInfo.confItem.UseSuccessDesc);
                                }
                                break;
                        }
                    }
                    else
                    {
                        // isRelogin selects a separate relogin tip instead of the generic failure
                        // tip.
                        if (returnTask.isRelogin)
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
                        }
                        else
                        {
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
                        }
                    }
                };
                task.Start();
            }
        }

        /// <summary>
        /// Sets the one-shot scroll flag and then runs the data and view update, which uses the
        /// flag and resets it.
        /// </summary>
        public void UpdateListAfterUseItem()
        {
            _keepScrollPosition = true;
            UpdateDynamicDataAndView();
        }

        /// <summary>
        /// Clamps the count to the range from 1 to the smaller of the configurable constant and the
        /// total. For example, with a cap of 10 and a count of 9, +5 quietly sets 10. A total of 0
        /// makes the max 0, so pressing + from 1 sets the count to 0.
        /// </summary>
        private void OnSelectItemUpdateBuyNumButtonClick(int num)
        {
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            int min = 1;
            int max = Math.Min(LogicDataHelper.ConfigDataLoader.GetConfigableConst((ConfigableConstId)86).Value, _currSelectedItemTotalNum);

            // The lower bound is tested first, so pressing - when the count is already 1 keeps it
            // at 1.
            if (_currSelectedItemUseNum + num < min)
            {
                _currSelectedItemUseNum = min;

                UpdateSelectItemUIInfo();
            }
            else if (_currSelectedItemUseNum + num > max)
            {
                // The limit tip appears only when the count was already at the cap before the
                // press, so the first overshoot just clamps without a tip.
                if (_currSelectedItemUseNum == max)
                {
                    //提示，使用数量达到上限
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("UseItem_ReachMaxCount", "UseItem_ReachMaxCount").Value);
                }

                _currSelectedItemUseNum = max;

                UpdateSelectItemUIInfo();
            }
            else
            {
                _currSelectedItemUseNum += num;

                UpdateSelectItemUIInfo();
            }
        }

        private void OnReNameUICloseButtonClick()
        {
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");
            SceneManager.instance.RemoveFromStack(_reNameTaskUILayer);
        }

        /// <summary>
        /// Empty names are ignored without a tip. A name that fails the local character check gets
        /// the IllegalName tip, and no request is sent.
        /// </summary>
        private void OnReNameUIConfirmButtonClick(string newName)
        {
            if (isBlockUIInput || state != TaskState.Running)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (string.IsNullOrEmpty(newName))
            {
                return;
            }
            if (!LogicDataHelper.ConfigDataLoader.NameCharacterValidCheck(newName))
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("IllegalName", "IllegalName").Value);
                return;
            }

            BlockUIInput();
            PlayerNameChangeReqNetTask task = new PlayerNameChangeReqNetTask(newName, true);
            task.onStop += delegate(Task tTask)
            {
                UnblockUIInput();
                PlayerNameChangeReqNetTask returnTask = tTask as PlayerNameChangeReqNetTask;
                
                // On success it refreshes the list with the scroll kept, closes the popup and
                // shows a success tip. On failure the popup stays open, so the name can be edited
                // and confirmed again.
                if (returnTask.isSuccess)
                {
                    _keepScrollPosition = true;
                    UpdateDynamicDataAndView();
                    SceneManager.instance.RemoveFromStack(_reNameTaskUILayer);
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ReNameSucceed", "ReNameSucceed").Value);
                }
                else
                {
                    if (returnTask.isRelogin)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
                    }
                    else
                    {
                        // Server result codes -1 to -4 each map to their own string table tip; any
                        // other code gets the generic network failure tip.
                        switch (returnTask.result)
                        {
                            case -1:
                                 //非法
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("IllegalName", "IllegalName").Value);
                                break;
                            case -2:
                                 //重复
                            TipsBoxTask.Show( LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Repetitive", "Repetitive").Value);
                                break;
                            case -3:
                                //不含有需求道具
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NeedReNameItem", "NeedReNameItem").Value);
                                break;
                            case -4:
                                //超长
                            TipsBoxTask.Show( LogicDataHelper.ConfigDataLoader.GetStringTableInfo("TooLong", "TooLong").Value);
                                break;
                            default:
                                TipsBoxTask.Show( LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
                                break;
                        }
                    }
                }
            };
            task.Start();
        }
        #endregion
    }
}
