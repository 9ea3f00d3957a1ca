using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// One action slot of the energy-gauge minigame: picture, name, gain and description, and the mark
/// of a xiu lian dan slot. Its owner listens to clicks on it and reads ActionIndex.
/// </summary>
public class YungongJuqiActionUIController : UIControllerBase
{
    [AutoBind]
    public UISprite ActionSprite;
    [AutoBind]
    public UILabel ActionNameLabel;
    [AutoBind]
    public UILabel ZhenqiValueLabel;
    [AutoBind]
    public UILabel ActionDescLabel;
    [AutoBind]
    public GameObject XiuLianDanMark;

    [HideInInspector]
    public int ActionIndex;

    public void SetActionSprite(SpriteInfo sprite)
    {
        ActionSprite.atlas = sprite.atlas;
        ActionSprite.spriteName = sprite.spriteName;
    }

    public void SetActionInfo(string name, int zhenqi, string desc)
    {
        ActionNameLabel.text = name;
        ZhenqiValueLabel.text = zhenqi.ToString();
        ActionDescLabel.text = desc;
    }

    public void SetIsXiuLianDan(bool isXiuLianDan)
    {
        XiuLianDanMark.SetActive(isXiuLianDan);
    }
}
