/*
 * One row of the daily-task list. Awake fills the fixed button and heading texts from the string
 * table. InitDailyTaskListItem then fills the row from a task record and its config entry: title,
 * description, icon, clamped progress, reward counts, and which one of the award button, go-to
 * button or finished mark is visible. The two button clicks are forwarded to public delegate
 * fields with the row itself as the argument, and ClearContext nulls both.
 */
using System;
using Quaterex;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Quaterex.ProjectM.LogicData;

public class DailyTaskListItemController : UIControllerBase
{

    [AutoBindAttribute("ButtonAward")]
    public UIButton buttonAward;
    [AutoBindAttribute("ButtonAward/Label")]
    public UILabel labelBtnAward;

    [AutoBindAttribute("ButtonGoToTask")]
    public UIButton buttonGoToTask;
    [AutoBindAttribute("ButtonGoToTask/Label")]
    public UILabel labelBtnGoToTask;

    [AutoBindAttribute("IconGroup/TaskIcon")]
    public UISprite taskIcon;

    [AutoBindAttribute("Labels/LabelTitle")]
    public UILabel labelTaskTitle;
    [AutoBindAttribute("Labels/LabelTaskCurrProgress")]
    public UILabel labelTaskCurrentProgress;
    [AutoBindAttribute("Labels/LabelDescription")]
    public UILabel labelTaskDescription;
    [AutoBindAttribute("Labels/LabelAwardTitle")]
    public UILabel labelTaskAwardTitle;

    [AutoBindAttribute]
    public UISprite IconAward01;

    [AutoBindAttribute]
    public UISprite IconAward02;

    [AutoBindAttribute]
    public UISprite IconAward03;

    [AutoBindAttribute]
    public GameObject AwardLabel02;

    [AutoBindAttribute("IconGroup/IconAward01")]
    public UISprite spriteAwardIcon01;
    [AutoBindAttribute("IconGroup/IconAward02")]
    public UISprite spriteAwardIcon02;

    [AutoBindAttribute]
    public UILabel labelAwardCount01;
    [AutoBindAttribute]
    public UILabel labelAwardCount02;

    [AutoBindAttribute("IconGroup/IconFinished")]
    public UISprite spriteAlreadyFinished;

    /// <summary>
    /// Set from the record in InitDailyTaskListItem, so click handlers can tell which task the row
    /// shows.
    /// </summary>
    [HideInInspector]
    public Quaterex.ProjectM.Config.DailyTaskType TaskType { get; set; }


    /// <summary>
    /// These are plain delegate fields rather than events, so owners assign them directly and a new
    /// assignment replaces the old handler.
    /// </summary>
    [HideInInspector]
    public System.Action<DailyTaskListItemController> EventOnTaskItemGetAwardButtonClick;
    [HideInInspector]
    public System.Action<DailyTaskListItemController> EventOnTaskItemGoToButtonClick;

    void Awake()
    {
        labelBtnAward.text = (LogicDataHelper.ConfigDataLoader.GetStringTableInfo("DailyTaskListItem_GetAward", string.Empty) as ConfStringTable).Value;
        labelBtnGoToTask.text = (LogicDataHelper.ConfigDataLoader.GetStringTableInfo("DailyTaskListItem_GoToTask", string.Empty) as ConfStringTable).Value;
        labelTaskAwardTitle.text = (LogicDataHelper.ConfigDataLoader.GetStringTableInfo("DailyTaskListItem_Award", string.Empty) as ConfStringTable).Value;
    }

    /// <summary>
    /// The task type is cast from the record and used to fetch the config entry. The config
    /// supplies the title, description, target count and rewards; the record supplies today's count
    /// and the rewarded flag.
    /// </summary>
    public void InitDailyTaskListItem(ProDailyTaskInfo _taskInfo, SpriteInfo _iconInfo)
    {
        TaskType = (Quaterex.ProjectM.Config.DailyTaskType)_taskInfo.Type;
        ConfDailyTaskInfo confTaskInfo = LogicDataHelper.ConfigDataLoader.GetDailyTaskInfo(TaskType);
        labelTaskTitle.text = confTaskInfo.Title;
        labelTaskDescription.text = confTaskInfo.Desc;

        // The icon is replaced only when both the SpriteInfo and its atlas exist; otherwise the
        // row keeps its previous icon.
        if (null != _iconInfo && null != _iconInfo.atlas)
        {
            taskIcon.atlas = _iconInfo.atlas;
            taskIcon.spriteName = _iconInfo.spriteName;
        }

        int finishedNum = _taskInfo.CompletedNumToday;
        // Progress is capped at the target. For example, 7 completions against a target of 5 shows
        // 5/5.
        if (finishedNum > confTaskInfo.AchieveNum)
        {
            finishedNum = (int)confTaskInfo.AchieveNum;
        }
        string strCurrentTaskProgress = string.Format("{0}/{1}", finishedNum, confTaskInfo.AchieveNum);
        labelTaskCurrentProgress.text = strCurrentTaskProgress;

        var taskRewards = confTaskInfo.Reward;
        // With no reward config the method returns here, so the reward counts and buttons keep
        // whatever they showed before.
        if (null == taskRewards)
        {
            Debug.LogError("Daily task info reward error, type: " + TaskType);
            return;
        }

        // When the first reward is a coupon, IconAward03 is shown in place of IconAward01.
        if (taskRewards[0].Type == Quaterex.ProjectM.Config.ItemType.IT_COUPON)
        {
            NGUITools.SetActive(IconAward01.gameObject, false);
            NGUITools.SetActive(IconAward03.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(IconAward01.gameObject, true);
            NGUITools.SetActive(IconAward03.gameObject, false);
        }

        labelAwardCount01.text = taskRewards[0].Num.ToString();
        // Reads the first two rewards, so the reward list needs at least two entries.
        labelAwardCount02.text = taskRewards[1].Num.ToString();

        // Exactly one of three states is shown. An already rewarded task shows only the finished
        // mark, a reached target shows only the award button, and anything else shows only the
        // go-to button.
        if (_taskInfo.HasRewarded)
        {
            NGUITools.SetActive(spriteAlreadyFinished.gameObject, true);
            NGUITools.SetActive(buttonAward.gameObject, false);
            NGUITools.SetActive(buttonGoToTask.gameObject, false);
        }
        else
        {
            // Compares the unclamped count, which gives the same result as comparing the clamped
            // one.
            if (_taskInfo.CompletedNumToday >= confTaskInfo.AchieveNum)
            {
                NGUITools.SetActive(buttonAward.gameObject, true);
                // Removing before adding keeps exactly one subscription when the row is
                // initialised again, as happens when a list row is reused.
                UIEventListener.Get(buttonAward.gameObject).onClick -= OnButtonGetAwardClick;
                UIEventListener.Get(buttonAward.gameObject).onClick += OnButtonGetAwardClick;

                NGUITools.SetActive(spriteAlreadyFinished.gameObject, false);
                NGUITools.SetActive(buttonGoToTask.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(buttonGoToTask.gameObject, true);
                UIEventListener.Get(buttonGoToTask.gameObject).onClick -= OnButtonGoToTaskClick;
                UIEventListener.Get(buttonGoToTask.gameObject).onClick += OnButtonGoToTaskClick;

                NGUITools.SetActive(spriteAlreadyFinished.gameObject, false);
                NGUITools.SetActive(buttonAward.gameObject, false);
            }
        }
    }

    void OnButtonGetAwardClick(GameObject _obj)
    {
        if(null != EventOnTaskItemGetAwardButtonClick)
        {
            EventOnTaskItemGetAwardButtonClick(this);
        }
    }

    void OnButtonGoToTaskClick(GameObject _obj)
    {
        if (null != EventOnTaskItemGoToButtonClick)
        {
            EventOnTaskItemGoToButtonClick(this);
        }
    }

    /// <summary>
    /// Only the delegates are cleared. The listeners added in InitDailyTaskListItem stay attached
    /// and forward to nothing.
    /// </summary>
    public override void ClearContext()
    {
        EventOnTaskItemGetAwardButtonClick = null;
        EventOnTaskItemGoToButtonClick = null;
    }
}
