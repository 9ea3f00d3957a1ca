/*
 * Shows the monthly VIP card panel. Awake fills the fixed captions from the string table and hooks
 * up the buttons. UpdateMonthVIPInfo redraws the price slogan, the daily bonus items, the current
 * gold, the remaining days and the bonus buttons from the player context. Button clicks are not
 * handled here: they are passed on through two events to whoever subscribed, and ClearContext
 * drops those subscribers.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 月卡界面.
/// </summary>
public class GameActivityMonthVIPUIController : UIControllerBase
{
    [AutoBind]
    public UILabel labelMonthVIPSlogan;

    [AutoBind]
    public UILabel labelMonthVIPTotalValueTitle;

    [AutoBind]
    public UIButton buttonMonthVIPGoToBuy;

    [AutoBind("buttonMonthVIPGoToBuy/labelMonthVIPGoToBuy")]
    public UILabel labelMonthVIPGoToBuy;

    [AutoBind]
    public UIButton buttonMonthVIPGetBonus;

    [AutoBind("buttonMonthVIPGetBonus/labelMonthVIPGetBonus")]
    public UILabel labelMonthVIPGetBonus;

    [AutoBind]
    public UIButton buttonMonthVIPAlreadyGotBonus;

    [AutoBind("buttonMonthVIPAlreadyGotBonus/labelMonthVIPAlreadyGotBonus")]
    public UILabel labelMonthVIPAlreadyGotBonus;

    [AutoBind]
    public UILabel labelMonthVIPDailyBonus;

    [AutoBind]
    public UILabel labelMonthVIPAvailableDaysTitle;

    [AutoBind]
    public UILabel labelMonthVIPAvailableDays;

    [AutoBind]
    public UILabel labelMonthVIPCurrGoldTitle;

    [AutoBind]
    public UILabel labelMonthVIPCurrGold;

    [AutoBind("Item1")]
    public GetItemUIItemController MonthVIPBonusItem01;

    [AutoBind("Item2")]
    public GetItemUIItemController MonthVIPBonusItem02;

    [AutoBind("Item3")]
    public GetItemUIItemController MonthVIPBonusItem03;

    [AutoBind("Item4")]
    public GetItemUIItemController MonthVIPBonusItem04;

    public event Action EventOnMonthVIPGetBonus;
    public event Action EventOnButtonGoToRechargeClick;

    void Awake()
    {
        labelMonthVIPTotalValueTitle.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCTotalValue", string.Empty).Value;
        labelMonthVIPGoToBuy.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCGoBuy", string.Empty).Value;
        labelMonthVIPDailyBonus.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_DailyBonus", string.Empty).Value;
        labelMonthVIPAvailableDaysTitle.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AvailableDays", string.Empty).Value;
        labelMonthVIPGetBonus.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("MailDetailUI_GetAward", string.Empty).Value;
        labelMonthVIPAlreadyGotBonus.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("MailDetailUI_GotAward", string.Empty).Value;
        labelMonthVIPCurrGoldTitle.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_CurrentGoldMoney", string.Empty).Value;
        // The claim button and the already-claimed button both raise the same get-bonus event, and
        // UpdateMonthVIPInfo keeps only one of them visible at a time.
        UIEventListener.Get(buttonMonthVIPGoToBuy.gameObject).onClick += OnGoToRechargeButtonClick;
        UIEventListener.Get(buttonMonthVIPGetBonus.gameObject).onClick += OnMonthVIPGetBonusButtonClick;
        UIEventListener.Get(buttonMonthVIPAlreadyGotBonus.gameObject).onClick += OnMonthVIPGetBonusButtonClick;
    }

    /// <summary>
    /// Reads everything from GameClient.instance when it is called, so calling it again after the
    /// player's data changes redraws the panel with the new values.
    /// </summary>
    public void UpdateMonthVIPInfo(Dictionary<string, SpriteInfo> spriteDict)
    {
        // Mall recharge entry 7 supplies the price and the gold amount used in the slogan.
        var info = GameClient.instance.configLoader.GetMallRechargeInfo(7);
        // The slogan is built as price, first caption, gold, second caption. With RMBCostNum 30
        // and RechargeGoldNum 300 it reads "30" + caption1 + "300" + caption2.
        labelMonthVIPSlogan.text = info.RMBCostNum + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCSlogan01", string.Empty).Value + info.RechargeGoldNum + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCSlogan02", string.Empty).Value;

        var player = GameClient.instance.playerContext;
        // Bonus entries fill the four slots in list order. The list must hold at most four
        // entries, and slots past its end are not touched, so they keep whatever they showed
        // before.
        List<GetItemUIItemController> monthVIPBonusItem = new List<GetItemUIItemController>(){MonthVIPBonusItem01, MonthVIPBonusItem02, MonthVIPBonusItem03, MonthVIPBonusItem04};
        int i = 0;
        foreach (var item in player.MonthVIPDailyBonus)
        {
            monthVIPBonusItem[i++].SetDropItem(item, spriteDict, true);
        }

        labelMonthVIPCurrGold.text = player.goldMoney.ToString();
        labelMonthVIPAvailableDays.text = player.MonthVIPExpireDayNum.ToString();

        // Exactly one of the two bonus buttons is shown, chosen by IsTodayMonthVIPBonusTaken.
        NGUITools.SetActive(buttonMonthVIPGetBonus.gameObject, !player.IsTodayMonthVIPBonusTaken);
        NGUITools.SetActive(buttonMonthVIPAlreadyGotBonus.gameObject, player.IsTodayMonthVIPBonusTaken);
    }

    public void OnMonthVIPGetBonusButtonClick(GameObject _obj)
    {
        // Raises the event only if something has subscribed; with no subscriber the click does
        // nothing.
        if (EventOnMonthVIPGetBonus != null)
        {
            EventOnMonthVIPGetBonus();
        }
    }

    public void OnGoToRechargeButtonClick(GameObject _obj)
    {
        // Same relay pattern as the bonus click, for the go-to-buy button.
        if (EventOnButtonGoToRechargeClick != null)
        {
            EventOnButtonGoToRechargeClick();
        }
    }

    /// <summary>
    /// Removes all event subscribers, so a later owner of this controller does not also trigger
    /// handlers attached earlier.
    /// </summary>
    public override void ClearContext()
    {
        EventOnMonthVIPGetBonus = null;
        EventOnButtonGoToRechargeClick = null;
    }
}
