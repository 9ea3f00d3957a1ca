/*
 * Shows the screen after an evolution: a cut-scene sprite and, when the evolution unlocked a
 * passive skill, that skill's icon, name and description. A click on TouchArea raises
 * eventOnTouchAreaClick, which ClearContext clears.
 */
using System;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The effect shown after an evolution; a touch anywhere closes it.
/// </summary>
public class CardEvolutionSuccessUIController : UIControllerBase
{
    [AutoBind] public GameObject TouchArea;
    [AutoBind] public UISprite CutSceneSprite;
    [AutoBind] public GameObject UnlockSkillGroup;
    [AutoBind("UnlockSkillGroup/SkillIcon")] public UISprite SkillIcon;
    [AutoBind("UnlockSkillGroup/SkillNameLabel")] public UILabel SkillNameLabel;
    [AutoBind("UnlockSkillGroup/SkillDescLabel")] public UILabel SkillDescLabel;

    public event Action eventOnTouchAreaClick;

    private void Awake()
    {
        // The event is read at click time, so clearing it silences clicks without removing this
        // handler.
        UIEventListener.Get(TouchArea).onClick += go => eventOnTouchAreaClick?.Invoke();
    }

    public override void ClearContext()
    {
        eventOnTouchAreaClick = null;
    }

    /// <summary>
    /// The skill the evolution unlocked shows only when there is one.
    /// </summary>
    public void StartUIEffect(CardPassiveSkillDataEntry unlockSkill, SpriteInfo skillIcon, SpriteInfo cutScene)
    {
        UIViewHelper.SetSprite(CutSceneSprite, cutScene);
        UnlockSkillGroup.SetActive(unlockSkill != null);
        // With a null skill the group is only hidden; the icon and labels keep their previous
        // contents.
        if (unlockSkill != null)
        {
            UIViewHelper.SetSprite(SkillIcon, skillIcon);
            SkillNameLabel.text = unlockSkill.skillName;
            SkillDescLabel.text = unlockSkill.skilldescription;
        }
    }
}
