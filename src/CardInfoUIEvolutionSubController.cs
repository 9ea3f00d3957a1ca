/*
 * Drives the evolution panel as a passive view. The money cost and the level and overfly-level
 * needs use the red-when-short helpers of CardInfoOverflyUIController. The needed items and cards
 * go through the same row builder as the overfly panel, and the unlock block shows either a coming
 * passive skill or the top-evolution note.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The card screen's evolution panel: the cost and requirements, the needed items and cards, and
/// the passive skill that a later evolution unlocks.
/// </summary>
public class CardInfoUIEvolutionSubController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel CostMoneyLabel;
    [AutoBind] public UILabel NeedLevelLabel;
    [AutoBind] public UILabel RequireFlyLevelLabel;
    [AutoBind] public CardInfoUINeedItemSubController NeedItemTemplate;
    [AutoBind] public GameObject UnlockSkillRoot;
    [AutoBind("UnlockSkillRoot/UnlockSkillIcon")] public UISprite UnlockSkillIcon;
    [AutoBind("UnlockSkillRoot/UnlockSkillNameLabel")] public UILabel UnlockSkillNameLabel;
    [AutoBind("UnlockSkillRoot/UnlockSkillDescLabel")] public UILabel UnlockSkillDescLabel;
    [AutoBind("UnlockSkillRoot/UnlockSkillLevelLabel")] public UILabel UnlockSkillLevelLabel;
    [AutoBind] public GameObject TopEvolutionRoot;

    private List<CardInfoUINeedItemSubController> _needItems = new List<CardInfoUINeedItemSubController>();
    /// <summary>
    /// Read at click time, so it can be registered before or after the rows are built; ClearContext
    /// resets it to null.
    /// </summary>
    private Action<CardInfoUINeedItemSubController> _onNeedItemClick;

    public override void ClearContext()
    {
        _onNeedItemClick = null;
    }

    public void SetCardName(string cardName) { NameLabel.text = cardName; }
    public void SetCostMoney(int owned, int? cost) { CardInfoOverflyUIController.SetCost(CostMoneyLabel, owned, cost); }
    /// <summary>
    /// Level 20 against a need of 30 gives "[ff0000]30[-]"; a null need gives "-".
    /// </summary>
    public void SetEvolutionNeedLevel(int level, int? needLevel) { NeedLevelLabel.text = CardInfoOverflyUIController.Need(level, needLevel); }
    public void SetRequireFlyLevel(int flyLevel, int? needFlyLevel) { RequireFlyLevelLabel.text = CardInfoOverflyUIController.Need(flyLevel, needFlyLevel); }

    public void SetNeedItemsAndCards(List<SpriteInfo> icons, List<KeyValuePair<uint, uint>> counts, List<KeyValuePair<ItemType, int>> ids)
    {
        // Arguments arrive as icons, counts, ids and are forwarded in ShowList's order of ids,
        // counts, icons.
        CardInfoUINeedItemSubController.ShowList(NeedItemTemplate, _needItems, ids, counts, icons, s => _onNeedItemClick?.Invoke(s));
    }

    public void RegNeedItemButtonEvent(Action<CardInfoUINeedItemSubController> onClick) { _onNeedItemClick = onClick; }

    public void SetNextEvolutionUnlockSkill(SpriteInfo icon, string skillName, string desc) { ShowUnlockSkill(icon, skillName, desc, string.Empty); }
    /// <summary>
    /// The level label reads "+n" for the evolution that unlocks the skill, e.g. 4 gives "+4"; for
    /// the next evolution it is left empty.
    /// </summary>
    public void SetMoreEvolutionsUnlockSkill(SpriteInfo icon, string skillName, int unlockEvolution, string desc) { ShowUnlockSkill(icon, skillName, desc, "+" + unlockEvolution); }

    /// <summary>
    /// Top evolution hides the skill block and shows the note, and ShowUnlockSkill does the
    /// reverse, so after any of these calls exactly one of the two roots is active.
    /// </summary>
    public void SetTopEvolutionUnlockSkill()
    {
        UnlockSkillRoot.SetActive(false);
        TopEvolutionRoot.SetActive(true);
    }

    private void ShowUnlockSkill(SpriteInfo icon, string skillName, string desc, string level)
    {
        UnlockSkillRoot.SetActive(true);
        TopEvolutionRoot.SetActive(false);
        UIViewHelper.SetSprite(UnlockSkillIcon, icon);
        UnlockSkillNameLabel.text = skillName;
        UnlockSkillDescLabel.text = desc;
        UnlockSkillLevelLabel.text = level;
    }
}
