/*
 * Fills the daily task window from the player context held by GameClient.instance: each refresh
 * rebuilds one row per task in DailyTaskInfoList, looks up its config row and icon, and relays the
 * rows' award and go-to clicks through this window's events. UpdateBonusBoxState then counts the
 * tasks that qualify and sets each of the three boxes to Opened, Ready or Closed. The boxes report
 * clicks by the index assigned to them in Awake.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The daily task window: one row per task and the three bonus boxes, which open by the number of
/// tasks finished and rewarded today.
/// </summary>
public class DailyTaskListUIController : UIControllerBase
{
    [AutoBind] public UIButton CloseButton;
    [AutoBind] public DailyTaskListItemController TaskItemTemplate;
    [AutoBind] public DailyTaskBonusBoxController BonusBox0;
    [AutoBind] public DailyTaskBonusBoxController BonusBox1;
    [AutoBind] public DailyTaskBonusBoxController BonusBox2;

    public List<DailyTaskListItemController> itemList = new List<DailyTaskListItemController>();

    public event Action EventOnButtonCloseClick;
    public event Action<int> EventOnBonusBoxClick;
    public event Action<DailyTaskListItemController> EventOnTaskItemGetAwardButtonClick;
    public event Action<DailyTaskListItemController> EventOnTaskItemGoToButtonClick;

    public DailyTaskBonusBoxController[] BonusBoxCtrls
    {
        // Builds a new array on each read, in box order 0, 1, 2; the position in it is the box
        // index used everywhere below.
        get { return new[] { BonusBox0, BonusBox1, BonusBox2 }; }
    }

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnButtonCloseClick?.Invoke();
        for (int i = 0; i < BonusBoxCtrls.Length; i++)
        {
            BonusBoxCtrls[i].BoxIndex = i;
            // The box reports itself and the window forwards its BoxIndex, so subscribers get 0, 1
            // or 2.
            BonusBoxCtrls[i].EventOnBonusBoxClick += box => EventOnBonusBoxClick?.Invoke(box.BoxIndex);
        }
    }

    public override void ClearContext()
    {
        EventOnButtonCloseClick = null;
        EventOnBonusBoxClick = null;
        EventOnTaskItemGetAwardButtonClick = null;
        EventOnTaskItemGoToButtonClick = null;
    }

    public void ShowDailyTaskListUI(bool show)
    {
        gameObject.SetActive(show);
        if (show)
        {
            foreach (DailyTaskBonusBoxController box in BonusBoxCtrls)
            {
                // Box effects are refreshed each time the window is shown, not when it is hidden.
                box.RefreshBoxEffect();
            }
        }
    }

    /// <summary>
    /// Every refresh clears the rows' handlers and relays their buttons through this window's events.
    /// </summary>
    public void UpdateDailyTaskListUI(Dictionary<string, SpriteInfo> sprites)
    {
        List<ProDailyTaskInfo> tasks = GameClient.instance.playerContext.DailyTaskInfoList;
        UIViewHelper.Fill(TaskItemTemplate, itemList, tasks.Count);
        for (int i = 0; i < tasks.Count; i++)
        {
            ConfDailyTaskInfo conf = LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo((DailyTaskType)tasks[i].Type);
            SpriteInfo icon = null;
            if (conf != null && !string.IsNullOrEmpty(conf.SpriteIcon))
            {
                sprites.TryGetValue(conf.SpriteIcon, out icon);
            }
            // Without this, each refresh would add another pair of relays to a reused row and one
            // click would fire the window's event once per past refresh.
            itemList[i].ClearContext();
            itemList[i].InitDailyTaskListItem(tasks[i], icon);
            itemList[i].EventOnTaskItemGetAwardButtonClick += item => EventOnTaskItemGetAwardButtonClick?.Invoke(item);
            itemList[i].EventOnTaskItemGoToButtonClick += item => EventOnTaskItemGoToButtonClick?.Invoke(item);
        }
        UpdateBonusBoxState();
    }

    /// <summary>
    /// A box is opened when its bit is set in the taken mask, ready when enough of the tasks open at
    /// the player's level are done and rewarded, closed otherwise.
    /// </summary>
    public void UpdateBonusBoxState()
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        int done = 0;
        foreach (ProDailyTaskInfo task in ctx.DailyTaskInfoList)
        {
            ConfDailyTaskInfo conf = LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo((DailyTaskType)task.Type);
            // A task counts only if its config exists, the player's bjLevel reaches NeedLevel,
            // today's completions reach AchieveNum and its reward has been taken.
            if (conf != null && conf.NeedLevel <= ctx.bjLevel && task.CompletedNumToday >= conf.AchieveNum && task.HasRewarded)
            {
                done++;
            }
        }
        for (int i = 0; i < BonusBoxCtrls.Length; i++)
        {
            int need = LogicDataHelper.ConfigDataLoader.GetDailyTaskBonusBox(i).AchieveNum;
            BonusBoxCtrls[i].SetAchieveNum(need);
            // Bit i of BonusTakenCount marks box i taken and wins over the count: with
            // BonusTakenCount 5 (bits 0 and 2) boxes 0 and 2 show Opened, and box 1 is Ready if
            // done reaches its AchieveNum, e.g. 3 done against 3 needed, else Closed.
            DailyTaskBonusBoxController.BonusBoxState state = (ctx.BonusTakenCount & (1 << i)) != 0 ? DailyTaskBonusBoxController.BonusBoxState.Opened
                : (done >= need ? DailyTaskBonusBoxController.BonusBoxState.Ready : DailyTaskBonusBoxController.BonusBoxState.Closed);
            BonusBoxCtrls[i].SetBoxState(state);
        }
    }
}
