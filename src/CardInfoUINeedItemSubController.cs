using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// One item or card that an evolution or overfly needs: its icon and the count owned against the
/// count needed; a click reports the item.
/// </summary>
public class CardInfoUINeedItemSubController : UIControllerBase
{
    [AutoBind] public UISprite IconSprite;
    [AutoBind] public UILabel CountLabel;

    public ItemType ItemType { get; private set; }
    public int ItemId { get; private set; }

    public event Action<CardInfoUINeedItemSubController> EventOnNeedItemClick;

    private void Awake()
    {
        UIEventListener.Get(IconSprite.gameObject).onClick += go => EventOnNeedItemClick?.Invoke(this);
    }

    public override void ClearContext()
    {
        EventOnNeedItemClick = null;
    }

    public void SetNeedItem(ItemType type, int id, SpriteInfo icon, uint owned, uint need)
    {
        ItemType = type;
        ItemId = id;
        UIViewHelper.SetSprite(IconSprite, icon);
        IconSprite.gameObject.SetActive(true);
        CountLabel.text = (owned < need ? "[ff0000]" : string.Empty) + owned + (owned < need ? "[-]" : string.Empty) + "/" + need;
    }

    /// <summary>
    /// Shows the needs as copies of the template; new copies report their clicks to onClick.
    /// </summary>
    public static void ShowList(CardInfoUINeedItemSubController template, List<CardInfoUINeedItemSubController> items, List<KeyValuePair<ItemType, int>> ids, List<KeyValuePair<uint, uint>> counts, List<SpriteInfo> icons, Action<CardInfoUINeedItemSubController> onClick)
    {
        int old = items.Count;
        UIViewHelper.Fill(template, items, ids.Count);
        for (int i = 0; i < ids.Count; i++)
        {
            items[i].SetNeedItem(ids[i].Key, ids[i].Value, i < icons.Count ? icons[i] : null, counts[i].Key, counts[i].Value);
        }
        for (int i = old; i < items.Count; i++)
        {
            items[i].EventOnNeedItemClick += onClick;
        }
    }
}
