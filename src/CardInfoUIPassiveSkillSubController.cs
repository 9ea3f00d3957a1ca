using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The card screen's passive skill panel: one row per skill (icon, name, description), with the
/// evolution level that unlocks it while the card is below that level.
/// </summary>
public class CardInfoUIPassiveSkillSubController : UIControllerBase
{
    [AutoBind] public Transform SkillItemTemplate;

    private List<Transform> _skillItems = new List<Transform>();

    public void UpdatePassiveSkills(List<CardPassiveSkillDataEntry> skills, Dictionary<int, SpriteInfo> icons, int evolutionLevel)
    {
        UIViewHelper.Fill(SkillItemTemplate, _skillItems, skills.Count);
        for (int i = 0; i < skills.Count; i++)
        {
            CardPassiveSkillDataEntry skill = skills[i];
            SpriteInfo icon;
            icons.TryGetValue(skill.skillId, out icon);
            UIViewHelper.SetSprite(_skillItems[i].Find("Icon").GetComponent<UISprite>(), icon);
            _skillItems[i].Find("NameLabel").GetComponent<UILabel>().text = skill.skillName;
            _skillItems[i].Find("DescLabel").GetComponent<UILabel>().text = skill.skilldescription;
            UILabel unlock = _skillItems[i].Find("UnlockLabel").GetComponent<UILabel>();
            unlock.gameObject.SetActive(evolutionLevel < skill.unlockEvolution);
            unlock.text = "+" + skill.unlockEvolution;
        }
    }
}
