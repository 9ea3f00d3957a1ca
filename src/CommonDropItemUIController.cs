/*
 * A reusable drop-item cell. The owner stores a ProDropItemInfo, sets the icon, name, count and
 * fragment mark through SetSprite, and is told about clicks on the icon with the cell itself as
 * the argument. The name, count and fragment widgets are optional and are skipped when unbound.
 */
using System;
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;


// 通用掉落描述控制器
public class CommonDropItemUIController : UIControllerBase
{
    public event Action<CommonDropItemUIController> EventOnDropItemClick;

    /// <summary>
    /// Only stored here, so that a click handler can read the item back from the cell.
    /// </summary>
    [HideInInspector]
    public ProDropItemInfo DropItemInfo;

    [AutoBindAttribute]
    public UISprite ItemSprite;

    [AutoBindAttribute]
    public UILabel NameLabel;

    [AutoBindAttribute]
    public UILabel CountLabel;

    [AutoBindAttribute]
    public UISprite FragmentSprite;

    [HideInInspector]
    public bool IsValid { get; private set; }

    void Awake()
    {
        UIEventListener.Get(ItemSprite.gameObject).onClick += OnDropItemClick;
    }

    public void SetDropItem(ProDropItemInfo dropItem)
    {
        DropItemInfo = dropItem;
    }

    /// <summary>
    /// The shorter overloads forward to the four-argument version with a null name and/or a count
    /// of 0, which hides the name or count label.
    /// </summary>
    public void SetSprite(SpriteInfo icon, bool isFragment, int count)
    {
        SetSprite(null, icon, isFragment, count);
    }

    public void SetSprite(SpriteInfo icon, bool isFragment)
    {
        SetSprite(null, icon, isFragment, 0);
    }

    public void SetSprite(string itemName, SpriteInfo icon, bool isFragment)
    {
        SetSprite(itemName, icon, isFragment, 0);
    }

    public void SetSprite(string itemName, SpriteInfo icon, bool isFragment, int count = 1)
    {
        // Without an icon the atlas is cleared, so the previous item's picture does not remain.
        if (null != icon)
        {
            ItemSprite.atlas = icon.atlas;
            ItemSprite.spriteName = icon.spriteName;
        }
        else
        {
            ItemSprite.atlas = null;
        }

        // Labels are shown first and then hidden again below when there is nothing to show. For
        // example, name "" with count 3 hides the name and shows "3", while name "Ore" with count
        // 0 shows the name and hides the count.
        if (null != NameLabel)
        {
            NameLabel.gameObject.SetActive(true);
            NameLabel.text = (null == itemName ? string.Empty : itemName);
        }

        if (null != CountLabel)
        {
            CountLabel.gameObject.SetActive(true);
            CountLabel.text = count.ToString();
        }

        if (string.IsNullOrEmpty(itemName) && (null != NameLabel))
        {
            NameLabel.gameObject.SetActive(false);
        }

        // A count of zero or less hides the label, which is how the count-less overloads suppress
        // it.
        if (0 >= count && (null != CountLabel))
        {
            CountLabel.gameObject.SetActive(false);
        }

        // The fragment mark follows isFragment on every call, so a reused cell loses the mark when
        // the new item is not a fragment.
        if (null != FragmentSprite && null != FragmentSprite)
        {
            FragmentSprite.gameObject.SetActive(isFragment);
        }
    }

    public override void ClearContext()
    {
        EventOnDropItemClick = null;
    }

    public void SetValid(bool isValid)
    {
        gameObject.SetActive(isValid);
        IsValid = isValid;
    }

    private void OnDropItemClick(UnityEngine.GameObject go)
    {
        if (null != EventOnDropItemClick)
        {
            EventOnDropItemClick(this);
        }
    }
}
