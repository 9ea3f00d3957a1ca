/*
 * Item detail dialog, filled in one call by InitWithItemConfig from the item's config, a sprite
 * and a count. Its close and find buttons report through parameterless events. Private handlers
 * raise those events and skip the call when nobody listens. ClearContext empties both events,
 * while the button handlers stay attached.
 */
using System;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The item detail dialog: icon, name, count and description, and a button to find where the item
/// drops.
/// </summary>
public class ItemInfoUIController : UIControllerBase
{
    [AutoBind]
    public UISprite IconSprite;
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public UILabel CountLabel;
    [AutoBind]
    public UILabel DescLabel;
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind]
    public UIButton FindButton;

    public event Action EventOnCloseButtonClick;
    public event Action EventOnFindButtonClick;

    void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        UIEventListener.Get(FindButton.gameObject).onClick += OnFindButtonClick;
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnFindButtonClick = null;
    }

    /// <summary>A count of 0 hides the count; a null sprite leaves the icon blank.</summary>
    public void InitWithItemConfig(ConfItem item, SpriteInfo sprite, int count, bool showFindButton)
    {
        NameLabel.text = item.Name;
        DescLabel.text = item.DetailDesc;
        // Both atlas and sprite name are set to null for a null sprite, so no earlier icon
        // remains.
        IconSprite.atlas = sprite == null ? null : sprite.atlas;
        IconSprite.spriteName = sprite == null ? null : sprite.spriteName;
        // The count text is written even when hidden; count 0 hides a label that holds "0".
        CountLabel.gameObject.SetActive(count > 0);
        CountLabel.text = count.ToString();
        // The find button's visibility is set on every call, so an earlier item's setting does not
        // carry over.
        FindButton.gameObject.SetActive(showFindButton);
    }

    private void OnCloseButtonClick(GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    private void OnFindButtonClick(GameObject go)
    {
        if (EventOnFindButtonClick != null)
        {
            EventOnFindButtonClick();
        }
    }
}
