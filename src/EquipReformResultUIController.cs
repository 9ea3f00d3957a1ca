using UnityEngine;

/// <summary>
/// One reform stat row after a reform roll: the base value, the current reform part and the new
/// roll, green when the roll is better and red when worse.
/// </summary>
public class EquipReformResultUIController : UIControllerBase
{
    [AutoBind] public UILabel BaseLabel;
    [AutoBind] public UILabel CurrentLabel;
    [AutoBind] public UILabel ResultLabel;

    public void SetValue(int baseValue, int currentReform, int newReform)
    {
        BaseLabel.text = baseValue.ToString();
        CurrentLabel.text = currentReform.ToString();
        string color = newReform > currentReform ? "[00ff00]" : (newReform < currentReform ? "[ff0000]" : "[ffffff]");
        ResultLabel.text = color + newReform + "[-]";
    }
}
