/*
 * Shows a ranked list of prayer points as one multi-line label and relays the panel's three
 * buttons as events. The guild and all-guilds buttons share one event, whose flag is true for the
 * guild button and false for the all-guilds button. ShowRankList also makes the panel visible, and
 * ClearContext hides it again.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

/// <summary>
/// The guild prayer screen's part for the contribution ranking: today's prayer points, of the
/// player's guild or of every guild; the screen clears it with the others.
/// </summary>
public class GuildPrayUIRankController : UIControllerBase
{
    [AutoBind] public UILabel RankListLabel;
    [AutoBind] public UIButton GuildRankButton;
    [AutoBind] public UIButton AllRankButton;
    [AutoBind] public UIButton CloseButton;

    public event Action<bool> EventOnRankTypeButtonClick;
    public event Action EventOnCloseButtonClick;

    private void Awake()
    {
        UIEventListener.Get(GuildRankButton.gameObject).onClick += go => EventOnRankTypeButtonClick?.Invoke(true);
        UIEventListener.Get(AllRankButton.gameObject).onClick += go => EventOnRankTypeButtonClick?.Invoke(false);
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke();
    }

    public void ShowRankList(List<ProGuildPrayRankInfo> rankList)
    {
        gameObject.SetActive(true);
        var lines = new List<string>();
        // The line format comes from the string table and falls back to the default given here.
        // Its placeholders are rank, name, guild name and points, in that order.
        string format = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPray_RankLine", "{0}. {1} ({2}) {3}").Value;
        for (int i = 0; i < rankList.Count; i++)
        {
            // Rank is the list position plus one, so the order of rankList is the order shown. For
            // example, a first entry A of guild G with 120 points becomes "1. A (G) 120" under the
            // default format.
            lines.Add(string.Format(format, i + 1, rankList[i].Name, rankList[i].GuildName, rankList[i].PrayPoint));
        }
        // An empty list leaves the label empty.
        RankListLabel.text = string.Join("\n", lines.ToArray());
    }

    public override void ClearContext()
    {
        EventOnRankTypeButtonClick = null;
        EventOnCloseButtonClick = null;
        gameObject.SetActive(false);
    }
}
