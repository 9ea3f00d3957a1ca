using System;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// One row of the bag: icon, name, count, description and the action button (use, when the item
/// can be used).
/// </summary>
public class ItemListItemUIController : UIControllerBase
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
    public UIButton ItemUseButton;

    public event Action<ItemListItemUIController> EventOnItemIconSpriteClick;
    public event Action<ItemListItemUIController> EventOnItemUseButtonClick;

    public int ItemId { get; private set; }

    void Awake()
    {
        UIEventListener.Get(IconSprite.gameObject).onClick += OnIconSpriteClick;
        UIEventListener.Get(ItemUseButton.gameObject).onClick += OnItemUseButtonClick;
    }

    public override void ClearContext()
    {
        EventOnItemIconSpriteClick = null;
        EventOnItemUseButtonClick = null;
    }

    /// <summary>A missing sprite leaves the icon blank; the button shows when it is the one named and the item is usable.</summary>
    public void SetItem(ClientItemInfo itemInfo, SpriteInfo sprite, string buttonName)
    {
        ItemId = itemInfo.confItem.ID;
        NameLabel.text = itemInfo.confItem.Name;
        DescLabel.text = itemInfo.confItem.BriefDesc;
        IconSprite.atlas = sprite == null ? null : sprite.atlas;
        IconSprite.spriteName = sprite == null ? null : sprite.spriteName;
        ItemUseButton.gameObject.SetActive(buttonName == ItemUseButton.name && itemInfo.IsUseable());
        SetCount(itemInfo.Count);
    }

    public void SetCount(uint count)
    {
        CountLabel.text = count.ToString();
    }

    private void OnIconSpriteClick(GameObject go)
    {
        if (EventOnItemIconSpriteClick != null)
        {
            EventOnItemIconSpriteClick(this);
        }
    }

    private void OnItemUseButtonClick(GameObject go)
    {
        if (EventOnItemUseButtonClick != null)
        {
            EventOnItemUseButtonClick(this);
        }
    }
}
