/*
 * Builds the escort agency's reward rows from the player context's level profit list, capped at
 * the caller's count, and forwards each row's get click as this panel's event. Rows are kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The escort agency's level rewards: one row per reward, at most the given number of rows.
/// </summary>
public class GameActivityBiaoJuProfitUIController : UIControllerBase
{
    [AutoBind] public GameActivityBiaoJuProfitItemController ItemTemplate;

    public event Action<GameActivityBiaoJuProfitItemController> EventOnBiaoJuProfitGetItemAction;

    private List<GameActivityBiaoJuProfitItemController> _items = new List<GameActivityBiaoJuProfitItemController>();

    public override void ClearContext()
    {
        EventOnBiaoJuProfitGetItemAction = null;
    }

    public void UpdateBiaoJuProfitInfo(int maxCount)
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        List<PlayerContext.PlayerLevelProfitInfo> infos = ctx.BiaoJuProfitInfoList;
        // With maxCount 5 and three profit entries, three rows show.
        int count = Math.Min(maxCount, infos.Count);
        int old = _items.Count;
        UIViewHelper.Fill(ItemTemplate, _items, count);
        for (int i = 0; i < count; i++)
        {
            // State 1 shows the taken mark and state 2 enables the get button; any other state
            // leaves a visible, disabled get button.
            _items[i].SetProfit(i, infos[i].ProfitConfig.NeedLevel, infos[i].ProfitConfig.GoldMoneyNum, infos[i].State == 1, infos[i].State == 2);
        }
        for (int i = old; i < _items.Count; i++)
        {
            _items[i].EventOnGetButtonClick += item => EventOnBiaoJuProfitGetItemAction?.Invoke(item);
        }
    }
}
