/*
 * Fills a scrolled row of event items from a hidden template and keeps the clones as a pool:
 * ReloadItems hides them all, each Add call shows the next one in order, and FinishAddAction lays
 * the row out. The typed fields keep the item of each kind so that a guide step can scroll to it
 * by key. Clicking an item selects it and plays its effect, and the action given to
 * DoEventOnEventItemClick runs after ItemClickEffectTime. The enter and back buttons only raise
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using UnityEngine;

/// <summary>
/// The events screen: a scrolled row of event items (filled anew on each refresh from a hidden
/// template), the selected event's description, enter and back to the main screen.
/// </summary>
public class PVEEventUIController : UIControllerBase
{
    [AutoBind]
    public UIScrollView EventScrollView;
    [AutoBind("EventScrollView/EventGrid")]
    public UIGrid EventGrid;
    [AutoBind("EventScrollView/EventGrid/PVEEventItemSource")]
    public PVEEventItemController PVEEventItemSource;
    [AutoBind]
    public UILabel DescribeLabel;
    [AutoBind]
    public UIButton EnterButton;
    [AutoBind]
    public UIButton MainUIButton;

    /// <summary>Seconds the click effect of an item plays before the event is entered.</summary>
    public float ItemClickEffectTime = 0.3f;

    public event Action eventOnEnterButtonClick;
    public event Action eventOnMainUIButtonClick;

    /// <summary>
    /// The items of the current fill, in the order they were added; it is always the first Count
    /// entries of _items.
    /// </summary>
    [HideInInspector]
    public List<PVEEventItemController> subControllerList = new List<PVEEventItemController>();
    /// <summary>
    /// Set by SetCurrentSelectedItem and set back to null by ReloadItems.
    /// </summary>
    [HideInInspector, NonSerialized]
    public PVEEventItemController currentSelectedItem;
    [HideInInspector, NonSerialized]
    public PVEEventItemController SFExpressageController;
    [HideInInspector, NonSerialized]
    public PVEEventItemController YungongJuqiController;
    [HideInInspector, NonSerialized]
    public PVEEventItemController adventureController;
    [HideInInspector, NonSerialized]
    public PVEEventItemController chuangWangBaoZangController;
    [HideInInspector, NonSerialized]
    public PVEEventItemController daoChangController;
    [HideInInspector, NonSerialized]
    public PVEEventItemController jieBiaoController;
    [HideInInspector, NonSerialized]
    public PVEEventItemController normalJuXianZhuangController;

    /// <summary>
    /// Every clone made so far; clones are reused across refreshes and are never destroyed here.
    /// </summary>
    private List<PVEEventItemController> _items = new List<PVEEventItemController>();

    void Awake()
    {
        UIEventListener.Get(EnterButton.gameObject).onClick += OnEnterButtonClick;
        UIEventListener.Get(MainUIButton.gameObject).onClick += OnMainUIButtonClick;
        // Hidden first so that each clone made from it also starts hidden until AddItem shows it.
        PVEEventItemSource.gameObject.SetActive(false);
    }

    public override void ClearContext()
    {
        eventOnEnterButtonClick = null;
        eventOnMainUIButtonClick = null;
        // Items drop their listeners too, so a reused screen does not call the previous owner.
        foreach (var item in _items)
        {
            item.ClearContext();
        }
    }

    /// <summary>Hides every item and forgets the selection before the items are added again.</summary>
    public void ReloadItems()
    {
        // Emptying the list moves AddItem's cursor back to the first pooled item.
        subControllerList.Clear();
        currentSelectedItem = null;
        foreach (var item in _items)
        {
            item.gameObject.SetActive(false);
        }
    }

    private PVEEventItemController AddItem(UIFunctionType type, bool isLocked, string timeText = null)
    {
        if (_items.Count == subControllerList.Count)
        {
            GameObject go = NGUITools.AddChild(EventGrid.gameObject, PVEEventItemSource.gameObject);
            // The template's name plus the clone's position, so the third clone gets the
            // template's name followed by 2.
            go.name = PVEEventItemSource.name + _items.Count;
            _items.Add(go.GetComponent<PVEEventItemController>());
        }
        // subControllerList.Count is the cursor into the pool: after a fill of 5 items, a new fill
        // of 3 reuses clones 0 to 2 and leaves 3 and 4 hidden, while a fill of 7 clones 2 more.
        var item = _items[subControllerList.Count];
        item.gameObject.SetActive(true);
        item.SetEvent(type, isLocked, timeText);
        subControllerList.Add(item);
        return item;
    }

    public void AddSFExpressageItem(bool isLocked)
    {
        SFExpressageController = AddItem(UIFunctionType.SFExpress, isLocked);
    }

    public void AddJuXianZhuangSpecialItem(bool isLocked, string endTime)
    {
        // Uses the same function type, and so the same picture, as AddJuXianZhuangItem, but it is
        // not stored, so no guide key can scroll to it.
        AddItem(UIFunctionType.JuxianzhuangActive9, isLocked, endTime);
    }

    public void AddJuXianZhuangItem(bool isLocked, string endTime = null)
    {
        normalJuXianZhuangController = AddItem(UIFunctionType.JuxianzhuangActive9, isLocked, endTime);
    }

    public void AddJieBiaoItem(bool isLocked)
    {
        jieBiaoController = AddItem(UIFunctionType.KongFuRob, isLocked);
    }

    public void AddAdventureItem(bool isLocked)
    {
        adventureController = AddItem(UIFunctionType.AdventrueEnter, isLocked);
    }

    public void AddChuanWangBaoZangItem(bool isLocked)
    {
        chuangWangBaoZangController = AddItem(UIFunctionType.ChuanWangBaoZang, isLocked);
    }

    public void AddDaoChangItem(bool isLocked)
    {
        daoChangController = AddItem(UIFunctionType.DaoChang, isLocked);
    }

    public void AddYungongJuqiItem(bool isLocked)
    {
        YungongJuqiController = AddItem(UIFunctionType.YungongJuqi, isLocked);
    }

    public void FinishAddAction()
    {
        // Call once after the Add calls so that the grid places the items that are shown.
        EventGrid.Reposition();
    }

    public void SetCurrentSelectedItem(PVEEventItemController item)
    {
        currentSelectedItem = item;
        foreach (var sub in subControllerList)
        {
            // Passing null clears every highlight.
            sub.SetSelected(sub == item);
        }
    }

    public void SetDescribeInfo(string text)
    {
        DescribeLabel.text = text;
    }

    /// <summary>Plays the item's click effect, then runs the action.</summary>
    public void DoEventOnEventItemClick(PVEEventItemController item, Action onEffectEnd)
    {
        item.PlayClickEffect();
        // onEffectEnd must not be null, since RunAfter calls it without a check. A coroutine stops
        // if this object is deactivated, so the action is then skipped.
        StartCoroutine(RunAfter(ItemClickEffectTime, onEffectEnd));
    }

    private IEnumerator RunAfter(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    public void EnableAllScrollView()
    {
        EventScrollView.enabled = true;
    }

    public void DisableAllScrollView()
    {
        // With the UIScrollView component disabled, the row no longer reacts to drags until
        // EnableAllScrollView is called.
        EventScrollView.enabled = false;
    }

    /// <summary>Scrolls the item that a guide step selects ("SelectDaoChang", ...) to the front.</summary>
    public void SetScrollViewForPveEventItem(string userGuideParam)
    {
        var items = new Dictionary<string, PVEEventItemController>
        {
            { "SelectJuXianZhuang", normalJuXianZhuangController }, { "SelectKongFuRob", jieBiaoController },
            { "SelectChuangWang", chuangWangBaoZangController }, { "SelectSFExpress", SFExpressageController },
            { "SelectAdventure", adventureController }, { "SelectDaoChang", daoChangController },
            { "SelectYungongJuqi", YungongJuqiController },
        };
        PVEEventItemController item;
        // An unknown key, or a kind that was never added, leaves the row where it is.
        if (items.TryGetValue(userGuideParam, out item) && item != null)
        {
            // Moves the scroll view by the item's offset in the negative direction, so an item at
            // (400, 0) puts the view at (-400, 0).
            EventScrollView.transform.localPosition = Vector3.zero - item.transform.localPosition;
        }
    }

    private void OnEnterButtonClick(GameObject go)
    {
        if (eventOnEnterButtonClick != null)
        {
            eventOnEnterButtonClick();
        }
    }

    private void OnMainUIButtonClick(GameObject go)
    {
        if (eventOnMainUIButtonClick != null)
        {
            eventOnMainUIButtonClick();
        }
    }
}
