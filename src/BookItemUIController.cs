using System;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// One entry of the gallery: icon, name and lock mark; a click on the icon reports the item and
/// whether it is still locked.
/// </summary>
public class BookItemUIController : UIControllerBase
{
    [AutoBind] public UISprite IconSprite;
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public GameObject LockSprite;

    private ItemType _itemType;
    private int _itemId;
    private bool _isLocked;
    private Action<ItemType, int, bool> _onClick;

    private void Awake()
    {
        UIEventListener.Get(IconSprite.gameObject).onClick += go => _onClick?.Invoke(_itemType, _itemId, _isLocked);
    }

    public override void ClearContext()
    {
        _onClick = null;
    }

    public void SetIconName(string itemName) { NameLabel.text = itemName; }

    public void SetItemInfo(ItemType itemType, int itemId)
    {
        _itemType = itemType;
        _itemId = itemId;
    }

    public void SetLock(bool isLocked)
    {
        _isLocked = isLocked;
        LockSprite.SetActive(isLocked);
    }

    public void SetIconSprite(SpriteInfo sprite)
    {
        UIViewHelper.SetSprite(IconSprite, sprite);
        IconSprite.gameObject.SetActive(true);
    }

    public void RegSpriteClickEvent(Action<ItemType, int, bool> onClick) { _onClick = onClick; }
}
