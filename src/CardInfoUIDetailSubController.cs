/*
 * Fills the detail panel of the card screen; each setter writes one label or sprite, and only the
 * experience setter derives a value.
 */
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The card screen's detail panel: name, level, experience, profession, stars, the active skill
/// and the accompany skill.
/// </summary>
public class CardInfoUIDetailSubController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel ActiveSkillNameLabel;
    [AutoBind] public UILabel CharDescLabel;
    [AutoBind] public UILabel LevelLabel;
    [AutoBind] public UILabel ExpLabel;
    [AutoBind] public UIProgressBar ExpBar;
    [AutoBind] public UILabel ProfessionLabel;
    [AutoBind] public UILabel SubStarLabel;
    [AutoBind] public UILabel OverflyLabel;
    [AutoBind] public UILabel EvolutionLabel;
    [AutoBind] public UISprite SkillBallSprite;
    [AutoBind] public UILabel SkillCostLabel;
    [AutoBind] public UILabel SkillDescriptionLabel;
    [AutoBind] public UILabel IllustrationNameLabel;
    [AutoBind] public UILabel AccompanySkillFunctionLabel;
    [AutoBind] public UILabel AccompanySkillNameLabel;
    [AutoBind] public UISprite AccompanySkillIcon;

    public void SetCardName(string cardName) { NameLabel.text = cardName; }
    public void SetCardActiveSkillName(string skillName) { ActiveSkillNameLabel.text = skillName; }
    public void SetCharDesc(string desc) { CharDescLabel.text = desc; }
    public void SetCardLevel(int level) { LevelLabel.text = level.ToString(); }
    public void SetCardProfession(string profession) { ProfessionLabel.text = profession; }
    public void SetSubStar(int subStar) { SubStarLabel.text = subStar.ToString(); }
    public void SetOverflyLevel(int level) { OverflyLabel.text = level.ToString(); }
    /// <summary>
    /// Evolution 0 shows nothing; 3 shows "+3".
    /// </summary>
    public void SetEvolutionLevel(int level) { EvolutionLabel.text = level > 0 ? "+" + level : string.Empty; }
    public void SetCardSkillBallInfo(SpriteInfo sprite) { UIViewHelper.SetSprite(SkillBallSprite, sprite); }
    public void SetCardSkillCostInfo(int cost) { SkillCostLabel.text = cost.ToString(); }
    public void SetCardSkillDescriptionInfo(string desc) { SkillDescriptionLabel.text = desc; }
    public void SetIllustrationNameLabel(string painter) { IllustrationNameLabel.text = painter; }
    /// <summary>
    /// A null value writes an empty string to the label.
    /// </summary>
    public void SetAccompanySkillFunction(string desc) { AccompanySkillFunctionLabel.text = desc ?? string.Empty; }
    public void SetAccompanySkillName(string skillName) { AccompanySkillNameLabel.text = skillName ?? string.Empty; }
    public void SetAccompanySkillIcon(SpriteInfo sprite) { UIViewHelper.SetSprite(AccompanySkillIcon, sprite); }

    public void SetCardCurrentExp(int exp, int maxExp)
    {
        ExpLabel.text = exp + "/" + maxExp;
        // The bar takes exp over maxExp, e.g. 30/120 gives 0.25; a zero or negative maximum shows
        // a full bar instead of dividing by zero.
        ExpBar.value = maxExp > 0 ? (float)exp / maxExp : 1f;
    }
}
