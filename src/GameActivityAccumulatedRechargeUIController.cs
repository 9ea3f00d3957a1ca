/*
 * Shows the accumulated-recharge activity: a count-down text supplied by the caller, a
 * go-to-recharge button, and one reward row per active gift box read from the player's recharge
 * activity context. UpdateRechargeInfo fills the reused row list up to the gift box count, then
 * sets each row and forwards its reward-button and reward-item clicks to this controller's events,
 * which ClearContext empties.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The accumulated recharge panel: one row per gift box with the progress towards it, a count-down
/// to the activity's end and a go-to-recharge button.
/// </summary>
public class GameActivityAccumulatedRechargeUIController : UIControllerBase
{
    [AutoBind] public UILabel CountDownTimeLabel;
    [AutoBind] public UIButton GoToRechargeButton;
    [AutoBind] public AccumulatedRechargeRewardItemUIController RowTemplate;

    public event Action EventOnButtonGoToRechargeClick;
    public event Action<int> EventOnButtonGetRewardClick;
    public event Action<CommonDropItemUIController> EventOnAccumulatedRechargeRewardItemClick;

    private List<AccumulatedRechargeRewardItemUIController> _rows = new List<AccumulatedRechargeRewardItemUIController>();

    private void Awake()
    {
        // The null-conditional call makes a click with no subscriber do nothing.
        UIEventListener.Get(GoToRechargeButton.gameObject).onClick += go => EventOnButtonGoToRechargeClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnButtonGoToRechargeClick = null;
        EventOnButtonGetRewardClick = null;
        EventOnAccumulatedRechargeRewardItemClick = null;
    }

    public void SetRechargeCountDownTime(string countDown) { CountDownTimeLabel.text = countDown; }

    public void UpdateRechargeInfo(Dictionary<string, SpriteInfo> sprites)
    {
        var ctx = GameClient.instance.playerContext.RechargeActivityCtx;
        // Rows are kept in _rows and reused across updates, so later calls refill existing rows
        // rather than starting over.
        UIViewHelper.Fill(RowTemplate, _rows, ctx.ActiveGiftBoxInfoList.Count);
        for (int i = 0; i < ctx.ActiveGiftBoxInfoList.Count; i++)
        {
            AccumulatedRechargeRewardItemUIController row = _rows[i];
            // Each update adds handlers to a reused row, so its context is cleared first rather
            // than stacking handlers from earlier updates.
            row.ClearContext();
            row.SetRewardItem(ctx.ActiveGiftBoxInfoList[i].AchieveNum, ctx.ActiveGiftBoxInfoList[i].BoxContent, sprites);
            // The state list is read with the same index as the info list, so it must have at
            // least as many entries.
            row.SetGetButtonState(ctx.ActiveGiftBoxStateList[i]);
            // Every row gets the same running total; only its target, passed to SetRewardItem,
            // differs.
            row.SetRechargeProgress(ctx.TotalRechargeNum);
            row.EventOnRewardItemButtonClick += n => EventOnButtonGetRewardClick?.Invoke(n);
            row.EventOnRewardItemSpriteClick += item => EventOnAccumulatedRechargeRewardItemClick?.Invoke(item);
        }
    }
}
