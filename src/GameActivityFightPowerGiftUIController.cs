using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The fight power gifts: one row per gift with the fight power it needs, the player's fight
/// power against it and its items; a get button reports the gift's place in the list.
/// </summary>
public class GameActivityFightPowerGiftUIController : UIControllerBase
{
    [AutoBind] public AccumulatedRechargeRewardItemUIController RowTemplate;

    public event Action<int> EventOnFightPowerGiftButtonClick;
    public event Action<CommonDropItemUIController> EventOnFightPowerGiftItemSpriteClick;

    private List<AccumulatedRechargeRewardItemUIController> _rows = new List<AccumulatedRechargeRewardItemUIController>();

    public override void ClearContext()
    {
        EventOnFightPowerGiftButtonClick = null;
        EventOnFightPowerGiftItemSpriteClick = null;
    }

    /// <summary>
    /// A gift's state is 0 while out of reach, 1 once taken and 2 while it can be taken.
    /// </summary>
    public void UpdateFightPowerGiftInfo(Dictionary<string, SpriteInfo> sprites)
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        List<PlayerContext.FightPowerGiftInfo> gifts = ctx.FightPowerGiftInfoList;
        UIViewHelper.Fill(RowTemplate, _rows, gifts.Count);
        for (int i = 0; i < gifts.Count; i++)
        {
            int index = i;
            var content = gifts[i].ConfStaticBox == null ? new List<ProDropItemInfo>() : gifts[i].ConfStaticBox.Content.Select(c => new ProDropItemInfo { Id = c.Id, Num = (uint)c.Num, Type = (int)c.Type }).ToList();
            AccumulatedRechargeRewardItemUIController row = _rows[i];
            row.ClearContext();
            row.SetRewardItem(gifts[i].ConfPlayerFightPowerGift.FightPower, content, sprites);
            row.SetGetButtonState(gifts[i].State == 1 ? RechargeActivityStatus.GiftBox_TAKEN : (gifts[i].State == 2 ? RechargeActivityStatus.GiftBox_TAKE_ABLE : RechargeActivityStatus.GiftBox_UNI_MPLEMENT));
            row.SetRechargeProgress(ctx.fightPower);
            row.EventOnRewardItemButtonClick += n => EventOnFightPowerGiftButtonClick?.Invoke(index);
            row.EventOnRewardItemSpriteClick += item => EventOnFightPowerGiftItemSpriteClick?.Invoke(item);
        }
    }
}
