/*
 * Keeps a grid of item rows cloned from a hidden template row and reused across calls.
 * InitWithList grows the pool when needed, fills the first rows and hides the rest, while
 * UpdateListItemData only refreshes the counts of rows already shown. Row clicks come in through
 * one handler per row kind and go out through this controller's events.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// A scrolled grid of items, one row per item made from a hidden template row; it passes the
/// rows' icon and action button clicks on.
/// </summary>
public class AnyItemListPrefabUIController : UIControllerBase
{
    [AutoBind]
    public UIScrollView ItemScrollView;
    [AutoBind("ItemScrollView/ItemGrid")]
    public UIGrid ItemGrid;
    [AutoBind("ItemScrollView/ItemGrid/ItemListItemSource")]
    public ItemListItemUIController ItemListItemSource;

    public event Action<ItemListItemUIController> EventOnItemIconSpriteClick;
    public event Action<ItemListItemUIController> EventOnItemUseButtonClick;

    private List<ItemListItemUIController> _items = new List<ItemListItemUIController>();

    void Awake()
    {
        // The template stays hidden so it never shows as a row; only its clones are activated.
        ItemListItemSource.gameObject.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnItemIconSpriteClick = null;
        EventOnItemUseButtonClick = null;
    }

    /// <summary>Rebuilds the rows in the list's order; each row shows the named action button.</summary>
    public void InitWithList(List<ClientItemInfo> itemList, Dictionary<string, SpriteInfo> spriteDict, string buttonName, bool keepScrollPosition)
    {
        // Rows are only added, never destroyed, and each new row is subscribed once here, so
        // refilling the list never doubles its handlers.
        while (_items.Count < itemList.Count)
        {
            GameObject go = NGUITools.AddChild(ItemGrid.gameObject, ItemListItemSource.gameObject);
            // Example: the fourth clone of a template named Row gets the name Row3, because three
            // rows exist when it is made.
            go.name = ItemListItemSource.name + _items.Count;
            go.SetActive(true);
            var item = go.GetComponent<ItemListItemUIController>();
            item.EventOnItemIconSpriteClick += OnItemIconSpriteClick;
            item.EventOnItemUseButtonClick += OnItemUseButtonClick;
            _items.Add(item);
        }
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].gameObject.SetActive(i < itemList.Count);
            if (i < itemList.Count)
            {
                SpriteInfo sprite;
                // When the icon is not in the dictionary, sprite stays null and the row is given
                // null.
                spriteDict.TryGetValue(itemList[i].confItem.Icon, out sprite);
                _items[i].SetItem(itemList[i], sprite, buttonName);
            }
        }
        ItemGrid.Reposition();
        if (!keepScrollPosition)
        {
            ItemScrollView.ResetPosition();
        }
    }

    /// <summary>Updates the counts of the rows in place; a row whose item is gone is hidden.</summary>
    public void UpdateListItemData(List<ClientItemInfo> itemList)
    {
        foreach (var item in _items)
        {
            ClientItemInfo info = itemList.Find(x => x.confItem.ID == item.ItemId);
            // A row that is already hidden stays hidden, so a row can come back only through
            // InitWithList; when several items share an ID, Find takes the first.
            item.gameObject.SetActive(item.gameObject.activeSelf && info != null);
            if (info != null)
            {
                item.SetCount(info.Count);
            }
        }
        ItemGrid.Reposition();
    }

    private void OnItemIconSpriteClick(ItemListItemUIController item)
    {
        if (EventOnItemIconSpriteClick != null)
        {
            EventOnItemIconSpriteClick(item);
        }
    }

    private void OnItemUseButtonClick(ItemListItemUIController item)
    {
        if (EventOnItemUseButtonClick != null)
        {
            EventOnItemUseButtonClick(item);
        }
    }
}
