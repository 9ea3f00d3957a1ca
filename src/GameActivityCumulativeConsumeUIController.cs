/*
 * Fills the cumulative consume rows from the player context's consume activity: each gift box's
 * needed amount and contents, its state from the matching state list, and the total consumed as
 * progress. Row clicks are forwarded as this panel's events. The count-down text comes ready-made
 * from the caller, and the go-to-recharge button is wired once in Awake.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The cumulative consume panel: one row per gift box with the progress towards it, a count-down
/// to the activity's end and a go-to-recharge button.
/// </summary>
public class GameActivityCumulativeConsumeUIController : UIControllerBase
{
    [AutoBind] public UILabel CountDownTimeLabel;
    [AutoBind] public UIButton GoToRechargeButton;
    [AutoBind] public AccumulatedRechargeRewardItemUIController RowTemplate;

    public event Action EventOnButtonGoToRechargeClick;
    public event Action<int> EventOnButtonGetRewardClick;
    public event Action<CommonDropItemUIController> EventOnCumulativeConsumeRewardItemClick;

    private List<AccumulatedRechargeRewardItemUIController> _rows = new List<AccumulatedRechargeRewardItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(GoToRechargeButton.gameObject).onClick += go => EventOnButtonGoToRechargeClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnButtonGoToRechargeClick = null;
        EventOnButtonGetRewardClick = null;
        EventOnCumulativeConsumeRewardItemClick = null;
    }

    public void SetConsumeCountDownTime(string countDown) { CountDownTimeLabel.text = countDown; }

    public void UpdateConsumeInfo(Dictionary<string, SpriteInfo> sprites)
    {
        var ctx = GameClient.instance.playerContext.ConsumeActivityCtx;
        UIViewHelper.Fill(RowTemplate, _rows, ctx.ActivityGiftBoxInfoList.Count);
        // The state list is read at the same index as the gift box list, so it must hold at least
        // as many entries.
        for (int i = 0; i < ctx.ActivityGiftBoxInfoList.Count; i++)
        {
            AccumulatedRechargeRewardItemUIController row = _rows[i];
            // Each update clears the row and then adds its two handlers again; the reward handler
            // forwards the row's own argument unchanged.
            row.ClearContext();
            row.SetRewardItem(ctx.ActivityGiftBoxInfoList[i].AchieveNum, ctx.ActivityGiftBoxInfoList[i].GiftContent, sprites);
            row.SetGetButtonState(ctx.ActivityGiftBoxStateList[i]);
            row.SetRechargeProgress(ctx.TotalConsumeNum);
            row.EventOnRewardItemButtonClick += n => EventOnButtonGetRewardClick?.Invoke(n);
            row.EventOnRewardItemSpriteClick += item => EventOnCumulativeConsumeRewardItemClick?.Invoke(item);
        }
    }
}
