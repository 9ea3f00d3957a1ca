/*
 * Fills one row of the guild instance damage ranking from a ProGuildInstanceDamageRankInfo record:
 * name, damage value, rank number and the member's title text.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
public class GuildPveInstanceRankingItemUIController : UIControllerBase
{

    [AutoBind]
    public UILabel Name;
    [AutoBind]
    public UILabel HurtCount;
    [AutoBind]
    public UILabel TitleLabel;
    [AutoBind]
    public UILabel Number;

    internal void SetDamageRankItemInfo(ProGuildInstanceDamageRankInfo proGuildInstanceDamageRankInfoInfo)
    {
        Name.text = proGuildInstanceDamageRankInfoInfo.Name;
        HurtCount.text = proGuildInstanceDamageRankInfoInfo.DamageValue;
        // The numeric TitleId is cast to GuildTitle and turned into display text by PlayerContext.
        TitleLabel.text = PlayerContext.GetGuildTitleStr((GuildTitle)proGuildInstanceDamageRankInfoInfo.TitleId);
        Number.text = proGuildInstanceDamageRankInfoInfo.Rank.ToString();
    }
}
