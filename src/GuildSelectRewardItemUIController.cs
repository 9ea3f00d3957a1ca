/*
 * Displays one selectable reward slot. SetRewardItem fills the icon, count and slot index from a
 * drop item, and SetSelectState toggles its highlight. Clicks on the confirm button or the icon
 * are re-raised as events that carry this controller, so handlers can read mIndex and
 * mProDropItemInfo from the sender. ClearContext drops all event subscribers before the base
 * cleanup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Quaterex;

using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
public class GuildSelectRewardItemUIController : UIControllerBase
{
    /// <summary>
    /// Holds the drop item last passed to SetRewardItem; click handlers read it through the
    /// controller they receive.
    /// </summary>
    [HideInInspector]
    public ProDropItemInfo mProDropItemInfo;
    [HideInInspector]
    public int mIndex;
    [AutoBindAttribute]
    public UIButton ItemConfirmButton;
    [AutoBindAttribute]
    public UISprite Icon;
    [AutoBindAttribute]
    public UISprite SelectImg;
    [AutoBindAttribute]
    public UILabel Count;

    public event Action<GuildSelectRewardItemUIController> EventOnItemConfirmButtonClick;
    public event Action<GuildSelectRewardItemUIController> EventOnIconClick;

    /// <summary>
    /// Routes both widgets' clicks into the private handlers, which forward them to this
    /// controller's events and do nothing when no one is subscribed.
    /// </summary>
    public void Awake()
    {
        UIEventListener.Get(ItemConfirmButton.gameObject).onClick += OnItemConfirmButtonClick;
        UIEventListener.Get(Icon.gameObject).onClick += OnIconClick;
    }

    public void AutoEventClearContext()
    {
        EventOnItemConfirmButtonClick = null;
        EventOnIconClick = null;
    }

    private void OnItemConfirmButtonClick(GameObject go)
    {
        if (EventOnItemConfirmButtonClick != null)
        {
            EventOnItemConfirmButtonClick(this);
        }
    }

    private void OnIconClick(GameObject go)
    {
        if (EventOnIconClick != null)
        {
            EventOnIconClick(this);
        }
    }

    public override void ClearContext()
    {
        AutoEventClearContext();

        base.ClearContext();
    }

    /// <summary>
    /// Each call turns the highlight off, so after refilling a slot its selection must be set again
    /// with SetSelectState.
    /// </summary>
    public void SetRewardItem(int index, ProDropItemInfo dropItemInfo, Dictionary<string, SpriteInfo> _spriteDict)
    {
        mIndex = index;
        mProDropItemInfo = dropItemInfo;
        SelectImg.gameObject.SetActive(false);
        string containerName = null;
        string itemTypeName = null;
        string itemIDName = null;
        bool isGetDetailSuccess = false;
        // Only containerName is used below, as the key into _spriteDict; the other outputs and the
        // success flag are not read.
        PlayerContext.GetDetailFromDropItemInfo(dropItemInfo, out containerName, out itemTypeName, out itemIDName, ref isGetDetailSuccess);
        // When the dictionary has no entry for the key, the icon keeps whatever atlas and sprite
        // it already showed.
        if (_spriteDict.ContainsKey(containerName))
        {
            Icon.GetComponent<UISprite>().atlas = _spriteDict[containerName].atlas;
            Icon.GetComponent<UISprite>().spriteName = _spriteDict[containerName].spriteName;
        }
        // The label shows the raw quantity, so a Num of 5 displays as "5".
        Count.text = mProDropItemInfo.Num.ToString();
    }

    public void SetSelectState(bool isSelect)
    {
        SelectImg.gameObject.SetActive(isSelect);
    }
}
