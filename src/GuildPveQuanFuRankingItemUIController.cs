/*
 * Displays one ranking row by copying four caller-formatted strings, unchanged, into the rank,
 * player name, guild name and damage labels.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
public class GuildPveQuanFuRankingItemUIController : UIControllerBase
{
    [AutoBind]
    public UILabel Number;
    [AutoBind]
    public UILabel Name;
    [AutoBind]
    public UILabel GuildName;
    [AutoBind]
    public UILabel HurtNumber;

    public void SetRankingItem(string number, string name, string guildName, string hurtNumber)
    {
        Number.text = number;
        Name.text = name;
        GuildName.text = guildName;
        HurtNumber.text = hurtNumber;
    }
}
