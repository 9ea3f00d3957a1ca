/*
 * Builds and drives an NGUI catalogue screen with three main tabs (Card, Equip, Kongfu), each with
 * a row of sub-category buttons. The screen lays out the items of one sub-category in a scrolling
 * grid, grouped by star rating from four stars down to one, with a header above each group. The
 * item list, sprite table and item-click callback must be stored with UpdateBookCardItems before
 * SetTabSelectedMode or any SetSubMode method runs, because the layout reads them. Item views are
 * clones of one hidden template, kept in a pool that is reused on each rebuild. Button clicks only
 * move the highlight and raise public events, and the subscribers decide what to show next.
 */
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;


public class BookUIController : UIControllerBase{

    [AutoBind]
    public UIButton MainUIButton;
    [AutoBind]
    public UIButton ReturnButton;
    [AutoBind]
    public GameObject ButtonSelectCard;
    [AutoBind]
    public GameObject ButtonSelectEquip;
    [AutoBind]
    public GameObject ButtonSelectKongfu;


    [AutoBind]
    public UIButton TabCardUnselected;
    [AutoBind]
    public UIButton TabCardSelected;
    [AutoBind]
    public UIButton TabEquipUnselected;
    [AutoBind]
    public UIButton TabEquipSelected;
    [AutoBind]
    public UIButton TabKongfuUnselected;
    [AutoBind]
    public UIButton TabKongfuSelected;

    /// <summary>
    /// The path argument finds each sub-category button under its row object. The row objects
    /// themselves are shown and hidden as a whole by SetTabSelectedMode.
    /// </summary>
    [AutoBind("ButtonSelectCard/ButtonSelectCard1")]
    public UIButton ButtonSelectCard1;
    [AutoBind("ButtonSelectCard/ButtonSelectCard2")]
    public UIButton ButtonSelectCard2;
    [AutoBind("ButtonSelectCard/ButtonSelectCard3")]
    public UIButton ButtonSelectCard3;
    [AutoBind("ButtonSelectCard/ButtonSelectCard4")]
    public UIButton ButtonSelectCard4;

    [AutoBind("ButtonSelectEquip/ButtonSelectEquip1")]
    public UIButton ButtonSelectEquip1;
    [AutoBind("ButtonSelectEquip/ButtonSelectEquip2")]
    public UIButton ButtonSelectEquip2;
    [AutoBind("ButtonSelectEquip/ButtonSelectEquip3")]
    public UIButton ButtonSelectEquip3;

    [AutoBind("ButtonSelectKongfu/ButtonSelectKongfu1")]
    public UIButton ButtonSelectKongfu1;
    [AutoBind("ButtonSelectKongfu/ButtonSelectKongfu2")]
    public UIButton ButtonSelectKongfu2;
    [AutoBind("ButtonSelectKongfu/ButtonSelectKongfu3")]
    public UIButton ButtonSelectKongfu3;

    /// <summary>
    /// Star group headers. SetSubModeScroll moves them into whichever container is current and
    /// places each above its group.
    /// </summary>
    [AutoBind]
    public GameObject StarFour;
    [AutoBind]
    public GameObject StarThree;
    [AutoBind]
    public GameObject StarTwo;
    [AutoBind]
    public GameObject StarOne;

    /// <summary>
    /// Template for every item view. Awake hides it, and GetBookList clones it, so the template
    /// itself never appears in the grid.
    /// </summary>
    [AutoBind]
    public BookItemUIController BookItem;

    /// <summary>
    /// One container per sub-category, and at most one is active at a time. Each must carry a
    /// BoxCollider, because SetSubModeScroll resizes that collider to the laid-out content.
    /// </summary>
    [AutoBind]
    public UIWidget ContainerCardAttacker;
    [AutoBind]
    public UIWidget ContainerCardDefender;
    [AutoBind]
    public UIWidget ContainerCardShooter;
    [AutoBind]
    public UIWidget ContainerCardHealer;
    [AutoBind]
    public UIWidget ContainerKongfuWaiGong;
    [AutoBind]
    public UIWidget ContainerKongfuNeiGong;
    [AutoBind]
    public UIWidget ContainerKongfuQingGong;
    [AutoBind]
    public UIWidget ContainerEquipWeapon;
    [AutoBind]
    public UIWidget ContainerEquipArmor;
    [AutoBind]
    public UIWidget ContainerEquipJewelry;

    [AutoBind]
    public UILabel NumLabel;
    [AutoBind]
    public UIScrollView DisplayScrollView;

    

    /// <summary>
    /// The container that the current sub-category is laid out into. It is set by the SetSubMode
    /// methods and only changed for a listed mode.
    /// </summary>
    private UIWidget _parentOfScrollItem;

    /// <summary>
    /// The BoxCollider of the current container. It is fetched again on every layout, so its height
    /// matches the content.
    /// </summary>
    private BoxCollider ContainerBoxCollider;

    /// <summary>
    /// Vertical space in pixels that each star header takes before its group's items.
    /// </summary>
    public int Starheight = 40;

    /// <summary>
    /// Used only to centre star headers horizontally: 788 / 2 puts them at x = 394.
    /// </summary>
    public int ScrollWidth = 788;

    public int ItemWidth = 100;

    public int ItemHeight = 140;

    /// <summary>
    /// Number of item columns per grid row. ItemWidth and ItemHeight give the cell size, and
    /// offsetOfScroll is the left margin before the first column.
    /// </summary>
    public int countOfLine = 6;

    public int offsetOfScroll = 20;

    /// <summary>
    /// The sub-category button whose tweens are currently played forward. A click on this same
    /// button is ignored.
    /// </summary>
    private GameObject SelectButton;

    /// <summary>
    /// Number of pooled item views handed out since the last ResetBookList. The next GetBookList
    /// call starts from this index.
    /// </summary>
    private int CountOfUsed;
    
    /// <summary>
    /// One entry of the catalogue as supplied by the caller. ItemType picks which config table the
    /// filters look up ItemId in, and a null or empty BookIconPath leaves the view without a
    /// sprite.
    /// </summary>
    public class BookItemInfo
    {
        public ItemType ItemType { get; set; }

        public int ItemId { get; set; }

        public string ItemName { get; set; }

        public string BookIconPath { get; set; }

        public bool IsLocked { get; set; }
    }

    [HideInInspector]
    public event Action EventOnMainUIButtonClick;
    [HideInInspector]
    public event Action EventOnReturnButtonClick;
    [HideInInspector]
    public event Action EventOnTabCardUnselectedClick;
    [HideInInspector]
    public event Action EventOnTabEquipUnselectedClick;
    [HideInInspector]
    public event Action EventOnTabKongfuUnselectedClick;
    [HideInInspector]
    public event Action EventOnButtonSelectCard1Click;
    [HideInInspector]
    public event Action EventOnButtonSelectCard2Click;
    [HideInInspector]
    public event Action EventOnButtonSelectCard3Click;
    [HideInInspector]
    public event Action EventOnButtonSelectCard4Click;
    [HideInInspector]
    public event Action EventOnButtonSelectEquip1Click;
    [HideInInspector]
    public event Action EventOnButtonSelectEquip2Click;
    [HideInInspector]
    public event Action EventOnButtonSelectEquip3Click;
    [HideInInspector]
    public event Action EventOnButtonSelectKongfu1Click;
    [HideInInspector]
    public event Action EventOnButtonSelectKongfu2Click;
    [HideInInspector]
    public event Action EventOnButtonSelectKongfu3Click;

    private List<GameObject> _starList;

    /// <summary>
    /// Built on first use. The index equals star rating minus one, so StarList[3] heads the
    /// four-star group.
    /// </summary>
    private List<GameObject> StarList
    {
        get
        {
            return _starList ?? (_starList = new List<GameObject>()
            {
                StarOne, 
                StarTwo,
                StarThree, 
                StarFour
            });
        }
    }

    private List<BookItemInfo> _bookItemList;

    private Dictionary<string, SpriteInfo> _spriteDic;
    /// <summary>
    /// Callback given to every item view through RegSpriteClickEvent during layout.
    /// </summary>
    public Action<ItemType, int, bool> _onBookItemClick;

    /// <summary>
    /// Pool of cloned item views. It only grows during layout, and ClearContext destroys its
    /// contents.
    /// </summary>
    private List<BookItemUIController> BookItemControllerList = new List<BookItemUIController>();

    /// <summary>
    /// Routes NGUI click events to the private handlers below, which forward them to the public
    /// events.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += OnMainUIButtonClick;
        UIEventListener.Get(ReturnButton.gameObject).onClick += OnReturnButtonClick;
        UIEventListener.Get(TabCardUnselected.gameObject).onClick += OnTabCardUnselectedClick;
        UIEventListener.Get(TabEquipUnselected.gameObject).onClick += OnTabEquipUnselectedClick;
        UIEventListener.Get(TabKongfuUnselected.gameObject).onClick += OnTabKongfuUnselectedClick;
        UIEventListener.Get(ButtonSelectCard1.gameObject).onClick += OnButtonSelectCard1Click;
        UIEventListener.Get(ButtonSelectCard2.gameObject).onClick += OnButtonSelectCard2Click;
        UIEventListener.Get(ButtonSelectCard3.gameObject).onClick += OnButtonSelectCard3Click;
        UIEventListener.Get(ButtonSelectCard4.gameObject).onClick += OnButtonSelectCard4Click;
        UIEventListener.Get(ButtonSelectEquip1.gameObject).onClick += OnButtonSelectEquip1Click;
        UIEventListener.Get(ButtonSelectEquip2.gameObject).onClick += OnButtonSelectEquip2Click;
        UIEventListener.Get(ButtonSelectEquip3.gameObject).onClick += OnButtonSelectEquip3Click;
        UIEventListener.Get(ButtonSelectKongfu1.gameObject).onClick += OnButtonSelectKongfu1Click;
        UIEventListener.Get(ButtonSelectKongfu2.gameObject).onClick += OnButtonSelectKongfu2Click;
        UIEventListener.Get(ButtonSelectKongfu3.gameObject).onClick += OnButtonSelectKongfu3Click;
        // The template must stay hidden. Clones start in the same inactive state, and the layout
        // activates only the ones it uses.
        BookItem.gameObject.SetActive(false);

    }


    /// <summary>
    /// Only stores references and draws nothing. The next SetTabSelectedMode or SetSubMode call
    /// uses them, and a null item list makes that layout throw.
    /// </summary>
    public void UpdateBookCardItems(List<BookItemInfo> bookItemList, Dictionary<string, SpriteInfo> spriteDic, Action<ItemType, int, bool> onBookItemClick)
    {
        _bookItemList = bookItemList;
        _spriteDic = spriteDic;
        _onBookItemClick = onBookItemClick;
    }

    /// <summary>
    /// Clamps only from above. For example, curr 12 with max 10 shows "10/10", while a negative
    /// curr is shown as is.
    /// </summary>
    public void SetItemNumInfo(int curr, int max)
    {
        if(curr > max)
        {
            curr = max;
        }
        NumLabel.text = string.Format("{0}/{1}", curr.ToString(), max.ToString());
    }




    /// <summary>
    /// Switches the main tab, showing its selected tab art and sub-category button row, and opens
    /// the tab's default sub-category, the one of its highlighted first button (Armor for Equip).
    /// An unlisted mode only hides the containers.
    /// </summary>
    public void SetTabSelectedMode(ItemType mode)
    {
        HideAllScrollContainer();
        switch (mode)
        {
            case ItemType.Card:
                TabCardSelected.gameObject.SetActive(true);
                TabKongfuSelected.gameObject.SetActive(false);
                TabEquipSelected.gameObject.SetActive(false);

                TabCardUnselected.gameObject.SetActive(false);
                TabKongfuUnselected.gameObject.SetActive(true);
                TabEquipUnselected.gameObject.SetActive(true);

                ButtonSelectCard.gameObject.SetActive(true);
                ButtonSelectEquip.gameObject.SetActive(false);
                ButtonSelectKongfu.gameObject.SetActive(false);

                // Highlights the first sub-category button and records it as SelectButton, so
                // clicking it again does nothing until another button is chosen.
                ShownButtonAni(ButtonSelectCard1.gameObject);

                SetSubModeCard(ProfessionType.Attacker);

                break;
            case ItemType.Kongfu:
                TabCardSelected.gameObject.SetActive(false);
                TabKongfuSelected.gameObject.SetActive(true);
                TabEquipSelected.gameObject.SetActive(false);

                TabCardUnselected.gameObject.SetActive(true);
                TabKongfuUnselected.gameObject.SetActive(false);
                TabEquipUnselected.gameObject.SetActive(true);

                ButtonSelectCard.gameObject.SetActive(false);
                ButtonSelectEquip.gameObject.SetActive(false);
                ButtonSelectKongfu.gameObject.SetActive(true);

                ShownButtonAni(ButtonSelectKongfu1.gameObject);

                SetSubModeKongfu(KongfuSubType.WaiGong);

                break;
            case ItemType.Equip:
                TabCardSelected.gameObject.SetActive(false);
                TabKongfuSelected.gameObject.SetActive(false);
                TabEquipSelected.gameObject.SetActive(true);

                TabCardUnselected.gameObject.SetActive(true);
                TabKongfuUnselected.gameObject.SetActive(true);
                TabEquipUnselected.gameObject.SetActive(false);

                ButtonSelectCard.gameObject.SetActive(false);
                ButtonSelectEquip.gameObject.SetActive(true);
                ButtonSelectKongfu.gameObject.SetActive(false);

                ShownButtonAni(ButtonSelectEquip1.gameObject);

                SetSubModeEquip(EquipSubType.Armor);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Also hides the four star headers. Any group that ends up empty therefore stays hidden after
    /// the next layout.
    /// </summary>
    private void HideAllScrollContainer()
    {
        ContainerCardAttacker.gameObject.SetActive(false);
        ContainerCardDefender.gameObject.SetActive(false);
        ContainerCardShooter.gameObject.SetActive(false);
        ContainerCardHealer.gameObject.SetActive(false);
        ContainerKongfuWaiGong.gameObject.SetActive(false);
        ContainerKongfuNeiGong.gameObject.SetActive(false);
        ContainerKongfuQingGong.gameObject.SetActive(false);
        ContainerEquipWeapon.gameObject.SetActive(false);
        ContainerEquipArmor.gameObject.SetActive(false);
        ContainerEquipJewelry.gameObject.SetActive(false);

        foreach (var starObj in StarList)
        {
            starObj.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the grid for one card profession. The order matters: the pool must be released
    /// before the layout takes items from it again, and the containers must be hidden before one is
    /// shown.
    /// </summary>
    public void SetSubModeCard(ProfessionType mode)
    {
        ResetBookList();
        HideAllScrollContainer();
        switch (mode)
        {
            case ProfessionType.Attacker:
                ContainerCardAttacker.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerCardAttacker;
                break;
            case ProfessionType.Defender:
                ContainerCardDefender.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerCardDefender;
                break;
            case ProfessionType.Shooter:
                ContainerCardShooter.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerCardShooter;
                break;
            case ProfessionType.Healer:
                ContainerCardHealer.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerCardHealer;
                break;
            // An unlisted profession shows no container and leaves _parentOfScrollItem at its
            // earlier value. The layout then goes into that value.
            default:
                break;
        }

        // The filter is called once per item for each star rating (1 to 4), and an item passes
        // only if its card config matches both the profession and that star rating. Items of other
        // types never pass.
        SetSubModeScroll(delegate(BookItemInfo item, int star)
        {
            if(item.ItemType == ItemType.Card)
            {
                var cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(item.ItemId);
                if(cardInfo.ProfessionType == mode && cardInfo.Star == star)
                {
                    return true;
                }
                return false;
            }
            return false;
        });
    }
    /// <summary>
    /// Same flow as SetSubModeCard, but it matches equipment sub-type and star rating through the
    /// equip config.
    /// </summary>
    public void SetSubModeEquip(EquipSubType mode)
    {
        ResetBookList();
        HideAllScrollContainer();
        switch (mode)
        {
            case EquipSubType.Armor:
                ContainerEquipArmor.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerEquipArmor;
                break;
            case EquipSubType.Jewelry:
                ContainerEquipJewelry.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerEquipJewelry;
                break;
            case EquipSubType.Weapon:
                ContainerEquipWeapon.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerEquipWeapon;
                break;
            default:
                break;
        }

        SetSubModeScroll(delegate(BookItemInfo item, int star)
        {
            if (item.ItemType == ItemType.Equip)
            {
                var equip = LogicDataHelper.ConfigDataLoader.GetEquipInfo(item.ItemId);
                if (equip.SubType == mode && equip.Star == star)
                {
                    return true;
                }
                return false;
            }
            return false;
        });
    }
    /// <summary>
    /// Same flow as SetSubModeCard, but it matches kongfu sub-type and star rating through the
    /// kongfu config.
    /// </summary>
    public void SetSubModeKongfu(KongfuSubType mode)
    {
        ResetBookList();
        HideAllScrollContainer();
        switch (mode)
        {
            case KongfuSubType.NeiGong:
                ContainerKongfuNeiGong.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerKongfuNeiGong;
                break;
            case KongfuSubType.QingGong:
                ContainerKongfuQingGong.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerKongfuQingGong;
                break;
            case KongfuSubType.WaiGong:
                ContainerKongfuWaiGong.gameObject.SetActive(true);
                _parentOfScrollItem = ContainerKongfuWaiGong;
                break;
            default:
                break;
        }

        SetSubModeScroll(delegate(BookItemInfo item, int star)
        {
            if (item.ItemType == ItemType.Kongfu)
            {
                var kongfu = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(item.ItemId);
                if (kongfu.SubType == mode && kongfu.Star == star)
                {
                    return true;
                }
                return false;
            }
            return false;
        });
    }

    /// <summary>
    /// Lays out every item that passes filterFunc in the current container, one group per star
    /// rating from 4 down to 1. Each non-empty group gets a header and a grid. nstart is the
    /// running height in pixels and moves down past each header and each group's rows. At the end
    /// it sets the container height and its collider height.
    /// </summary>
    private void SetSubModeScroll(Func<BookItemInfo, int, bool> filterFunc)
    {

        var nstart = 0;
        ContainerBoxCollider = _parentOfScrollItem.GetComponent<BoxCollider>();
        // The loop variable is a StarList index, so the filter is called with star + 1. Index 3
        // selects four-star items, which therefore come first.
        for (int star = 3; star >= 0; star--)
        {
            List<BookItemInfo> filterBookItemList = new List<BookItemInfo>();
            _bookItemList.ForEach(elem =>
            {
                if (filterFunc(elem, star+1))
                {
                    filterBookItemList.Add(elem);
                }
            });

            // An empty group gets no header, adds no height and takes no items from the pool.
            if(filterBookItemList.Count == 0)
            {
                StarList[star].gameObject.SetActive(false);
            }
            else
            {
                StarList[star].gameObject.SetActive(true);
                // Reparenting the header lets it move and hide with the container. Its y is the
                // middle of its 40-pixel band: with nstart 0 it is -20.
                StarList[star].transform.parent = _parentOfScrollItem.transform;
                var starlocalPos = StarList[star].transform.localPosition;
                starlocalPos.x = ScrollWidth / 2;
                starlocalPos.y = -(nstart + Starheight / 2);
                starlocalPos.z = 1;
                StarList[star].transform.localPosition = starlocalPos;
                nstart += Starheight;





                // Takes the next free item views from the pool. Because CountOfUsed advances,
                // groups within one layout never share views.
                List<BookItemUIController> usedList = GetBookList(filterBookItemList.Count);

                for (var i = 0; i < usedList.Count;i++ )
                {
                    var item = usedList[i];

                    item.gameObject.SetActive(true);
                    var carditem = filterBookItemList[i];
                    item.SetIconName(carditem.ItemName);
                    item.SetItemInfo(carditem.ItemType, carditem.ItemId);

                    item.SetLock(carditem.IsLocked);

                    // The sprite stays null when the item has no icon path or the path is not in
                    // the sprite table. SetIconSprite then receives null.
                    SpriteInfo spriteInfo = null;
                    if (!string.IsNullOrEmpty(carditem.BookIconPath))
                    {
                        _spriteDic.TryGetValue(carditem.BookIconPath, out spriteInfo);
                    }
                    item.SetIconSprite(spriteInfo);
                    item.RegSpriteClickEvent(_onBookItemClick);
                    // Setting transform.parent keeps the world transform, so the local scale can
                    // change. It is forced back to 1 below, so every cell has the same size.
                    item.transform.parent = _parentOfScrollItem.transform;
                    var localPos = item.transform.localPosition;
                    // Fills the grid row by row, with positions measured to the cell centre. For
                    // example, with nstart 40 and the default sizes, item index 7 is in column 1
                    // and row 1: x = 100 + 20 + 50 = 170, and y = -(140 + 40 + 70) = -250.
                    localPos.x = (i % countOfLine) * ItemWidth + offsetOfScroll + ItemWidth / 2;
                    localPos.y = -((i / countOfLine) * ItemHeight + nstart + ItemHeight / 2);
                    localPos.z = 1;
                    item.transform.localPosition = localPos;
                    var localScale = item.transform.localScale;
                    localScale.x = 1;
                    localScale.y = 1;
                    localScale.z = 1;
                    item.transform.localScale = localScale;
                }
                // Adds whole rows only. For example, 8 items over 6 columns take 2 rows, which is
                // 280 pixels.
                nstart += Mathf.CeilToInt(usedList.Count / (float)countOfLine) * ItemHeight;
            }



        }

        // The container and collider must cover the full content height for the scroll view and
        // drag area. For example, a total of 320 gives a collider 320 high centred at y = -160.
        // Integer division drops a half pixel on odd totals.
        _parentOfScrollItem.height = nstart;
        var center = ContainerBoxCollider.center;
        center.y = -(nstart / 2);
        ContainerBoxCollider.center = center;
        var size = ContainerBoxCollider.size;
        size.y = nstart;
        ContainerBoxCollider.size = size;

        // Scroll position is reset through ExcuteNextUpdate rather than directly, after the new
        // sizes have been set.
        ExcuteNextUpdate(renewScrollView, 1U);
    }

    /// <summary>
    /// Returns the next count views from the pool, starting at CountOfUsed, and clones the template
    /// only for the shortfall. For example, with a pool of 10, 6 used and count 7, 4 views are
    /// free, so 3 are cloned, indices 6 to 12 are returned and CountOfUsed becomes 13. It returns
    /// null for a count of zero or less.
    /// </summary>
    private List<BookItemUIController> GetBookList(int count)
    {
        if (count <= 0)
        {
            return null;
        }

        // The shortfall is negative or zero when enough free views exist, and then no clones are
        // made.
        var tmpCount = count - (BookItemControllerList.Count - CountOfUsed);
        for (var i = 0; i < tmpCount; i++)
        {

            // Clones are not parented here. The layout parents them to the current container.
            var item = Instantiate(BookItem) as BookItemUIController;
            var localScale = item.gameObject.transform.localScale;
            localScale.x = 1;
            localScale.y = 1;
            localScale.z = 1;
            item.gameObject.transform.localScale = localScale;
            BookItemControllerList.Add(item);
        }

        List<BookItemUIController> ret = new List<BookItemUIController>();
        for (var i = CountOfUsed; i < CountOfUsed + count; i++)
        {
            ret.Add(BookItemControllerList[i]);
        }
        CountOfUsed += count;

        return ret;
    }

    /// <summary>
    /// Marks the whole pool as free and hides every view. The views stay under their old container
    /// until a layout reparents them.
    /// </summary>
    private void ResetBookList()
    {
        CountOfUsed = 0;
        foreach (var controller in BookItemControllerList)
        {
            controller.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Recomputes the scroll view's position after the content size changed, then puts the vertical
    /// bar back to 0. ForceUpdate makes that value apply at once.
    /// </summary>
    public void renewScrollView()
    {
        DisplayScrollView.UpdatePosition();
        DisplayScrollView.verticalScrollBar.value = 0;
        DisplayScrollView.verticalScrollBar.ForceUpdate();
    }

    /// <summary>
    /// Plays forward every tweener under the button, inactive children included, after reversing
    /// those of the previously highlighted button. Only one sub-category button is highlighted at a
    /// time.
    /// </summary>
    public void ShownButtonAni(GameObject gameObject)
    {
        HideButtonAni(SelectButton);
        SelectButton = gameObject;
        var tweens = gameObject.GetComponentsInChildren<UITweener>(true);
        foreach (var tween in tweens)
        {
            tween.PlayForward();
        }
    }

    public void HideButtonAni(GameObject gameObject)
    {
        // SelectButton is null until the first highlight, so this check is what lets the first
        // call pass.
        if (gameObject != null)
        {
            var tweens = gameObject.GetComponentsInChildren<UITweener>(true);
            foreach (var tween in tweens)
            {
                tween.PlayReverse();
            }
        }
    }

    /// <summary>
    /// Calls ClearContext on each pooled view before destroying it, then empties the pool and drops
    /// all outside subscribers. Star headers and containers are left in place.
    /// </summary>
    public override void ClearContext()
    {
        foreach (var controller in BookItemControllerList)
        {
            controller.ClearContext();
            UnityEngine.Object.Destroy(controller.gameObject);
        }
        BookItemControllerList.RemoveRange(0, BookItemControllerList.Count);

        EventOnMainUIButtonClick = null;
        EventOnReturnButtonClick = null;
        EventOnTabCardUnselectedClick = null;
        EventOnTabEquipUnselectedClick = null;
        EventOnTabKongfuUnselectedClick = null;
        EventOnButtonSelectCard1Click = null;
        EventOnButtonSelectCard2Click = null;
        EventOnButtonSelectCard3Click = null;
        EventOnButtonSelectCard4Click = null;
        EventOnButtonSelectEquip1Click = null;
        EventOnButtonSelectEquip2Click = null;
        EventOnButtonSelectEquip3Click = null;
        EventOnButtonSelectKongfu1Click = null;
        EventOnButtonSelectKongfu2Click = null;
        EventOnButtonSelectKongfu3Click = null;
    }

    /// <summary>
    /// The main, return and tab handlers only raise their event when it has subscribers. Switching
    /// tabs is left to whoever handles the event, for example through SetTabSelectedMode.
    /// </summary>
    private void OnMainUIButtonClick(GameObject go)
    {
        if (EventOnMainUIButtonClick != null)
        {
            EventOnMainUIButtonClick();
        }
    }
    private void OnReturnButtonClick(GameObject go)
    {
        if (EventOnReturnButtonClick != null)
        {
            EventOnReturnButtonClick();
        }
    }
    private void OnTabCardUnselectedClick(GameObject go)
    {
        if (EventOnTabCardUnselectedClick != null)
        {
            EventOnTabCardUnselectedClick();
        }
    }
    private void OnTabEquipUnselectedClick(GameObject go)
    {
        if (EventOnTabEquipUnselectedClick != null)
        {
            EventOnTabEquipUnselectedClick();
        }
    }
    private void OnTabKongfuUnselectedClick(GameObject go)
    {
        if (EventOnTabKongfuUnselectedClick != null)
        {
            EventOnTabKongfuUnselectedClick();
        }
    }
    /// <summary>
    /// A repeat click on the highlighted button raises nothing. Otherwise the highlight moves first
    /// and the event is raised after. The list is not rebuilt here, and every sub-category handler
    /// below follows this same pattern.
    /// </summary>
    private void OnButtonSelectCard1Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectCard1Click != null)
        {
            EventOnButtonSelectCard1Click();
        }
    }
    private void OnButtonSelectCard2Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectCard2Click != null)
        {
            EventOnButtonSelectCard2Click();
        }
    }
    private void OnButtonSelectCard3Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectCard3Click != null)
        {
            EventOnButtonSelectCard3Click();
        }
    }
    private void OnButtonSelectCard4Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectCard4Click != null)
        {
            EventOnButtonSelectCard4Click();
        }
    }
    private void OnButtonSelectEquip1Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectEquip1Click != null)
        {
            EventOnButtonSelectEquip1Click();
        }
    }
    private void OnButtonSelectEquip2Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectEquip2Click != null)
        {
            EventOnButtonSelectEquip2Click();
        }
    }
    private void OnButtonSelectEquip3Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectEquip3Click != null)
        {
            EventOnButtonSelectEquip3Click();
        }
    }
    private void OnButtonSelectKongfu1Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectKongfu1Click != null)
        {
            EventOnButtonSelectKongfu1Click();
        }
    }
    private void OnButtonSelectKongfu2Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectKongfu2Click != null)
        {
            EventOnButtonSelectKongfu2Click();
        }
    }
    private void OnButtonSelectKongfu3Click(GameObject go)
    {
        if (go == SelectButton)
        {
            return;
        }
        ShownButtonAni(go);
        if (EventOnButtonSelectKongfu3Click != null)
        {
            EventOnButtonSelectKongfu3Click();
        }
    }

}
