using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The detail of an equipment or a martial art: icon, name, stars and description, and one
/// EquipKongfuDetailLinkItemUIController row per card it links with.
/// </summary>
public class EquipKongfuDetailUIController : UIControllerBase
{
    [AutoBind]
    public UISprite IconSprite;
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public UILabel StarLabel;
    [AutoBind]
    public UILabel DescLabel;
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind("LinkGrid/LinkItem")]
    public EquipKongfuDetailLinkItemUIController LinkItem;

    public event Action EventOnCloseButtonClick;

    private List<EquipKongfuDetailLinkItemUIController> _links = new List<EquipKongfuDetailLinkItemUIController>();

    void Awake()
    {
        OnClick(CloseButton, () => EventOnCloseButtonClick);
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
    }

    public void SetInfo(string name, string star, string desc, SpriteInfo icon)
    {
        NameLabel.text = name;
        StarLabel.text = star;
        DescLabel.text = desc;
        UIViewHelper.SetSprite(IconSprite, icon);
    }

    /// <summary>The link rows, shown; the caller fills each one.</summary>
    public List<EquipKongfuDetailLinkItemUIController> ShowLinks(int count)
    {
        UIViewHelper.Fill(LinkItem, _links, count);
        return _links.GetRange(0, count);
    }
}
