/*
 * Fills one link row: a card icon, a link name, a card name and a description, with each setter
 * writing to one widget.
 */
using UnityEngine;
using Quaterex.ProjectM.Core;

public class EquipKongfuDetailLinkItemUIController : UIControllerBase
{
    [AutoBind]
    public UISprite LinkCardIcon;
    [AutoBind]
    public UILabel LinkNameLabel;
    [AutoBind]
    public UILabel LinkDescLabel;
    [AutoBind]
    public UILabel LinkCardNameLabel;

    public void SetCardIcon(SpriteInfo sprite)
    {
        // A null sprite clears the atlas, so a reused row does not keep showing the previous
        // card's icon.
        if (sprite != null)
        {
            LinkCardIcon.atlas = sprite.atlas;
            LinkCardIcon.spriteName = sprite.spriteName;
        }
        else
        {
            LinkCardIcon.atlas = null;
        }
    }

    public void SetName(string name)
    {
        LinkNameLabel.text = name;
    }

    public void SetLinkCardName(string name)
    {
        LinkCardNameLabel.text = name;
    }

    public void SetDesc(string desc)
    {
        LinkDescLabel.text = desc;
    }
}
