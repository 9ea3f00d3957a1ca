/*
 * Draws one reward item from either a drop record or a dao chang reward record. Both routes end in
 * Show, which stores the item's type and id for the click event and sets the icon, count, name and
 * fragment mark.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// One reward item: icon, count, optional name and fragment mark; a click on the icon reports the
/// item's type and id.
/// </summary>
public class GetItemUIItemController : UIControllerBase
{
    [AutoBind] public UISprite IconSprite;
    [AutoBind] public UILabel CountLabel;
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UISprite FragmentSprite;

    public event Action<ItemType, int> eventOnIconSpriteClick;

    /// <summary>
    /// Set by Show and read on each icon click, so a click reports the item drawn last.
    /// </summary>
    private ItemType _itemType;
    private int _itemId;

    private void Awake()
    {
        UIEventListener.Get(IconSprite.gameObject).onClick += go => eventOnIconSpriteClick?.Invoke(_itemType, _itemId);
    }

    public override void ClearContext()
    {
        eventOnIconSpriteClick = null;
    }

    public void SetDropItem(ProDropItemInfo item, Dictionary<string, SpriteInfo> sprites, bool showName)
    {
        string iconPath, itemName;
        // Must start as false because it is passed by ref; it stays false unless the lookup sets
        // it.
        bool isFragment = false;
        PlayerContext.GetDetailFromDropItemInfo(item, out iconPath, out itemName, ref isFragment);
        Show((ItemType)item.Type, item.Id, itemName, (int)item.Num, isFragment, iconPath, sprites, showName);
    }

    public void SetDaoChangRewardItem(ClientDaoChangActivity.DaoChangRewardItemInfo item, Dictionary<string, SpriteInfo> sprites, bool showName)
    {
        Show(item.ItemType, item.ItemId, item.ItemName, item.ItemNum, item.IsFragment, item.IconPath, sprites, showName);
    }

    /// <summary>
    /// Replaces whatever click action was set before.
    /// </summary>
    public void SetIconSpriteClickAction(Action<ItemType, int> onClick)
    {
        eventOnIconSpriteClick = onClick;
    }

    private void Show(ItemType type, int id, string itemName, int count, bool isFragment, string iconPath, Dictionary<string, SpriteInfo> sprites, bool showName)
    {
        _itemType = type;
        _itemId = id;
        SpriteInfo icon = null;
        // With no path or no sprite dictionary, the icon stays null and is passed to SetSprite
        // that way.
        if (!string.IsNullOrEmpty(iconPath) && sprites != null)
        {
            sprites.TryGetValue(iconPath, out icon);
        }
        UIViewHelper.SetSprite(IconSprite, icon);
        IconSprite.gameObject.SetActive(true);
        // A single item shows no count: 1 gives an empty label, and 5 gives "x5".
        CountLabel.text = count > 1 ? "x" + count : string.Empty;
        NameLabel.gameObject.SetActive(showName);
        // A null name becomes empty text; when showName is false the label is hidden anyway.
        NameLabel.text = itemName ?? string.Empty;
        FragmentSprite.gameObject.SetActive(isFragment);
    }
}
