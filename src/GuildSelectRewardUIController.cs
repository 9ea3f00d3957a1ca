/*
 * Shows a reward choice panel with three slots and close and confirm buttons. SetGuildBattleReward
 * makes the panel visible, hooks one icon-click handler into every slot and fills slots 0 to 2
 * from the list. It starts with the live confirm button hidden and its inactive counterpart shown;
 * callers then use ResetSelectState and ShowConfirmButton as the player picks. ClearContext clears
 * this panel's events and each slot's events, which is what unhooks the icon handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Quaterex;

using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
public class GuildSelectRewardUIController : UIControllerBase
{
    [AutoBindAttribute]
    public UIButton CloseButton;
    [AutoBindAttribute]
    public UIButton ConfirmButton;
    [AutoBindAttribute]
    public GameObject ConfirmNonactivatedButton;
    [AutoBindAttribute]
    public GuildSelectRewardItemUIController Item01;
    [AutoBindAttribute]
    public GuildSelectRewardItemUIController Item02;
    [AutoBindAttribute]
    public GuildSelectRewardItemUIController Item03;

    public event Action<GuildSelectRewardUIController> EventOnCloseButtonClick;
    public event Action<GuildSelectRewardUIController> EventOnConfirmButtonClick;

    public void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        UIEventListener.Get(ConfirmButton.gameObject).onClick += OnConfirmButtonClick;
    }

    public void AutoEventClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnConfirmButtonClick = null;
    }

    private void OnCloseButtonClick(GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick(this);
        }
    }

    private void OnConfirmButtonClick(GameObject go)
    {
        if (EventOnConfirmButtonClick != null)
        {
            EventOnConfirmButtonClick(this);
        }
    }

    /// <summary>
    /// Each slot's ClearContext sets its EventOnIconClick to null, removing the handler that
    /// SetGuildBattleReward added.
    /// </summary>
    public override void ClearContext()
    {
        AutoEventClearContext();
        Item01.ClearContext();
        Item02.ClearContext();
        Item03.ClearContext();
        base.ClearContext();
    }

    /// <summary>
    /// passRewardList needs at least three entries, because indices 0, 1 and 2 are read directly.
    /// The handler is added with +=, so it stays subscribed until ClearContext runs, and each
    /// further call adds it once more, which makes it fire once per subscription on every click.
    /// </summary>
    public GuildSelectRewardItemUIController SetGuildBattleReward(string instanceName, List<ProDropItemInfo> passRewardList,Dictionary<string, SpriteInfo> _spriteDict, Action<GuildSelectRewardItemUIController> IconClickAction)
    {
        gameObject.SetActive(true);
        Item01.EventOnIconClick += IconClickAction;
        Item02.EventOnIconClick += IconClickAction;
        Item03.EventOnIconClick += IconClickAction;

        Item01.SetRewardItem(0, passRewardList[0], _spriteDict);
        Item02.SetRewardItem(1, passRewardList[1], _spriteDict);
        Item03.SetRewardItem(2, passRewardList[2], _spriteDict);
        ShowConfirmButton(false);
        return Item01;
    }

    /// <summary>
    /// Turns the highlight off on all three slots.
    /// </summary>
    public void ResetSelectState()
    {
        Item01.SetSelectState(false);
        Item02.SetSelectState(false);
        Item03.SetSelectState(false);
    }

    /// <summary>
    /// Keeps exactly one of the two confirm objects visible: true shows the live ConfirmButton, and
    /// false shows ConfirmNonactivatedButton.
    /// </summary>
    internal void ShowConfirmButton(bool isShow)
    {
        ConfirmButton.gameObject.SetActive(isShow);
        ConfirmNonactivatedButton.gameObject.SetActive(!isShow);
    }

    internal void ShowOrHideReward(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
