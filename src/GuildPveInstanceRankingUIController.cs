/*
 * Fills a damage ranking from one item template, with one row per entry in the given order, and
 * reports its close button with this controller. SetGuildPveInstanceRankingInfo also shows the
 * panel, and HideGuildPveDamageRanking hides it.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The damage ranking of the guild's members in an instance.
/// </summary>
public class GuildPveInstanceRankingUIController : UIControllerBase
{
    [AutoBind] public GuildPveInstanceRankingItemUIController ItemTemplate;
    [AutoBind] public UIButton CloseButton;

    public event Action<GuildPveInstanceRankingUIController> EventOnCloseButtonClick;

    private List<GuildPveInstanceRankingItemUIController> _items = new List<GuildPveInstanceRankingItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke(this);
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
    }

    public void SetGuildPveInstanceRankingInfo(List<ProGuildInstanceDamageRankInfo> ranks)
    {
        gameObject.SetActive(true);
        // Rows are kept in _items between calls, and each of the first ranks.Count rows is
        // rewritten below.
        UIViewHelper.Fill(ItemTemplate, _items, ranks.Count);
        for (int i = 0; i < ranks.Count; i++)
        {
            _items[i].SetDamageRankItemInfo(ranks[i]);
        }
    }

    public void HideGuildPveDamageRanking() { gameObject.SetActive(false); }
}
