/*
 * Two-tab panel for one level: a damage ranking over all servers and the level's first kill. Show
 * switches the roots and the toggle values together. The tab click handlers read which root is
 * active to choose between a "chosen" and an "unchosen" event, so the roots, not the toggles,
 * decide what a click means. The data setters only fill their tab. The panel becomes visible
 * through ShowQuanFuRanking or ShowQuanFuFistKill.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// A level's ranking over all servers and its first kill, each on its own tab.
/// </summary>
public class GuildPveQuanFuRankingandFirstKillUIController : UIControllerBase
{
    [AutoBind] public GameObject RankingRoot;
    [AutoBind] public GameObject FirstKillRoot;
    [AutoBind("RankingRoot/ItemTemplate")] public GuildPveQuanFuRankingItemUIController ItemTemplate;
    [AutoBind("FirstKillRoot/FirstKillerIcon")] public UISprite FirstKillerIcon;
    [AutoBind("FirstKillRoot/FirstKillerGuildLabel")] public UILabel FirstKillerGuildLabel;
    [AutoBind("FirstKillRoot/FirstKillerNameLabel")] public UILabel FirstKillerNameLabel;
    [AutoBind("FirstKillRoot/FirstKillerLevelLabel")] public UILabel FirstKillerLevelLabel;
    [AutoBind("FirstKillRoot/FirstKillTimeLabel")] public UILabel FirstKillTimeLabel;
    [AutoBind] public UIToggle RankingTab;
    [AutoBind] public UIToggle FirstKillTab;
    [AutoBind] public UIButton CloseButton;

    public event Action<GuildPveQuanFuRankingandFirstKillUIController> EventOnCloseButtonClick;
    public event Action<GuildPveQuanFuRankingandFirstKillUIController> EventOnQuanFuRankingChoosenClick;
    public event Action<GuildPveQuanFuRankingandFirstKillUIController> EventOnQuanFuRankingUNChoosenClick;
    public event Action<GuildPveQuanFuRankingandFirstKillUIController> EventOnQuanFuFirstKillClick;
    public event Action<GuildPveQuanFuRankingandFirstKillUIController> EventOnQuanFuFirstKillUNChoosenClick;

    /// <summary>
    /// Ranking rows, kept between calls.
    /// </summary>
    private List<GuildPveQuanFuRankingItemUIController> _items = new List<GuildPveQuanFuRankingItemUIController>();

    /// <summary>
    /// A tab reports "chosen" when it was already the shown one and "unchosen" when it switches.
    /// </summary>
    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke(this);
        UIEventListener.Get(RankingTab.gameObject).onClick += go =>
        {
            // The root's active state changes only in Show, so at this point it still tells which
            // tab was shown before the click.
            if (RankingRoot.activeSelf) { EventOnQuanFuRankingChoosenClick?.Invoke(this); } else { EventOnQuanFuRankingUNChoosenClick?.Invoke(this); }
        };
        UIEventListener.Get(FirstKillTab.gameObject).onClick += go =>
        {
            if (FirstKillRoot.activeSelf) { EventOnQuanFuFirstKillClick?.Invoke(this); } else { EventOnQuanFuFirstKillUNChoosenClick?.Invoke(this); }
        };
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnQuanFuRankingChoosenClick = null;
        EventOnQuanFuRankingUNChoosenClick = null;
        EventOnQuanFuFirstKillClick = null;
        EventOnQuanFuFirstKillUNChoosenClick = null;
    }

    /// <summary>
    /// Does not activate the panel or the ranking root; ShowQuanFuRanking does that.
    /// </summary>
    public void SetQuanFuLevelRankingInfo(List<ProGuildInstanceLevelRankInfo> ranks)
    {
        UIViewHelper.Fill(ItemTemplate, _items, ranks.Count);
        for (int i = 0; i < ranks.Count; i++)
        {
            // The rank comes from the data, not the row position, and is passed as text together
            // with the name, guild name and damage.
            _items[i].SetRankingItem(ranks[i].Rank.ToString(), ranks[i].Name, ranks[i].GuildName, ranks[i].DamageValue);
        }
    }

    public void SetFirstKillerInfo(int cardId, string guildName, string playerName, int level, string time, Dictionary<string, SpriteInfo> sprites)
    {
        string iconPath, itemName;
        SpriteInfo icon = null;
        // No card (id 0), a failed lookup or a null path leaves icon null, so SetSprite receives
        // null.
        if (cardId != 0 && PlayerContext.GetDetailIconPicFromCardID(cardId, out iconPath, out itemName) && iconPath != null)
        {
            // A path missing from sprites also leaves icon null.
            sprites.TryGetValue(iconPath, out icon);
        }
        UIViewHelper.SetSprite(FirstKillerIcon, icon);
        FirstKillerGuildLabel.text = guildName;
        FirstKillerNameLabel.text = playerName;
        FirstKillerLevelLabel.text = level.ToString();
        // The time string is shown exactly as given.
        FirstKillTimeLabel.text = time;
    }

    public void ShowQuanFuRanking() { Show(true); }
    public void ShowQuanFuFistKill() { Show(false); }
    public void Hide() { gameObject.SetActive(false); }

    /// <summary>
    /// After each call exactly one root and one toggle are on. Passing true picks the ranking tab;
    /// false picks the first kill tab.
    /// </summary>
    private void Show(bool ranking)
    {
        gameObject.SetActive(true);
        RankingRoot.SetActive(ranking);
        FirstKillRoot.SetActive(!ranking);
        RankingTab.value = ranking;
        FirstKillTab.value = !ranking;
    }
}
