/*
 * Hosts the activity tabs and switches which activity panel is visible. The dining hall panel is
 * bound in the scene, while the others arrive one by one through AttachSubActivityUI, which
 * instantiates a prefab under the panel root and keeps its controller in a property. SwitchMode
 * then activates only the chosen panel and marks its tab selected. EnableTabButton and
 * RepositionTabItemsGrid show or hide tabs and re-lay the grid, and UpdateNewEventTag sets each
 * tab's new-event tag from the player context. Tab clicks only raise an event carrying their
 * activity type.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

/// <summary>
/// The activity screen: a tab per activity, each showing its own panel. The panels are prefabs
/// attached at run time by component name; only the open activities' tabs show. The mystery
/// merchant's arrival card shows over the merchant's panel.
/// </summary>
public class GameActivityUIController : UIControllerBase
{
    public enum ActivityType
    {
        Messhall,
        AccumulatedRecharge,
        FirstRecharge,
        TimeLimitedGacha,
        MonthVIP,
        BiaoJuProfit,
        TreasureHunt,
        FightPowerGift,
        DailyRecharge,
        CumulativeConsume,
        RemindActivity,
        MysteryBussinessman,
        VIPProfit,
        ShortTermRecharge,
        TimeLimitedDiscount,
        /// <summary>
        /// ShowTimeLimitedGachaGet has no tab or panel of its own; SwitchMode shows the gacha panel
        /// for it.
        /// </summary>
        ShowTimeLimitedGachaGet,
    }

    [AutoBind] public UIButton MainSceneButton;
    [AutoBind] public UIGrid TabItemsGrid;
    [AutoBind] public GameObject SubActivityRoot;
    /// <summary>
    /// Bound in the scene rather than attached, so the dining hall panel exists from the start.
    /// </summary>
    [AutoBind] public GameActivityMesshallUIController MesshallUICtrl;
    [AutoBind] public GameActivityMysteryBussinessmanIntoUIController MysteryBussinessmanIntoUICtrl;

    [AutoBind] public GameActivityTabItemController MesshallTabItem;
    [AutoBind] public GameActivityTabItemController AccumulatedRechargeTabItem;
    [AutoBind] public GameActivityTabItemController FirstRechargeTabItem;
    [AutoBind] public GameActivityTabItemController TimeLimitedGachaTabItem;
    [AutoBind] public GameActivityTabItemController MonthVIPTabItem;
    [AutoBind] public GameActivityTabItemController BiaoJuProfitTabItem;
    [AutoBind] public GameActivityTabItemController TreasureHuntTabItem;
    [AutoBind] public GameActivityTabItemController FightPowerGiftTabItem;
    [AutoBind] public GameActivityTabItemController DailyRechargeTabItem;
    [AutoBind] public GameActivityTabItemController CumulativeConsumeTabItem;
    [AutoBind] public GameActivityTabItemController RemindActivityTabItem;
    [AutoBind] public GameActivityTabItemController MysteryBussinessmanTabItem;
    [AutoBind] public GameActivityTabItemController VIPProfitTabItem;
    [AutoBind] public GameActivityTabItemController ShortTermRechargeTabItem;
    [AutoBind] public GameActivityTabItemController TimeLimitedDiscountTabItem;

    public GameActivityAccumulatedRechargeUIController AccumulatedRechargeUICtrl { get; private set; }
    public GameActivityFirstRechargeUIController FirstRechargeUICtrl { get; private set; }
    public GameActivityTimeLimitedGachaUIController TimeLimitedGachaUICtrl { get; private set; }
    public GameActivityMonthVIPUIController MonthVIPUICtrl { get; private set; }
    public GameActivityBiaoJuProfitUIController BiaojuProfitUICtrl { get; private set; }
    public GameActivityTreasureHuntUIController TreasureHuntUICtrl { get; private set; }
    public GameActivityFightPowerGiftUIController FightPowerGiftUICtrl { get; private set; }
    public GameActivityDailyRechargeUIController DailyRechargeUICtrl { get; private set; }
    public GameActivityCumulativeConsumeUIController CumulativeConsumeUICtrl { get; private set; }
    public GameActivityActivityRemindUIController RemindActivityUICtrl { get; private set; }
    public GameActivityMysteryBussinessmanUIController MysteryBussinessmanUICtrl { get; private set; }
    public GameActivityVIPProfitGiftUIController VIPProfitUICtrl { get; private set; }
    public GameActivityShortTermRechargeUIController ShortTermRechargeUICtrl { get; private set; }
    public GameActivityTimeLimitedDiscountUIController TimeLimitedDiscountUICtrl { get; private set; }

    /// <summary>
    /// Holds the last mode passed to SwitchMode, ShowTimeLimitedGachaGet included, and -1 before
    /// the first switch.
    /// </summary>
    public ActivityType CurrMode { get; private set; }

    public event Action EventOnButtonMainSceneClick;
    public event Action<ActivityType> EventOnActivityTabItemClick;

    private void Awake()
    {
        UIEventListener.Get(MainSceneButton.gameObject).onClick += go => EventOnButtonMainSceneClick?.Invoke();
        // The type is copied per tab so each click handler reports its own activity.
        foreach (KeyValuePair<ActivityType, GameActivityTabItemController> tab in Tabs())
        {
            ActivityType type = tab.Key;
            UIEventListener.Get(tab.Value.gameObject).onClick += go => EventOnActivityTabItemClick?.Invoke(type);
            // Tab captions come from the StringTable row GameActivityUI_Tab followed by the type
            // name, e.g. GameActivityUI_TabMesshall, with the bare type name as fallback.
            tab.Value.TabText = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Tab" + type, type.ToString()).Value;
        }
        // The merchant's arrival card starts hidden and is hidden again on every SwitchMode; this
        // controller never shows it.
        MysteryBussinessmanIntoUICtrl.gameObject.SetActive(false);
        // -1 matches no ActivityType member, marking that no panel has been chosen yet.
        CurrMode = (ActivityType)(-1);
    }

    public override void ClearContext()
    {
        EventOnButtonMainSceneClick = null;
        EventOnActivityTabItemClick = null;
    }

    /// <summary>
    /// Copies the panel prefab under the panel root and keeps the named controller on it.
    /// </summary>
    public void AttachSubActivityUI(GameObject prefab, string controllerName)
    {
        // The controller's type is resolved from its name alone with Type.GetType, so the name
        // must be the type name exactly as the switch lists it.
        GameObject go = NGUITools.AddChild(SubActivityRoot, prefab);
        Component ctrl = go.GetComponent(Type.GetType(controllerName));
        // New panels start hidden; only SwitchMode shows one.
        go.SetActive(false);
        // A name outside the switch still gets its hidden copy under the root, but no property
        // refers to it, so SwitchMode never shows it.
        switch (controllerName)
        {
            // Attaching the same name again replaces the property, leaving the earlier copy hidden
            // under the root.
            case "GameActivityAccumulatedRechargeUIController": AccumulatedRechargeUICtrl = (GameActivityAccumulatedRechargeUIController)ctrl; break;
            case "GameActivityFirstRechargeUIController": FirstRechargeUICtrl = (GameActivityFirstRechargeUIController)ctrl; break;
            case "GameActivityTimeLimitedGachaUIController": TimeLimitedGachaUICtrl = (GameActivityTimeLimitedGachaUIController)ctrl; break;
            case "GameActivityMonthVIPUIController": MonthVIPUICtrl = (GameActivityMonthVIPUIController)ctrl; break;
            case "GameActivityBiaoJuProfitUIController": BiaojuProfitUICtrl = (GameActivityBiaoJuProfitUIController)ctrl; break;
            case "GameActivityTreasureHuntUIController": TreasureHuntUICtrl = (GameActivityTreasureHuntUIController)ctrl; break;
            case "GameActivityFightPowerGiftUIController": FightPowerGiftUICtrl = (GameActivityFightPowerGiftUIController)ctrl; break;
            case "GameActivityDailyRechargeUIController": DailyRechargeUICtrl = (GameActivityDailyRechargeUIController)ctrl; break;
            case "GameActivityCumulativeConsumeUIController": CumulativeConsumeUICtrl = (GameActivityCumulativeConsumeUIController)ctrl; break;
            case "GameActivityActivityRemindUIController": RemindActivityUICtrl = (GameActivityActivityRemindUIController)ctrl; break;
            case "GameActivityMysteryBussinessmanUIController": MysteryBussinessmanUICtrl = (GameActivityMysteryBussinessmanUIController)ctrl; break;
            case "GameActivityVIPProfitGiftUIController": VIPProfitUICtrl = (GameActivityVIPProfitGiftUIController)ctrl; break;
            case "GameActivityShortTermRechargeUIController": ShortTermRechargeUICtrl = (GameActivityShortTermRechargeUIController)ctrl; break;
            case "GameActivityTimeLimitedDiscountUIController": TimeLimitedDiscountUICtrl = (GameActivityTimeLimitedDiscountUIController)ctrl; break;
        }
    }

    /// <summary>
    /// Shows the mode's panel (the merchant's arrival card goes) and selects its tab; the gacha
    /// result uses the gacha panel.
    /// </summary>
    public void SwitchMode(ActivityType mode)
    {
        CurrMode = mode;
        // Any switch, even to the merchant's own panel, hides the merchant's arrival card.
        MysteryBussinessmanIntoUICtrl.gameObject.SetActive(false);
        // panelMode differs from mode only for the gacha result; CurrMode still records the result
        // mode itself.
        ActivityType panelMode = mode == ActivityType.ShowTimeLimitedGachaGet ? ActivityType.TimeLimitedGacha : mode;
        foreach (KeyValuePair<ActivityType, MonoBehaviour> panel in Panels())
        {
            // Panels not yet attached are null and are skipped, so switching before attachment
            // only updates the tabs.
            if (panel.Value != null)
            {
                panel.Value.gameObject.SetActive(panel.Key == panelMode);
            }
        }
        // Tab selection uses the same panel mode, so only the tab of the shown panel is selected;
        // ShowTimeLimitedGachaGet is never a tab key itself.
        foreach (KeyValuePair<ActivityType, GameActivityTabItemController> tab in Tabs())
        {
            tab.Value.IsSelected = tab.Key == panelMode;
        }
    }

    public void EnableTabButton(ActivityType type, bool enable)
    {
        GameActivityTabItemController tab;
        // Types without a tab, such as ShowTimeLimitedGachaGet, are ignored.
        if (Tabs().TryGetValue(type, out tab))
        {
            // Only the tab's game object is toggled; call RepositionTabItemsGrid afterwards to
            // re-lay the grid.
            tab.gameObject.SetActive(enable);
        }
    }

    public void RepositionTabItemsGrid(bool reposition)
    {
        // False leaves the grid as it is; pass true after showing or hiding tabs to lay them out
        // again.
        if (reposition)
        {
            TabItemsGrid.Reposition();
        }
    }

    /// <summary>
    /// Each tag is recomputed from the player context on every call.
    /// </summary>
    public void UpdateNewEventTag()
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        // The first recharge and time-limited gacha tabs get no new-event tag from this method.
        MesshallTabItem.ShowNewEventTag(ctx.HasNewTag_Messhall());
        AccumulatedRechargeTabItem.ShowNewEventTag(ctx.HasNewTag_TotalRecharge());
        MonthVIPTabItem.ShowNewEventTag(ctx.HasNewTag_MonthVIP());
        BiaoJuProfitTabItem.ShowNewEventTag(ctx.HasNewTag_BiaoJuProfit());
        TreasureHuntTabItem.ShowNewEventTag(ctx.HasNewTag_TresureHunt());
        FightPowerGiftTabItem.ShowNewEventTag(ctx.HasNewTag_FightPowerGift());
        DailyRechargeTabItem.ShowNewEventTag(ctx.HasNewTag_DailyRechargeReward());
        CumulativeConsumeTabItem.ShowNewEventTag(ctx.HasNewTag_CumulativeConsumeReward());
        RemindActivityTabItem.ShowNewEventTag(ctx.HasNewTag_RemindActivity());
        MysteryBussinessmanTabItem.ShowNewEventTag(ctx.HasNewTag_MysteryBussinessman());
        VIPProfitTabItem.ShowNewEventTag(ctx.HasNewTag_VIPProfit());
        ShortTermRechargeTabItem.ShowNewEventTag(ctx.HasNewTag_ShortTermRecharge());
        TimeLimitedDiscountTabItem.ShowNewEventTag(ctx.HasNewTag_TimeLimitedDiscount());
    }

    /// <summary>
    /// Builds a fresh map on each call, covering all fifteen tabbed types.
    /// </summary>
    private Dictionary<ActivityType, GameActivityTabItemController> Tabs()
    {
        return new Dictionary<ActivityType, GameActivityTabItemController>
        {
            { ActivityType.Messhall, MesshallTabItem }, { ActivityType.AccumulatedRecharge, AccumulatedRechargeTabItem },
            { ActivityType.FirstRecharge, FirstRechargeTabItem }, { ActivityType.TimeLimitedGacha, TimeLimitedGachaTabItem },
            { ActivityType.MonthVIP, MonthVIPTabItem }, { ActivityType.BiaoJuProfit, BiaoJuProfitTabItem },
            { ActivityType.TreasureHunt, TreasureHuntTabItem }, { ActivityType.FightPowerGift, FightPowerGiftTabItem },
            { ActivityType.DailyRecharge, DailyRechargeTabItem }, { ActivityType.CumulativeConsume, CumulativeConsumeTabItem },
            { ActivityType.RemindActivity, RemindActivityTabItem }, { ActivityType.MysteryBussinessman, MysteryBussinessmanTabItem },
            { ActivityType.VIPProfit, VIPProfitTabItem }, { ActivityType.ShortTermRecharge, ShortTermRechargeTabItem },
            { ActivityType.TimeLimitedDiscount, TimeLimitedDiscountTabItem },
        };
    }

    /// <summary>
    /// Reads the panel properties at call time, so panels attached after Awake appear here;
    /// unattached ones map to null.
    /// </summary>
    private Dictionary<ActivityType, MonoBehaviour> Panels()
    {
        return new Dictionary<ActivityType, MonoBehaviour>
        {
            { ActivityType.Messhall, MesshallUICtrl }, { ActivityType.AccumulatedRecharge, AccumulatedRechargeUICtrl },
            { ActivityType.FirstRecharge, FirstRechargeUICtrl }, { ActivityType.TimeLimitedGacha, TimeLimitedGachaUICtrl },
            { ActivityType.MonthVIP, MonthVIPUICtrl }, { ActivityType.BiaoJuProfit, BiaojuProfitUICtrl },
            { ActivityType.TreasureHunt, TreasureHuntUICtrl }, { ActivityType.FightPowerGift, FightPowerGiftUICtrl },
            { ActivityType.DailyRecharge, DailyRechargeUICtrl }, { ActivityType.CumulativeConsume, CumulativeConsumeUICtrl },
            { ActivityType.RemindActivity, RemindActivityUICtrl }, { ActivityType.MysteryBussinessman, MysteryBussinessmanUICtrl },
            { ActivityType.VIPProfit, VIPProfitUICtrl }, { ActivityType.ShortTermRecharge, ShortTermRechargeUICtrl },
            { ActivityType.TimeLimitedDiscount, TimeLimitedDiscountUICtrl },
        };
    }
}
