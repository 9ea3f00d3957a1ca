/*
 * Shows one chapter: its tabs, the levels of the difficulty on show, the selected level's details
 * and the star boxes of that difficulty. The caller drives it through SetInstanceInfo, then
 * SetLevels and SetSelectedLevel, then SetBoxes. Each click on a tab, level, box or button turns
 * into an event for the caller, which chooses what to show next. Level and drop rows are kept in
 * pools built from hidden templates, and the three boxes are fixed objects.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// A chapter's levels: a tab per difficulty, the levels of the one shown with their stars and
/// locks, the selected level's challenges and drops, the difficulty's three star boxes, and the
/// fight, sweep (a level of three stars) and refresh (today's challenges used) buttons.
/// </summary>
public class PveInstanceLevelsUIController : UIControllerBase
{
    [AutoBind] public UILabel InstanceNameLabel;
    [AutoBind] public UILabel StarLabel;
    [AutoBind] public UIButton EasyTab;
    [AutoBind] public UIButton HardTab;
    [AutoBind] public UIButton HellTab;
    [AutoBind] public PveInstanceLevelItemController LevelItemTemplate;
    [AutoBind] public UILabel LevelNameLabel;
    [AutoBind] public UILabel ChallengeCountLabel;
    [AutoBind] public PveInstanceLevelsBonusItemController BonusItemTemplate;
    /// <summary>
    /// Only three boxes exist, so a difficulty with more than three rewards shows only the first
    /// three.
    /// </summary>
    [AutoBind] public PveInstanceLevelsBoxItemController Box1;
    [AutoBind] public PveInstanceLevelsBoxItemController Box2;
    [AutoBind] public PveInstanceLevelsBoxItemController Box3;
    [AutoBind] public UIButton FightButton;
    [AutoBind] public UIButton SweepButton;
    [AutoBind] public UIButton RefreshButton;
    [AutoBind] public UIButton ReturnButton;
    [AutoBind] public UIButton MainUIButton;

    public event Action<InstanceDifficultType> EventOnDifficultyTabClick;
    public event Action<PveInstanceLevelItemController> EventOnLevelItemClick;
    public event Action<PveInstanceLevelsBoxItemController> EventOnBoxItemClick;
    public event Action EventOnFightButtonClick;
    public event Action EventOnSweepButtonClick;
    public event Action EventOnRefreshButtonClick;
    public event Action EventOnReturnButtonClick;
    public event Action EventOnMainUIButtonClick;

    /// <summary>
    /// Pooled rows; only their first levels.Count or dropNames.Count entries are filled on each
    /// call.
    /// </summary>
    private List<PveInstanceLevelItemController> _levelItems = new List<PveInstanceLevelItemController>();
    private List<PveInstanceLevelsBonusItemController> _bonusItems = new List<PveInstanceLevelsBonusItemController>();

    void Awake()
    {
        // Each tab passes its own difficulty, and ?.Invoke makes a click with no listener do
        // nothing.
        UIEventListener.Get(EasyTab.gameObject).onClick += go => EventOnDifficultyTabClick?.Invoke(InstanceDifficultType.InstanceDifficultType_Easy);
        UIEventListener.Get(HardTab.gameObject).onClick += go => EventOnDifficultyTabClick?.Invoke(InstanceDifficultType.InstanceDifficultType_Hard);
        UIEventListener.Get(HellTab.gameObject).onClick += go => EventOnDifficultyTabClick?.Invoke(InstanceDifficultType.InstanceDifficultType_Hell);
        UIEventListener.Get(FightButton.gameObject).onClick += go => EventOnFightButtonClick?.Invoke();
        UIEventListener.Get(SweepButton.gameObject).onClick += go => EventOnSweepButtonClick?.Invoke();
        UIEventListener.Get(RefreshButton.gameObject).onClick += go => EventOnRefreshButtonClick?.Invoke();
        UIEventListener.Get(ReturnButton.gameObject).onClick += go => EventOnReturnButtonClick?.Invoke();
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
        // The boxes forward to this controller's event only once, and ClearContext clears just
        // that event, so a reused screen keeps these links.
        foreach (PveInstanceLevelsBoxItemController box in new[] { Box1, Box2, Box3 })
        {
            box.EventOnBoxItemClick += b => EventOnBoxItemClick?.Invoke(b);
        }
    }

    public override void ClearContext()
    {
        EventOnDifficultyTabClick = null;
        EventOnLevelItemClick = null;
        EventOnBoxItemClick = null;
        EventOnFightButtonClick = null;
        EventOnSweepButtonClick = null;
        EventOnRefreshButtonClick = null;
        EventOnReturnButtonClick = null;
        EventOnMainUIButtonClick = null;
    }

    public void SetInstanceInfo(ClientPveInstanceInfo instance, ClientPveInstanceDifficultInfo shown)
    {
        InstanceNameLabel.text = instance.InstanceName;
        // The stars of the difficulty on show, e.g. 12 of 27 gives "12/27".
        StarLabel.text = shown.StarNumCurr + "/" + shown.StarNumMax;
        // A tab shows for each difficulty the chapter has; it opens with its first level.
        UIButton[] tabs = { EasyTab, HardTab, HellTab };
        ClientPveInstanceDifficultInfo[] difficulties = { instance.DifficultEasyInfo, instance.DifficultHardInfo, instance.DifficultHellInfo };
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].gameObject.SetActive(difficulties[i] != null);
            // A tab shows when its difficulty exists and can be clicked only when that
            // difficulty's first level is unlocked; && keeps a null difficulty from being read. A
            // difficulty that exists must have at least one level.
            tabs[i].isEnabled = difficulties[i] != null && !difficulties[i].LevelList[0].IsLock;
        }
    }

    public void SetLevels(List<ClientPveLevelInfo> levels, ClientPveLevelInfo selected)
    {
        // Recorded before the pool grows, so that only the rows made by this call get a click link
        // below and older rows are not linked twice.
        int old = _levelItems.Count;
        UIViewHelper.Fill(LevelItemTemplate, _levelItems, levels.Count);
        for (int i = 0; i < levels.Count; i++)
        {
            // The selection is matched by reference, not by value.
            _levelItems[i].SetLevel(levels[i], levels[i] == selected);
        }
        for (int i = old; i < _levelItems.Count; i++)
        {
            _levelItems[i].EventOnItemClick += item => EventOnLevelItemClick?.Invoke(item);
        }
    }

    /// <summary>
    /// The selected level: its name, today's challenges and the drops it may give (icons from sprites).
    /// </summary>
    public void SetSelectedLevel(ClientPveLevelInfo level, List<string> dropNames, List<SpriteInfo> dropSprites, List<bool> dropIsFragment)
    {
        LevelNameLabel.text = level.LevelName;
        // Challenges left over the daily limit: a limit of 5 with 2 used gives "3/5".
        ChallengeCountLabel.text = (level.MaxChallengeCount - level.CompletedCountToday) + "/" + level.MaxChallengeCount;
        UIViewHelper.Fill(BonusItemTemplate, _bonusItems, dropNames.Count);
        for (int i = 0; i < dropNames.Count; i++)
        {
            // dropSprites and dropIsFragment must be at least as long as dropNames, since they are
            // read at the same index.
            _bonusItems[i].SetItem(dropNames[i], dropSprites[i], dropIsFragment[i]);
        }
        // With 5 of 5 used the label reads "0/5", sweep is turned off and refresh is shown.
        bool used = level.CompletedCountToday >= level.MaxChallengeCount;
        FightButton.isEnabled = !level.IsLock;
        // Sweep needs a level with three stars and challenges left; fight needs only an unlocked
        // level.
        SweepButton.isEnabled = level.StarNum == 3 && !used;
        RefreshButton.gameObject.SetActive(used);
    }

    public void SetBoxes(ClientPveInstanceDifficultInfo difficulty)
    {
        PveInstanceLevelsBoxItemController[] boxes = { Box1, Box2, Box3 };
        for (int i = 0; i < boxes.Length; i++)
        {
            // A box with no reward at its position is hidden: with two rewards, Box3 is hidden.
            bool has = i < difficulty.ConfPveLevelListInfo.Reward.Count;
            boxes[i].gameObject.SetActive(has);
            if (has)
            {
                PveLevelListInfoReward reward = difficulty.ConfPveLevelListInfo.Reward[i];
                // The star count is multiplied by 100 because SetBox divides by 100, so a box at 9
                // stars shows 9. boxState must have an entry for each reward.
                boxes[i].SetBox(i, reward.BoxId, reward.StarNum * 100, (BoxState)difficulty.boxState[i]);
            }
        }
    }
}

/// <summary>
/// A single level row: it shows the level's name, stars, lock and selection, keeps the level it
/// shows, and on a click passes itself so the listener can read that level.
/// </summary>
public class PveInstanceLevelItemController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel StarLabel;
    [AutoBind] public GameObject LockedRoot;
    [AutoBind] public GameObject SelectedRoot;

    public ClientPveLevelInfo Level { get; private set; }
    public event Action<PveInstanceLevelItemController> EventOnItemClick;

    void Awake()
    {
        // The click is taken on the whole row object, not on a child.
        UIEventListener.Get(gameObject).onClick += go => EventOnItemClick?.Invoke(this);
    }

    public void SetLevel(ClientPveLevelInfo level, bool selected)
    {
        Level = level;
        NameLabel.text = level.LevelName;
        // Stars out of a fixed three, e.g. "2/3".
        StarLabel.text = level.StarNum + "/3";
        LockedRoot.SetActive(level.IsLock);
        SelectedRoot.SetActive(selected);
    }
}
