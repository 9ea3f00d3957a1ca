using UnityEngine;

/// <summary>
/// One reform stat row before reforming: the part the reform gives now against the most it can
/// give.
/// </summary>
public class EquipReformPropertiyUIController : UIControllerBase
{
    [AutoBind] public UILabel ValueLabel;
    [AutoBind] public UIProgressBar ValueBar;

    public void SetValue(int reformValue, int maxValue)
    {
        ValueLabel.text = reformValue + "/" + maxValue;
        ValueBar.value = maxValue > 0 ? (float)reformValue / maxValue : 0f;
    }
}
