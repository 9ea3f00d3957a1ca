/*
 * Drives a screen that lists every card, kongfu and equipment entry, marking each as locked or
 * unlocked, and routes clicks on its tabs, sub-filter buttons and entries. The caller supplies
 * three lists of unlocked ids through SetupForStartForOldUIState before loading finishes, because
 * GetBookItemList and GetCurrHaveCountByType read them. StartLoadLayerRes and
 * CollectAllSpriteForLoadDynamicRes say what to load. OnLoadResComplete then binds the controller
 * once and pushes the data to the view. A one-shot eventOnUserGuideEnd handler is shared by
 * UpdateDynamicDataToViewImpl and OnUserGuideEnd, and it is cleared whenever the task stops or
 * pauses.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{

    public class BookUITask : UITaskBaseWithLoading
    {
        private const int _bookItemCountPerPage = 18;

        private int? _currKongfuPageIndex;
        private int? _currEquipPageIndex;

        private ItemType _bookItemType;

        /// <summary>
        /// Ids the player has unlocked, one list per item type. An entry is drawn locked when its
        /// id is missing from the matching list, and each list's Count is the owned number shown in
        /// the header.
        /// </summary>
        private List<int> _bookCardItemList;
        private List<int> _bookKongfuItemList;
        private List<int> _bookEquipItemList;

        public BookUITask()
            : base(typeof(BookUITask).Name)
        {
        }

        /// <summary>
        /// Typed view of the base _uiCtrl. The as-cast gives null until a BookUIController is
        /// assigned, which OnLoadResComplete uses to mean "not bound yet".
        /// </summary>
        protected BookUIController _baseController { get { return _uiCtrl as BookUIController; } set { _uiCtrl = value; } }

        /// <summary>
        /// Holds the handler that pauses UserGuideUITask once a guide launched from this screen
        /// should end. OnUserGuideEnd fires it and then clears it.
        /// </summary>
        private event Action eventOnUserGuideEnd;

        #region Instance Functions

        /// <summary>
        /// Stores the caller's list references as they are. The card detail return path passes
        /// these same references to a fresh BookUITask, so the unlock state carries over without
        /// being rebuilt.
        /// </summary>
        public void SetupForStartForOldUIState(List<int> bookCardItemList, List<int> bookKongfuItemList, List<int> bookEquipItemList)
        {
            _bookCardItemList = bookCardItemList;
            _bookEquipItemList = bookEquipItemList;
            _bookKongfuItemList = bookKongfuItemList;
        }

        protected override void OnStop()
        {
            // Dropping the pending handler means a later OnUserGuideEnd will not pause
            // UserGuideUITask for a guide that was launched before this task stopped.
            eventOnUserGuideEnd = null;
            base.OnStop();
        }

        protected override void OnPause()
        {
            // Same reason as in OnStop: a paused task must not carry a stale guide-end handler
            // into its next run.
            eventOnUserGuideEnd = null;
            base.OnPause();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            var sceneMgr = Core.SceneManager.instance;

            // The layer name and its resource path are built from the same "BookUIPrefab" key.
            _uiLayer = sceneMgr.FindOrCreateLayer("BookUIPrefab", ScreenLayerType.UI,
                new string[] { ResourcePathHelper.GetResPath("BookUIPrefab") });
            // Chains the caller's callback onto the layer's events so the base task's loading
            // sequence can continue once the layer is ready.
            _uiLayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// Left empty because this task keeps no dynamic data cache, and
        /// IsNeedUpdateDynamicDataCache reports false.
        /// </summary>
        protected override void UpdateDynamicDataCacheImpl() { }

        /// <summary>
        /// Adds one SpriteInfo per distinct, non-empty icon path across all three item sets. For
        /// example, cards whose BookIconRes values are "a", "a" and "" add a single entry, "a". A
        /// card whose picture config is missing adds nothing.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            var playerContext = GameClient.instance.playerContext;

            foreach (var card in playerContext.AllCardInfoList)
            {
                var cardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(card.CardPictureId);
                if (cardPictureInfo == null) continue;

                if (string.IsNullOrEmpty(cardPictureInfo.BookIconRes)) continue;
                if (spriteDict.ContainsKey(cardPictureInfo.BookIconRes)) continue;

                spriteDict.Add(cardPictureInfo.BookIconRes, new SpriteInfo(cardPictureInfo.BookIconRes));
            }

            foreach (var kongfu in playerContext.AllKongfuInfoList)
            {
                if (string.IsNullOrEmpty(kongfu.IconRes)) continue;
                if (spriteDict.ContainsKey(kongfu.IconRes)) continue;

                spriteDict.Add(kongfu.IconRes, new SpriteInfo(kongfu.IconRes));
            }

            foreach (var equip in playerContext.AllEquipInfoList)
            {
                if (string.IsNullOrEmpty(equip.IconRes)) continue;
                if (spriteDict.ContainsKey(equip.IconRes)) continue;

                spriteDict.Add(equip.IconRes, new SpriteInfo(equip.IconRes));
            }
        }

        protected override void OnLoadResComplete()
        {
            Debug.Log("BookUITask::OnLoadResComplete");

            var sceneMgr = Core.SceneManager.instance;
            // The layer goes onto the scene stack on every completed load, before the controller
            // check.
            sceneMgr.PushStack(_uiLayer);

            // The controller is found and wired only while it is unbound. Running the wiring on a
            // later load with a bound controller would subscribe every handler a second time.
            if (_baseController == null)
            {
                // Passing true also searches inactive children. The first match is used, and if
                // there is none the load fails with an exception.
                var ctrlList = _uiLayer.GetComponentsInChildren<BookUIController>(true);
                if (ctrlList.Length == 0)
                    throw new Exception("BookUIController can not find");
                _baseController = ctrlList[0];

                _baseController.EventOnMainUIButtonClick += OnUIMainUIButtonClick;
                _baseController.EventOnReturnButtonClick += OnReturnButtonClick;

                _baseController.EventOnTabCardUnselectedClick += OnCardTabClick;
                _baseController.EventOnTabKongfuUnselectedClick += OnKongfuTabClick;
                _baseController.EventOnTabEquipUnselectedClick += OnEquipTabClick;
                _baseController.EventOnButtonSelectCard1Click += OnButtonSelectCard1Click;
                _baseController.EventOnButtonSelectCard2Click += OnButtonSelectCard2Click;
                _baseController.EventOnButtonSelectCard3Click += OnButtonSelectCard3Click;
                _baseController.EventOnButtonSelectCard4Click += OnButtonSelectCard4Click;

                _baseController.EventOnButtonSelectEquip1Click += OnButtonSelectEquip1Click;
                _baseController.EventOnButtonSelectEquip2Click += OnButtonSelectEquip2Click;
                _baseController.EventOnButtonSelectEquip3Click += OnButtonSelectEquip3Click;

                _baseController.EventOnButtonSelectKongfu1Click += OnButtonSelectKongfu1Click;
                _baseController.EventOnButtonSelectKongfu2Click += OnButtonSelectKongfu2Click;
                _baseController.EventOnButtonSelectKongfu3Click += OnButtonSelectKongfu3Click;
            }

            UpdateDynamicDataToView();

            // Input is unblocked only after the view has been filled.
            UnblockUIInput();
        }

        /// <summary>
        /// Header count is owned versus total. For example, 5 unlocked card ids and 12 cards in the
        /// player's list give SetItemNumInfo(5, 12).
        /// </summary>
        private void UpdateCardDataToView()
        {
            _baseController.SetItemNumInfo(GetCurrHaveCountByType(ItemType.Card), GameClient.instance.playerContext.AllCardInfoList.Count);
        }

        private void UpdateKongfuDataToView()
        {
            _baseController.SetItemNumInfo(GetCurrHaveCountByType(ItemType.Kongfu), GameClient.instance.playerContext.AllKongfuInfoList.Count);
        }

        private void UpdateEquipDataToView()
        {
            _baseController.SetItemNumInfo(GetCurrHaveCountByType(ItemType.Equip), GameClient.instance.playerContext.AllEquipInfoList.Count);
        }

        /// <summary>
        /// Builds one combined list of all three types, hands it over with the loaded sprites and
        /// the click handler, and then checks for a guide. It always ends on the card tab with the
        /// card header count.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            _baseController.UpdateBookCardItems(GetBookItemList(), _spriteDict, OnBookItemClick);

            string location = UserGuideUITask.GetLocationByUITaskName(typeof(BookUITask).Name);
            var userGuideData = UserGuideUITask.QueryUserGuide(location);

            // Only guides flagged to start on UI loading launch here. The two callbacks let the
            // guide block and unblock this task's input.
            if (userGuideData != null && userGuideData.IsActivateByUILoading)
            {
                UserGuideUITask.LaunchUserGuide(userGuideData,
                                                null,
                                                () => { BlockUIInput(); },
                                                () => { UnblockUIInput(); });
                // Queues a pause of UserGuideUITask to run at the next OnUserGuideEnd, which is
                // the next click that passes a handler's guards.
                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask("UserGuideUITask");
                };
            }

            _baseController.SetTabSelectedMode(ItemType.Card);
            UpdateCardDataToView();
        }

        /// <summary>
        /// Entries are ordered cards first, then kongfu, then equipment. The three unlock lists
        /// must be non-null here, because Contains is called on each of them.
        /// </summary>
        private List<BookUIController.BookItemInfo> GetBookItemList()
        {
            var itemList = new List<BookUIController.BookItemInfo>();
            var playerContext = GameClient.instance.playerContext;

            foreach (var card in playerContext.AllCardInfoList)
            {
                var itemInfo = new BookUIController.BookItemInfo();
                itemInfo.ItemId = card.CardId;
                itemInfo.ItemName = card.CharacterName;
                itemInfo.ItemType = ItemType.Card;
                var cardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(card.CardPictureId);
                // Falls back to an empty icon path when the card picture config is missing,
                // matching the entries that CollectAllSpriteForLoadDynamicRes skipped.
                itemInfo.BookIconPath = cardPictureInfo != null ? cardPictureInfo.BookIconRes : string.Empty;
                // The lock check uses CardId, not the picture id that was used for the icon.
                itemInfo.IsLocked = !_bookCardItemList.Contains(card.CardId);
                itemList.Add(itemInfo);
            }

            foreach (var kongfu in playerContext.AllKongfuInfoList)
            {
                var itemInfo = new BookUIController.BookItemInfo();
                itemInfo.ItemId = kongfu.ID;
                itemInfo.ItemName = kongfu.Name;
                itemInfo.ItemType = ItemType.Kongfu;
                itemInfo.BookIconPath = kongfu.IconRes;
                itemInfo.IsLocked = !_bookKongfuItemList.Contains(kongfu.ID);
                itemList.Add(itemInfo);
            }

            foreach (var equip in playerContext.AllEquipInfoList)
            {
                var itemInfo = new BookUIController.BookItemInfo();
                itemInfo.ItemId = equip.ID;
                itemInfo.ItemName = equip.Name;
                itemInfo.ItemType = ItemType.Equip;
                itemInfo.BookIconPath = equip.IconRes;
                itemInfo.IsLocked = !_bookEquipItemList.Contains(equip.ID);
                itemList.Add(itemInfo);
            }

            return itemList;
        }

        /// <summary>
        /// Returns the owned count for a type as the size of its unlock list, or 0 for any type
        /// other than the three listed.
        /// </summary>
        private int GetCurrHaveCountByType(ItemType itemType)
        {
            switch (itemType)
            {
                case ItemType.Card:
                    return _bookCardItemList.Count;
                case ItemType.Kongfu:
                    return _bookKongfuItemList.Count;
                case ItemType.Equip:
                    return _bookEquipItemList.Count;
                default:
                    return 0;
            }
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return false;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        #region 卡牌tab4个子按钮
        private void OnButtonSelectCard1Click()
        {
            // Every click handler starts with these guards: it ignores clicks unless the task is
            // running and UI updates are not paused. It then plays a sound and calls
            // OnUserGuideEnd before acting, so any pending guide step closes first.
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            // The controller applies the profession filter; this handler only says which
            // profession was chosen.
            _baseController.SetSubModeCard(ProfessionType.Ciku);

        }

        private void OnButtonSelectCard2Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetSubModeCard(ProfessionType.Qingqu);
        }

        private void OnButtonSelectCard3Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetSubModeCard(ProfessionType.Xinfa);
        }

        private void OnButtonSelectCard4Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetSubModeCard(ProfessionType.Chapu);
        }

        #endregion

        #region 内功 tab 3个子按钮
        private void OnButtonSelectKongfu1Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            // Kongfu sub-buttons pass a KongfuSubType to the controller in the same way the card
            // sub-buttons pass a profession.
            _baseController.SetSubModeKongfu(KongfuSubType.KongfuAttr);
        }

        private void OnButtonSelectKongfu2Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetSubModeKongfu(KongfuSubType.KongfuBattle);
        }

        private void OnButtonSelectKongfu3Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetSubModeKongfu(KongfuSubType.KongfuSpecial);
        }

        #endregion

        #region 装备 tab 3个子按钮

        private void OnButtonSelectEquip1Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();
            
            _bookItemType = ItemType.Equip;
            // Equipment sub-buttons choose the armor, weapon or shoe filter through
            // SetSubModeEquip.
            _baseController.SetSubModeEquip(EquipSubType.Armor);
        }

        private void OnButtonSelectEquip2Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetSubModeEquip(EquipSubType.Weapon);
        }

        private void OnButtonSelectEquip3Click()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetSubModeEquip(EquipSubType.Shoe);
        }

        #endregion

        #region tab 3个页签

        /// <summary>
        /// Tab handlers record the selected type, switch the controller's tab and refresh the
        /// header count for that type.
        /// </summary>
        private void OnCardTabClick()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Card;
            _baseController.SetTabSelectedMode(ItemType.Card);
            UpdateCardDataToView();
        }

        private void OnKongfuTabClick()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();
            
            _bookItemType = ItemType.Kongfu;
            _baseController.SetTabSelectedMode(ItemType.Kongfu);
            UpdateKongfuDataToView();
        }

        private void OnEquipTabClick()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            _bookItemType = ItemType.Equip;
            _baseController.SetTabSelectedMode(ItemType.Equip);
            UpdateEquipDataToView();
        }

        #endregion

        /// <summary>
        /// Opens the detail screen for the clicked entry. The card path pauses this task and
        /// arranges a way back. The kongfu and equipment paths leave this task running and pass it
        /// to the detail task.
        /// </summary>
        private void OnBookItemClick(ItemType itemType, int itemId, bool isLocked)
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            // Entry clicks use the "PageButton" sound instead of "CommonButton".
            PMCommonUtility.PlaySoundWithID("PageButton");

            OnUserGuideEnd();

            switch (itemType)
            {
                case ItemType.Card:
                    // This task is paused before CardInfoUITask starts, which also clears any
                    // pending guide-end handler through OnPause.
                    Pause();

                    var cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(itemId);
                    UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, task =>
                    {
                        task.SetupOnStart(cardInfo, "FindButton",
                            () => {
                                //回退就记载原来的状态
                                UITaskManager.Instance.StartUITask<BookUITask>(typeof(BookUITask).Name, returnTask =>
                                {
                                    // Going back starts BookUITask again with the current unlock
                                    // lists, so its view is rebuilt from the same state.
                                    returnTask.SetupForStartForOldUIState(_bookCardItemList, _bookKongfuItemList, _bookEquipItemList);
                                });
                            });
                    });
                    break;
                case ItemType.Kongfu:
                    var kongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(itemId);
                    UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, task =>
                    {
                        // Passing this lets the detail task refer back to the book screen; this
                        // task is not paused first.
                        task.SetupForStart(kongfuInfo, "FindButton", this);
                    });
                    break;
                case ItemType.Equip:
                    var equipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(itemId);
                    UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, task =>
                    {
                        task.SetupForStart(equipInfo, "FindButton", this);
                    });
                    break;
                default:
                    break;
            }
        }

        private void OnReturnButtonClick()
        {
            if (state != Core.TaskState.Running) return;
            if (isPauseUpdateUI) return;

            PMCommonUtility.PlaySoundWithID("CancelButton");

            OnUserGuideEnd();

            // Pauses before starting MainSceneUITask, as the card detail path does.
            Pause();

            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name, task =>
            {
                task.SetupForStart(true);
            });
        }

        /// <summary>
        /// Fires and clears any pending handler first, then looks for a guide flagged to start on a
        /// click. Because any new handler is added after the clear, it survives until the next call
        /// rather than firing at once.
        /// </summary>
        protected override void OnUserGuideEnd()
        {
            if (eventOnUserGuideEnd != null)
            {
                eventOnUserGuideEnd();
                eventOnUserGuideEnd = null;
            }

            string location = UserGuideUITask.GetLocationByUITaskName(typeof(BookUITask).Name);
            var userGuideData = UserGuideUITask.QueryUserGuide(location);

            // Uses the same location lookup as the loading check, but only guides flagged
            // IsActivateByUIClicked launch here.
            if (userGuideData != null && userGuideData.IsActivateByUIClicked)
            {
                UserGuideUITask.LaunchUserGuide(userGuideData,
                                                null,
                                                () => { BlockUIInput(); },
                                                () => { UnblockUIInput(); });
                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask("UserGuideUITask");
                };
            }
        }
        #endregion
    }
}
