/*
 * Builds one column of text lines from three lists of link and flag pairs: equipment names, then
 * kongfu names, then the character names of card links, each looked up through the config loader.
 * Lines keep that order and each keeps its pair's flag, which sets the line's colour.
 */
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

/// <summary>
/// The card screen's link panel: one line per equipment, kongfu and card link, marked when the
/// link is not active yet.
/// </summary>
public class CardInfoUILinkInfoSubController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel LinkItemTemplate;

    private List<UILabel> _linkItems = new List<UILabel>();

    public void SetCardName(string cardName) { NameLabel.text = cardName; }

    public void SetCardLinkInfo(List<KeyValuePair<CardInfoEquipLink, bool>> equipLinks, List<KeyValuePair<CardInfoKongfuLink, bool>> kongfuLinks, List<KeyValuePair<ConfCardLinkInfo, bool>> cardLinks)
    {
        IConfigDataLoader loader = LogicDataHelper.ConfigDataLoader;
        var lines = new List<KeyValuePair<string, bool>>();
        foreach (var link in equipLinks)
        {
            ConfEquip equip = loader.GetEquipInfo(link.Key.EquipId);
            // A missing config entry still adds an empty line, so the line count equals the total
            // number of pairs passed in.
            lines.Add(new KeyValuePair<string, bool>(equip == null ? string.Empty : equip.Name, link.Value));
        }
        foreach (var link in kongfuLinks)
        {
            ConfKongfu kongfu = loader.GetKongfuInfo(link.Key.KongfuId);
            lines.Add(new KeyValuePair<string, bool>(kongfu == null ? string.Empty : kongfu.Name, link.Value));
        }
        foreach (var link in cardLinks)
        {
            List<int> nameIds = link.Key == null ? new List<int>() : link.Key.NameIdList;
            // Scans every card in the config map; a card matches when its NameId is in the link's
            // list, and Distinct keeps one copy of each name, so two cards sharing a name print it
            // once.
            var names = loader.GetCardInfoMap().Values.Where(c => nameIds.Contains(c.NameId)).Select(c => c.CharacterName).Distinct();
            lines.Add(new KeyValuePair<string, bool>(string.Join(" ", names), link.Value));
        }

        UIViewHelper.Fill(LinkItemTemplate, _linkItems, lines.Count);
        for (int i = 0; i < lines.Count; i++)
        {
            // A true flag wraps the text in the colour tags [808080]...[-]; a false flag leaves it
            // plain.
            _linkItems[i].text = lines[i].Value ? "[808080]" + lines[i].Key + "[-]" : lines[i].Key;
        }
    }
}
