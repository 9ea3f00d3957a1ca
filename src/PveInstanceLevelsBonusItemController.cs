using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// One drop of a level: icon, name and fragment mark; an unused slot is hidden.
/// </summary>
public class PveInstanceLevelsBonusItemController : UIControllerBase
{
    [AutoBind]
    public UISprite IconSprite;
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public GameObject FragmentIcon;

    public void SetValid(bool valid)
    {
        gameObject.SetActive(valid);
    }

    public void SetItem(string name, SpriteInfo sprite, bool isFragment)
    {
        NameLabel.text = name;
        IconSprite.atlas = sprite.atlas;
        IconSprite.spriteName = sprite.spriteName;
        FragmentIcon.SetActive(isFragment);
    }

    public override void ClearContext()
    {
        IconSprite.atlas = null;
        IconSprite.spriteName = null;
    }
}
