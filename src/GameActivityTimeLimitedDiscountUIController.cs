/*
 * Shows a time-limited discount activity panel, filled from the player context held by GameClient.
 * UpdateTimeLimitedDiscountState writes the start and end times, the player's gold and a
 * countdown, and fills one grid row per discount item, with the rows cloned from a template
 * object. Clicks on a row are passed on through this controller's own events: a purchase click
 * sends the row controller, and a sprite click sends only the mall item id. ClearContext destroys
 * the rows and drops every subscriber.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameActivityTimeLimitedDiscountUIController : UIControllerBase
{
    [AutoBind]
    public UILabel LabelCountDownTimer;

    [AutoBind]
    public UILabel LabelCountDownTimerTitle;

    [AutoBind]
    public UILabel LabelActivityStartTime;

    [AutoBind]
    public UILabel LabelActivityEndTime;

    [AutoBind]
    public UILabel LabelCurrentGoldCount;
    [AutoBind]
    public UIGrid TimeLimitedDiscountItemsGrid;

    [AutoBind]
    public GameObject TimeLimitedDiscountItemSource;

    /// <summary>
    /// Holds the row clones in the same order as the context's DiscountItemList, so index i in both
    /// refers to the same item.
    /// </summary>
    List<GameObject> TimeLimitedDiscountItemCache = new List<GameObject>();

    public event Action<GameActivityTimeLimitedDiscountItemController> EventOnTimeLimitedDiscountItemPurchaseButtonClick;

    public event Action<int> EventOnTimeLimitedDiscountItemSpirteClick;

    void Awake()
    {
        // The title text comes from the string table and is set once here, not on each update.
        LabelCountDownTimerTitle.text = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_DiscountActivityTime", "GameActivityUI_DiscountActivityTime").Value;
    }

    public void UpdateTimeLimitedDiscountState(Dictionary<string, SpriteInfo> spriteDict)
    {
        PlayerContext context = GameClient.instance.playerContext;

        // Both times use a fixed 24-hour format, for example 2024-01-05 18:30:00.
        LabelActivityStartTime.text = context.TimeLimitedDiscountStartTime.ToString("yyyy-MM-dd HH:mm:ss");
        LabelActivityEndTime.text = context.TimeLimitedDiscountEndTime.ToString("yyyy-MM-dd HH:mm:ss");

        LabelCurrentGoldCount.text = context.goldMoney.ToString();


        // Clones are rebuilt whenever the cache size differs from the list length, so every
        // item gets exactly one row.
        if (TimeLimitedDiscountItemCache.Count != context.DiscountItemList.Count)
        {
            foreach (var oldClone in TimeLimitedDiscountItemCache)
            {
                GameObject.Destroy(oldClone);
            }
            TimeLimitedDiscountItemCache.Clear();
            // The template is switched on while cloning so each copy starts active, then switched
            // off so the template itself is not shown.
            TimeLimitedDiscountItemSource.SetActive(true);
            for (int i = 0; i < context.DiscountItemList.Count; i++)
            {
                var clone = NGUITools.AddChild(TimeLimitedDiscountItemsGrid.gameObject, TimeLimitedDiscountItemSource);
                TimeLimitedDiscountItemCache.Add(clone);
            }
            TimeLimitedDiscountItemSource.SetActive(false);
        }

        for (int i = 0; i < TimeLimitedDiscountItemCache.Count; i++)
        {
            var clone = TimeLimitedDiscountItemCache[i];
            // Indexes the list by cache position; the cache always matches the list length here.
            var item = context.DiscountItemList[i];

            var clonectrl = clone.GetComponent<GameActivityTimeLimitedDiscountItemController>();
            clonectrl.ClearContext();
            clonectrl.SetMallItemId(item.MallItemID);
            clonectrl.SetItemName(item.Name);
            // Every item's IconRes must be a key in spriteDict, or the indexer throws
            // KeyNotFoundException.
            clonectrl.SetSprite(spriteDict[item.IconRes]);
            clonectrl.SetPrice(item.OriginalGoldPrice, item.CurrentGoldPrice);
            clonectrl.SetItemCount(item.ItemCount);
            // The row gets the remaining allowance, so a maximum of 5 with 2 already bought passes
            // 3.
            clonectrl.SetMaxPurchaseCount(item.TotalBuyCountMax - item.TotalBuyCount);
            // A maximum of zero never marks the row sold out. Otherwise, for example, a maximum of
            // 3 with 3 bought marks it sold out.
            clonectrl.SetIsSoldOut(item.TotalBuyCountMax == 0 ? false : item.TotalBuyCountMax <= item.TotalBuyCount);
            clonectrl.SetIsFragment(item.IsFragment);
            clonectrl.EventOnDiscountItemPurchaseButtonClick += OnDiscountItemPurchaseClick;
            clonectrl.EventOnDiscountItemSpriteClick += OnDiscountItemSpriteClick;
        }

        // The grid is laid out in a later update instead of now, after the new rows have been
        // configured.
        ExcuteNextUpdate(() => TimeLimitedDiscountItemsGrid.Reposition(), 2);
        SetDiscountCountDownTime(context.GetCountDownTimeString(context.TimeLimitedDiscountEndTime));
    }

    public void OnDiscountItemPurchaseClick(GameActivityTimeLimitedDiscountItemController itemCtrl)
    {
        if (EventOnTimeLimitedDiscountItemPurchaseButtonClick != null)
        {
            EventOnTimeLimitedDiscountItemPurchaseButtonClick(itemCtrl);
        }
    }

    public void OnDiscountItemSpriteClick(GameActivityTimeLimitedDiscountItemController itemCtrl)
    {
        if (EventOnTimeLimitedDiscountItemSpirteClick != null)
        {
            // Subscribers receive only the item id and not the row controller.
            EventOnTimeLimitedDiscountItemSpirteClick(itemCtrl.MallItemId);
        }
    }

    public void SetDiscountCountDownTime(string ctTime)
    {
        LabelCountDownTimer.text = ctTime;
    }

    /// <summary>
    /// After this runs the cache is empty, so the next update rebuilds the rows whenever the item
    /// list is not empty.
    /// </summary>
    public override void ClearContext()
    {
        foreach (var itemClone in TimeLimitedDiscountItemCache)
        {
            var itemCtrl = itemClone.GetComponent<GameActivityTimeLimitedDiscountItemController>();
            itemCtrl.ClearContext();
            GameObject.Destroy(itemClone);
        }
        TimeLimitedDiscountItemCache.Clear();
        this.EventOnTimeLimitedDiscountItemPurchaseButtonClick = null;
        this.EventOnTimeLimitedDiscountItemSpirteClick = null;
    }
}
