/*
 * Shows the mystery merchant panel. UpdateGetItemAndInfo sets the gold label, picks one of three
 * layouts by comparing the merchant's leave time with server time, and rebuilds the item list.
 * SetTimeOutLabel refreshes only the countdown part. List rows are clones of the hidden GetItemUI
 * template, kept in a pool of used and free controllers and reused on each rebuild. Enter and
 * forever-buy clicks are passed to subscribers through events, and clicking an item icon opens its
 * detail view.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameActivityMysteryBussinessmanUIController : UIControllerBase
{
    [AutoBind]
    public UIButton EnterButton;
    [AutoBind]
    public UIButton ForeverButton;
    [AutoBind]
    public GetItemUIItemController GetItemUI;
    [AutoBind]
    public UIScrollView MysteryBussinessmanInfoScrollView;
    [AutoBind]
    public UILabel MoneyNumberLabel;
    [AutoBind("TimeOutRoot/TimeOutLabel")]
    public UILabel TimeOutLabel;
    [AutoBind]
    public UILabel ForeverMoneyLabel;
    [AutoBind]
    public UILabel TipsLabel01;
    [AutoBind]
    public UILabel TipsLabel02;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnEnterButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnForeverButtonClick;

    /// <summary>
    /// Pool of row controllers. ItemUsedList holds the rows on screen and ItemFreeList holds hidden
    /// rows ready for reuse; rows move between the two lists instead of being destroyed.
    /// </summary>
    private List<UIControllerBase> ItemFreeList = new List<UIControllerBase>();
    private List<UIControllerBase> ItemUsedList = new List<UIControllerBase>();

    public void Awake()
    {
        UIEventListener.Get(EnterButton.gameObject).onClick += OnEnterButtonClick;
        UIEventListener.Get(ForeverButton.gameObject).onClick += OnForeverButtonClick;
        // The template stays hidden because it is only the source the rows are cloned from;
        // AllocateListItem activates each clone.
        GetItemUI.gameObject.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnEnterButtonClick = null;
        EventOnForeverButtonClick = null;
        base.ClearContext();
    }

    internal void UpdateGetItemAndInfo(Dictionary<string, SpriteInfo> _spriteDict)
    {
        PlayerContext pc = GameClient.instance.playerContext;
        MoneyNumberLabel.text = pc.goldMoney.ToString();
        // A LeaveTime of DateTime.MaxValue hides the forever purchase and the countdown and shows
        // the second tip instead of the first.
        if (GameClient.instance.playerContext.MysteryBussinessmanCtx.LeaveTime == DateTime.MaxValue)
        {
            ForeverButton.gameObject.SetActive(false);
            ForeverMoneyLabel.gameObject.SetActive(false);
            TimeOutLabel.transform.parent.gameObject.SetActive(false);
            TipsLabel01.gameObject.SetActive(false);
            TipsLabel02.gameObject.SetActive(true);
        }
        else if (GameClient.instance.playerContext.MysteryBussinessmanCtx.LeaveTime < GameClient.instance.playerContext.CurrentServerTime)
        {
            // Leave time has already passed: there is no countdown, but the forever purchase is
            // offered with its price, along with the first tip.
            TimeOutLabel.transform.parent.gameObject.SetActive(false);
            ForeverButton.gameObject.SetActive(true);
            ForeverMoneyLabel.gameObject.SetActive(true);
            ForeverMoneyLabel.text = pc.MysteryBussinessmanCtx.ForeverBuyPrice.ToString();
            TipsLabel01.gameObject.SetActive(true);
            TipsLabel02.gameObject.SetActive(false);
        }
        else 
        {
            // Leave time is still ahead: the countdown shows LeaveTime minus server time. For
            // example, a leave time 90 minutes ahead passes a 1 h 30 min span to
            // Utils.TimeSpanToString.
            ForeverButton.gameObject.SetActive(true);
            ForeverMoneyLabel.gameObject.SetActive(true);
            TimeOutLabel.gameObject.SetActive(true);
            ForeverMoneyLabel.text = pc.MysteryBussinessmanCtx.ForeverBuyPrice.ToString();
            TimeOutLabel.text = Utils.TimeSpanToString(pc.MysteryBussinessmanCtx.LeaveTime - pc.CurrentServerTime);
            TipsLabel01.gameObject.SetActive(true);
            TipsLabel02.gameObject.SetActive(false); 
        }

        List<ProDropItemInfo> showItemList = pc.MysteryBussinessmanCtx.ShowItemList;
        
        // Rows from the previous call go back to the free list first, so after the loop exactly
        // one active row exists per entry of ShowItemList.
        FreeAllItem<GetItemUIItemController>();
        foreach (var item in showItemList)
        {
            // Clones are added under the template's parent, so they sit in the same container as
            // the template.
            var getItemUIItemController = AllocateListItem<GetItemUIItemController>(GetItemUI.gameObject,
                    GetItemUI.transform.parent.gameObject);
            getItemUIItemController.SetDropItem(item, _spriteDict, true);
            // A subscription is added on every allocation, including reused rows; FreeAllItem ran
            // ClearContext on those rows when it freed them.
            getItemUIItemController.eventOnIconSpriteClick += getItemUIItemController_eventOnIconSpriteClick;
        }

        // Resets the vertical scrollbar to 0 and refreshes the scrollbars through
        // ExcuteNextUpdate, rather than within this call.
        ExcuteNextUpdate(() => { MysteryBussinessmanInfoScrollView.verticalScrollBar.value = 0; MysteryBussinessmanInfoScrollView.UpdateScrollbars(); }, 1);
    }

    /// <summary>
    /// Refreshes only the countdown without rebuilding the list, using the same three cases as
    /// UpdateGetItemAndInfo. In the past-leave-time case it only hides the countdown.
    /// </summary>
    internal void SetTimeOutLabel()
    {
        PlayerContext pc = GameClient.instance.playerContext;
        if (pc.MysteryBussinessmanCtx.LeaveTime == DateTime.MaxValue)
        {
            ForeverButton.gameObject.SetActive(false);
            ForeverMoneyLabel.gameObject.SetActive(false);
            TimeOutLabel.transform.parent.gameObject.SetActive(false);
        }
        else if (pc.MysteryBussinessmanCtx.LeaveTime < pc.CurrentServerTime)
        {
            TimeOutLabel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            TimeOutLabel.transform.parent.gameObject.SetActive(true);
            TimeOutLabel.text = Utils.TimeSpanToString(pc.MysteryBussinessmanCtx.LeaveTime - pc.CurrentServerTime);
        }
    }

    void getItemUIItemController_eventOnIconSpriteClick(ItemType itemType, int itemID)
    {
        // Builds a drop item from the clicked icon's type and ID so that its details can be shown.
        ProDropItemInfo dropItem = new ProDropItemInfo()
        {
            Type = (int)itemType,
            Id = itemID
        };
        // The callback given here starts GameActivityUITask set to the mystery merchant tab.
        UITaskManager.ShowProDropItem(dropItem, () =>
        {
            UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (returnTask) =>
            {
                returnTask.SetupForStartByCustomTabType(GameActivityUIController.ActivityType.MysteryBussinessman);
            });
        }, null, null);
    }

    private void OnEnterButtonClick(GameObject go)
    {
        if (EventOnEnterButtonClick != null)
        {
            EventOnEnterButtonClick();
        }
    }

    private void OnForeverButtonClick(GameObject go)
    {
        if (EventOnForeverButtonClick != null)
        {
            EventOnForeverButtonClick();
        }
    }

    /// <summary>
    /// Reuses the first free row if there is one; otherwise it clones the prefab under the parent.
    /// Either way the row is recorded as used and activated. The free list should hold only
    /// T_UICtrl rows, since the as cast returns null for any other type.
    /// </summary>
    public T_UICtrl AllocateListItem<T_UICtrl>(GameObject prefab, GameObject parent)
        where T_UICtrl : UIControllerBase
    {
        T_UICtrl t;
        if (ItemFreeList.Count > 0)
        {
            t = ItemFreeList[0] as T_UICtrl;
            ItemUsedList.Add(ItemFreeList[0]);
            ItemFreeList.RemoveAt(0);
        }
        else
        {
            GameObject go = NGUITools.AddChild(parent, prefab);
            t = go.GetComponent<T_UICtrl>();
            ItemUsedList.Add(t);
        }

        t.gameObject.SetActive(true);
        return t;
    }

    public void FreeListItem<T_UICtrl>(T_UICtrl uiCtrl)
        where T_UICtrl : UIControllerBase
    {
        ItemUsedList.Remove(uiCtrl);
        ItemFreeList.Add(uiCtrl);
        uiCtrl.gameObject.SetActive(false);
    }

    public void FreeAllItem<T_UICtrl>()
        where T_UICtrl : UIControllerBase
    {
        // Each used row is reset, moved to the free list and hidden. The used list is emptied only
        // after the loop, because a List cannot be changed while foreach is enumerating it.
        foreach (var item in ItemUsedList)
        {
            item.ClearContext();
            ItemFreeList.Add(item);
            item.gameObject.SetActive(false);
        }

        ItemUsedList.Clear();
    }
}
