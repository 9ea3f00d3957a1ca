/*
 * Screen for one guild instance, filled by its owner through setters. It covers a scrolled list of
 * level rows, the selected level's name, runs and progress, and the instance's progress and
 * remaining challenges. It also holds up to three progress reward boxes, the boss drop list, the
 * quick pass note and the tip naming who is fighting. Each button, level row and box is relayed
 * through this controller's events: level rows and boxes report themselves, and everything else
 * reports this controller. Awake hides the three child panels, the tip and the quick pass note.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// A guild instance: its levels in a scrolled list, the selected level's runs, progress and boss
/// drops, the instance's progress rewards, the quick pass note, the rankings and the "someone is
/// fighting" tip.
/// </summary>
public class GuildPveUIController : UIControllerBase
{
    [AutoBind] public UISprite LevelsBackGround;
    [AutoBind] public GuildPveInstanceLevelItemUIController LevelItemTemplate;
    [AutoBind] public UIProgressBar LevelsScrollBar;
    [AutoBind] public UILabel LevelNameLabel;
    [AutoBind] public UILabel LevelRunLabel;
    [AutoBind] public UILabel LevelProgressLabel;
    [AutoBind] public UILabel InstanceProgressLabel;
    [AutoBind] public UILabel ChallengeCountLabel;
    [AutoBind] public UILabel ProgressRewardLabel;
    [AutoBind] public CommonDropItemUIController DropItemTemplate;
    [AutoBind] public GameObject QuickPassSuccedRoot;
    [AutoBind] public UILabel QuickPassMessageLabel;
    [AutoBind] public GameObject TipsGuildPVERoot;
    [AutoBind("TipsGuildPVERoot/TipsChallengerLabel")] public UILabel TipsChallengerLabel;
    [AutoBind("TipsGuildPVERoot/ConfirmButton")] public UIButton TipsGuildInfoConfirmButton;
    [AutoBind] public PveInstanceLevelsBoxItemController ProgressBox1;
    [AutoBind] public PveInstanceLevelsBoxItemController ProgressBox2;
    [AutoBind] public PveInstanceLevelsBoxItemController ProgressBox3;
    [AutoBind] public UIButton MainUIButton;
    [AutoBind] public UIButton ReturnButton;
    [AutoBind] public UIButton BigRankingListButton;
    [AutoBind] public UIButton RankingListButton;
    [AutoBind] public UIButton PlayButton;

    [AutoBind] public GuildPveInstanceRewardUIController GuildPveInstanceReward;
    [AutoBind] public GuildPveInstanceRankingUIController GuildPveInstanceRanking;
    [AutoBind] public GuildPveQuanFuRankingandFirstKillUIController GuildPveBattleQuanFuRankingandFirstKillGuildUIController;

    /// <summary>
    /// The last instance passed to SetInstanceInfo; null until that call.
    /// </summary>
    public ProGuildInstanceInfo mProGuildInstanceInfo { get; private set; }

    public event Action<GuildPveUIController> EventOnMainUIButtonClick;
    public event Action<GuildPveUIController> EventOnReturnButtonClick;
    public event Action<GuildPveUIController> EventOnBigRankingListButtonClick;
    public event Action<GuildPveUIController> EventOnRankingListButtonClick;
    public event Action<GuildPveUIController> EventOnPlayButtonClick;
    public event Action<GuildPveInstanceLevelItemUIController> EventOnLevelItemUIPrefabClick;
    public event Action<PveInstanceLevelsBoxItemController> EventOnPveInstaceLevelsBoxItemClick;
    public event Action EventOnTipsGuildInfoConfirmButtonClick;

    /// <summary>
    /// Level rows, reused between calls. Only rows added by a call get their click relay.
    /// </summary>
    private List<GuildPveInstanceLevelItemUIController> _levelItems = new List<GuildPveInstanceLevelItemUIController>();
    private List<CommonDropItemUIController> _dropItems = new List<CommonDropItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke(this);
        UIEventListener.Get(ReturnButton.gameObject).onClick += go => EventOnReturnButtonClick?.Invoke(this);
        UIEventListener.Get(BigRankingListButton.gameObject).onClick += go => EventOnBigRankingListButtonClick?.Invoke(this);
        UIEventListener.Get(RankingListButton.gameObject).onClick += go => EventOnRankingListButtonClick?.Invoke(this);
        UIEventListener.Get(PlayButton.gameObject).onClick += go => EventOnPlayButtonClick?.Invoke(this);
        UIEventListener.Get(TipsGuildInfoConfirmButton.gameObject).onClick += go => EventOnTipsGuildInfoConfirmButtonClick?.Invoke();
        foreach (PveInstanceLevelsBoxItemController box in new[] { ProgressBox1, ProgressBox2, ProgressBox3 })
        {
            PveInstanceLevelsBoxItemController b = box;
            // Each lambda captures its own box copy, so a click reports the box that was clicked.
            UIEventListener.Get(b.gameObject).onClick += go => EventOnPveInstaceLevelsBoxItemClick?.Invoke(b);
        }
        // The sub-panels, the fighting tip and the quick pass note start hidden.
        GuildPveInstanceReward.Hide();
        GuildPveInstanceRanking.HideGuildPveDamageRanking();
        GuildPveBattleQuanFuRankingandFirstKillGuildUIController.Hide();
        HideTipsGuildPVEUI();
        SetQuckPassSucced(false);
    }

    public override void ClearContext()
    {
        EventOnMainUIButtonClick = null;
        EventOnReturnButtonClick = null;
        EventOnBigRankingListButtonClick = null;
        EventOnRankingListButtonClick = null;
        EventOnPlayButtonClick = null;
        EventOnLevelItemUIPrefabClick = null;
        EventOnPveInstaceLevelsBoxItemClick = null;
        // Rows keep their relay subscriptions, and while the event is null their clicks are
        // dropped.
        EventOnTipsGuildInfoConfirmButtonClick = null;
    }

    public void SetLevelsBackGround(string path, Dictionary<string, SpriteInfo> sprites)
    {
        SpriteInfo icon = null;
        // A null or empty path skips the lookup and passes a null icon to SetSprite.
        if (!string.IsNullOrEmpty(path))
        {
            sprites.TryGetValue(path, out icon);
        }
        UIViewHelper.SetSprite(LevelsBackGround, icon);
    }

    /// <summary>
    /// Shows one row per level and returns the row at selectIndex (null when out of range).
    /// </summary>
    public GuildPveInstanceLevelItemUIController SetGuildInstanceLevelInfoList(List<ClientGuildInstanceLevelInfo> levels, int selectIndex, Dictionary<string, SpriteInfo> sprites)
    {
        int old = _levelItems.Count;
        UIViewHelper.Fill(LevelItemTemplate, _levelItems, levels.Count);
        for (int i = 0; i < levels.Count; i++)
        {
            _levelItems[i].SetLevelInfo(i, levels[i]);
        }
        // Relays are attached only to rows made by this call, so a reused row doesn't report a
        // click twice.
        for (int i = old; i < _levelItems.Count; i++)
        {
            _levelItems[i].EventOnItemClick += item => EventOnLevelItemUIPrefabClick?.Invoke(item);
        }
        // An out-of-range selectIndex, including -1, returns null instead of throwing.
        return selectIndex >= 0 && selectIndex < levels.Count ? _levelItems[selectIndex] : null;
    }

    public void CleanLevelItemUIList()
    {
        // Clears the mark on every row, active or not. Marking the chosen row is left to the
        // caller through SetSelected.
        foreach (GuildPveInstanceLevelItemUIController item in _levelItems)
        {
            item.SetSelected(false);
        }
    }

    public void SetScrollValue(int index)
    {
        // Counts only active rows, so inactive leftover rows don't shift the scroll position.
        int count = _levelItems.FindAll(i => i.gameObject.activeSelf).Count;
        // Maps the row index onto 0..1. With 5 active rows, index 2 gives 2/4 = 0.5. With 0 or 1
        // rows the bar is set to 0, which avoids dividing by zero.
        LevelsScrollBar.value = count > 1 ? (float)index / (count - 1) : 0f;
    }

    public void SetCurrentGuildInstanceLevelInfo(int maxRun, ConfPveLevelInfo level, ProGuildInstanceLevelInfo progress)
    {
        LevelNameLabel.text = level.Name;
        // Without progress data the level shows 0 runs and 0%, for example "0/3".
        LevelRunLabel.text = (progress == null ? 0 : progress.CurrentRun) + "/" + maxRun;
        LevelProgressLabel.text = (progress == null ? 0 : progress.ProgressPercent / 100) + "%";
    }

    public void SetInstanceInfo(ProGuildInstanceInfo instance)
    {
        mProGuildInstanceInfo = instance;
        // The stored hundredths of a percent are divided by 100, so 7200 shows as "72%".
        InstanceProgressLabel.text = instance.ProgressPercent / 100 + "%";
        ChallengeCountLabel.text = instance.ChallengeCountLeft.ToString();
    }

    /// <summary>
    /// One progress box per level of the list, up to three: of n boxes, box i holds the static box
    /// reward + i and opens once the instance's progress (in hundredths of a percent) reaches (i + 1) / n.
    /// </summary>
    public void SetInstanceProgressRewardInfo(int reward, ProGuildInstanceInfo instance, ConfGuildInstanceLevelListInfo levelList)
    {
        ProgressRewardLabel.text = instance.ProgressPercent / 100 + "%";
        PveInstanceLevelsBoxItemController[] boxes = { ProgressBox1, ProgressBox2, ProgressBox3 };
        // At most three boxes, and fewer when the level list is shorter. Boxes at index count or
        // above are hidden.
        int count = Math.Min(boxes.Length, levelList.SortLevelList.Count);
        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].gameObject.SetActive(i < count);
            if (i < count)
            {
                // Threshold in hundredths of a percent, using integer division. For 3 levels the
                // boxes open at 3333, 6666 and 10000; for 2 levels at 5000 and 10000.
                int progress = 10000 * (i + 1) / count;
                // This method sets only UnlockNotGet or NotUnlock, depending on whether the
                // instance progress has reached the threshold.
                boxes[i].SetBox(i, reward + i, progress, instance.ProgressPercent >= progress ? BoxState.UnlockNotGet : BoxState.NotUnlock);
            }
        }
    }

    /// <summary>
    /// Drop rows are kept in _dropItems between calls.
    /// </summary>
    public void SetDropItemList(List<ProDropItemInfo> drops, Dictionary<string, SpriteInfo> sprites) { UIViewHelper.ShowDropItems(DropItemTemplate, _dropItems, drops, sprites); }
    public void SetQuckPassSucced(bool succeeded) { QuickPassSuccedRoot.SetActive(succeeded); }
    public void SetQuickPassMessage(string message) { QuickPassMessageLabel.text = message; }

    public void ShowTipsGuildPVEUI(string challengerName, string challengerTitle, int leftTime)
    {
        TipsGuildPVERoot.SetActive(true);
        // Joins title, name and remaining time with spaces, and leftTime is shown as the raw
        // number.
        TipsChallengerLabel.text = challengerTitle + " " + challengerName + " " + leftTime;
    }

    public void HideTipsGuildPVEUI() { TipsGuildPVERoot.SetActive(false); }
}
