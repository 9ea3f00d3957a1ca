using UnityEngine;

/// <summary>
/// The card screen's enhance panel: the values now and after the next level (hidden at the top
/// level), the training points owned against those needed, and the experience bar.
/// </summary>
public class CardInfoUIEnhanceSubController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel ATKLabel;
    [AutoBind] public UILabel ATKNextLabel;
    [AutoBind] public UILabel HpLabel;
    [AutoBind] public UILabel HpNextLabel;
    [AutoBind] public UILabel EnhanceLabel;
    [AutoBind] public UILabel EnhanceNextLabel;
    [AutoBind] public UILabel LiLianLabel;
    [AutoBind] public UILabel LevelLabel;
    [AutoBind] public UILabel ProgressLabel;
    [AutoBind] public UIProgressBar ProgressBar;

    public void SetCardName(string cardName) { NameLabel.text = cardName; }
    public void SetATKValue(int value, int? next) { SetPair(ATKLabel, ATKNextLabel, value, next); }
    public void SetHpValue(int value, int? next) { SetPair(HpLabel, HpNextLabel, value, next); }
    public void SetEnhanceValue(int value, int? next) { SetPair(EnhanceLabel, EnhanceNextLabel, value, next); }
    public void SetLevelInfo(int level, int maxLevel) { LevelLabel.text = level + "/" + maxLevel; }

    /// <summary>
    /// Red when the player owns fewer points than the level-up needs.
    /// </summary>
    public void SetLiLianValue(int owned, int need)
    {
        LiLianLabel.text = (owned < need ? "[ff0000]" : string.Empty) + owned + (owned < need ? "[-]" : string.Empty) + "/" + need;
    }

    public void SetCurrentProgress(int exp, int maxExp)
    {
        ProgressLabel.text = exp + "/" + maxExp;
        ProgressBar.value = maxExp > 0 ? (float)exp / maxExp : 1f;
    }

    public static void SetPair(UILabel now, UILabel next, int value, int? nextValue)
    {
        now.text = value.ToString();
        next.gameObject.SetActive(nextValue.HasValue);
        next.text = nextValue.HasValue ? nextValue.Value.ToString() : string.Empty;
    }
}
