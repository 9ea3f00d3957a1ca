/*
 * Shows the limited-time recharge event. Awake sets the fixed captions and hooks up the recharge
 * button. UpdateShortTermRechargeInfo builds the reward rows once, refills them from the player's
 * activity context, and shows the countdown, start and end times and the total recharged. Row
 * reward and sprite clicks, like the recharge button, are passed to subscribers through this
 * controller's events, and SetRechargeCountDownTime updates the countdown text alone.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 限时充值活动界面.
/// </summary>
public class GameActivityShortTermRechargeUIController : UIControllerBase
{
    [AutoBind]
    public UIButton buttonGoToRecharge;

    [AutoBind]
    public UILabel labelGoToRecharge;

    [AutoBind]
    public UILabel labelTimeCountDownTitle;

    [AutoBind]
    public UILabel labelTimeCountDown;

    [AutoBind]
    public UILabel labelActivityStartTime;

    [AutoBind]
    public UILabel labelActivityEndTime;

    [AutoBind]
    public UILabel labelShortTermRechargeNum;

    [AutoBind]
    public UIGrid shortTermRechargeInfoItemGrid;

    [AutoBind]
    public GameObject shortTermRechargeInfoItemSource;

    private List<GameObject> _shortTermRechargeRewardItemCache = new List<GameObject>();

    public event System.Action EventOnButtonGoToRechargeClick;
    public event System.Action<int> EventOnButtonGetRewardClick;
    public event System.Action<CommonDropItemUIController> EventOnShortTermRechargeRewardItemClick;


    void Awake()
    {
        labelGoToRecharge.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_GoToRecharge", string.Empty).Value;
        labelTimeCountDownTitle.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_EventCountDown", string.Empty).Value;
        UIEventListener.Get(buttonGoToRecharge.gameObject).onClick += OnGoToRechargeButtonClick;
    }

    public void UpdateShortTermRechargeInfo(Dictionary<string, SpriteInfo> spriteDict)
    {
        // 先生成所有
        var player = GameClient.instance.playerContext;
        // Rows are cloned only when the cache is empty, one per active gift box at that moment.
        // Later calls reuse them, so the gift box list must keep at least as many entries as the
        // cache.
        if (_shortTermRechargeRewardItemCache.Count <= 0)
        {
            // The template is made active while cloning so the clones start active, then hidden
            // again afterwards.
            shortTermRechargeInfoItemSource.SetActive(true);

            for (int i = 0; i < player.ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList.Count; ++i)
            {
                var ctrl = NGUITools.AddChild(shortTermRechargeInfoItemGrid.gameObject, shortTermRechargeInfoItemSource);

                _shortTermRechargeRewardItemCache.Add(ctrl);
            }

            shortTermRechargeInfoItemSource.SetActive(false);
        }

        // Row i shows gift box i, its claim state from ActiveGiftBoxStateList at the same index,
        // and progress against the total recharged.
        for (int i = 0; i < _shortTermRechargeRewardItemCache.Count; ++i)
        {
            var obj = _shortTermRechargeRewardItemCache[i];
            var info = player.ShortTermRechargeActivityCtx.ActiveGiftBoxInfoList[i];

            AccumulatedRechargeRewardItemUIController ctrl = obj.GetComponent<AccumulatedRechargeRewardItemUIController>();
            // Each row is reset before it is refilled, because this loop subscribes to its events
            // again on every refresh.
            ctrl.ClearContext();
            ctrl.SetShortTermRechargeRewardItem(info, spriteDict);
            ctrl.SetGetButtonState(player.ShortTermRechargeActivityCtx.ActiveGiftBoxStateList[i]);
            ctrl.SetRechargeProgress(player.ShortTermRechargeActivityCtx.TotalRechargeNum);
            ctrl.EventOnRewardItemButtonClick += OnButtonGetRewardClick;
            ctrl.EventOnRewardItemSpriteClick += OnShortTermRechargeRewardItemClick;
        }

        // The grid layout is redone through ExcuteNextUpdate rather than immediately.
        ExcuteNextUpdate(delegate { shortTermRechargeInfoItemGrid.Reposition(); }, 2);

        SetRechargeCountDownTime(player.GetCountDownTimeString(player.ShortTermRechargeActivityCtx.ActivityEndTime));
        // Shows the date in the zh-CN long date pattern, followed directly by the time as 24-hour
        // HH:mm, with no separator between them.
        string activityStartTimeString = player.ShortTermRechargeActivityCtx.ActivityStartTime.ToString("D", new System.Globalization.CultureInfo("zh-CN"));
        activityStartTimeString += player.ShortTermRechargeActivityCtx.ActivityStartTime.ToString("HH:mm");
        labelActivityStartTime.text = activityStartTimeString;

        // Same format as the start time.
        string activityEndTimeString = player.ShortTermRechargeActivityCtx.ActivityEndTime.ToString("D", new System.Globalization.CultureInfo("zh-CN"));
        activityEndTimeString += player.ShortTermRechargeActivityCtx.ActivityEndTime.ToString("HH:mm");
        labelActivityEndTime.text = activityEndTimeString;

        labelShortTermRechargeNum.text = player.ShortTermRechargeActivityCtx.TotalRechargeNum.ToString();
    }

    public void SetRechargeCountDownTime(string ctTime)
    {
        labelTimeCountDown.text = ctTime;
    }

    /// <summary>
    /// Drops the three event subscribers of this controller; subscriptions on the rows are not
    /// touched here.
    /// </summary>
    public override void ClearContext()
    {
        EventOnButtonGoToRechargeClick = null;
        EventOnButtonGetRewardClick = null;
        EventOnShortTermRechargeRewardItemClick = null;
    }

    public void OnGoToRechargeButtonClick(GameObject _obj)
    {
        if (EventOnButtonGoToRechargeClick != null)
        {
            EventOnButtonGoToRechargeClick();
        }
    }

    /// <summary>
    /// Passes on the recharge amount that a row's reward button supplies.
    /// </summary>
    public void OnButtonGetRewardClick(int rechargeNum)
    {
        if (EventOnButtonGetRewardClick != null)
        {
            EventOnButtonGetRewardClick(rechargeNum);
        }
    }

    public void OnShortTermRechargeRewardItemClick(CommonDropItemUIController itemCtrl)
    {
        if (EventOnShortTermRechargeRewardItemClick != null)
        {
            EventOnShortTermRechargeRewardItemClick(itemCtrl);
        }
    }
}
