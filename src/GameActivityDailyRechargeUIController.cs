/*
 * Fills the daily recharge rows from the player context's daily recharge activity: each reward
 * box's needed amount and contents, its state from the matching state list, and today's recharged
 * amount as progress. Row clicks go out as this panel's events. The count-down text is set as
 * given by the caller, and the go-to-recharge button is wired once in Awake.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The daily recharge panel: one row per gift box with the progress towards it, a count-down
/// to the activity's end and a go-to-recharge button.
/// </summary>
public class GameActivityDailyRechargeUIController : UIControllerBase
{
    [AutoBind] public UILabel CountDownTimeLabel;
    [AutoBind] public UIButton GoToRechargeButton;
    [AutoBind] public AccumulatedRechargeRewardItemUIController RowTemplate;

    public event Action EventOnGoToRechargeButtonClick;
    public event Action<int> EventOnDailyRechargeRewardButtonClick;
    public event Action<CommonDropItemUIController> EventOnDailyRechargeRewardItemSpriteClick;

    private List<AccumulatedRechargeRewardItemUIController> _rows = new List<AccumulatedRechargeRewardItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(GoToRechargeButton.gameObject).onClick += go => EventOnGoToRechargeButtonClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnGoToRechargeButtonClick = null;
        EventOnDailyRechargeRewardButtonClick = null;
        EventOnDailyRechargeRewardItemSpriteClick = null;
    }

    public void SetCountDownTimer(string countDown) { CountDownTimeLabel.text = countDown; }

    public void UpdateDailyRechargeInfo(Dictionary<string, SpriteInfo> sprites)
    {
        var ctx = GameClient.instance.playerContext.DailyRechargeActivityCtx;
        UIViewHelper.Fill(RowTemplate, _rows, ctx.ActivityRewardBoxInfoList.Count);
        // The box state list is indexed alongside the reward box list, so it needs at least as
        // many entries.
        for (int i = 0; i < ctx.ActivityRewardBoxInfoList.Count; i++)
        {
            AccumulatedRechargeRewardItemUIController row = _rows[i];
            // ClearContext runs on the row before its handlers are added again on every update,
            // and the reward handler passes the row's own argument through.
            row.ClearContext();
            row.SetRewardItem(ctx.ActivityRewardBoxInfoList[i].AchieveNum, ctx.ActivityRewardBoxInfoList[i].GiftContent, sprites);
            row.SetGetButtonState(ctx.ActivityRewardBoxStateList[i]);
            row.SetRechargeProgress(ctx.DailyRechargeNum);
            row.EventOnRewardItemButtonClick += n => EventOnDailyRechargeRewardButtonClick?.Invoke(n);
            row.EventOnRewardItemSpriteClick += item => EventOnDailyRechargeRewardItemSpriteClick?.Invoke(item);
        }
    }
}
