/*
 * Shows an unlock prompt with an instance name and the number of items needed, and re-raises
 * confirm and cancel clicks as events that carry this controller. SetUnlockTip makes the prompt
 * visible and stores a confirm callback. HideUnlockTip only deactivates the object and leaves the
 * labels and callback as they were.
 */
using System;
using UnityEngine;

using Quaterex;

using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
public class GuilldUnlockTipUIController : UIControllerBase
{
    /// <summary>
    /// Set by SetUnlockTip. The confirm click only raises EventOnConfirmButtonClick, so running
    /// this action is up to that event's subscribers.
    /// </summary>
    [HideInInspector]
    public Action mConfirmAction;
    [AutoBindAttribute]
    public UIButton ConfirmButton;
    [AutoBindAttribute]
    public UIButton CancelButton;
    [AutoBindAttribute]
    public UILabel UnlockInstanceNameLabel;
    [AutoBindAttribute]
    public UILabel UnlockNeedItemCountLabel;

    public event Action<GuilldUnlockTipUIController> EventOnConfirmButtonClick;
    public event Action<GuilldUnlockTipUIController> EventOnCancelButtonClick;

    public void Awake()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += OnConfirmButtonClick;
        UIEventListener.Get(CancelButton.gameObject).onClick += OnCancelButtonClick;
    }

    public void AutoEventClearContext()
    {
        EventOnConfirmButtonClick = null;
        EventOnCancelButtonClick = null;
    }

    private void OnConfirmButtonClick(GameObject go)
    {
        if (EventOnConfirmButtonClick != null)
        {
            EventOnConfirmButtonClick(this);
        }
    }

    private void OnCancelButtonClick(GameObject go)
    {
        if (EventOnCancelButtonClick != null)
        {
            EventOnCancelButtonClick(this);
        }
    }

    public override void ClearContext()
    {
        AutoEventClearContext();

        base.ClearContext();
    }

    /// <summary>
    /// Overwrites any callback stored by an earlier call. The count is written as plain decimal
    /// text, so 3 shows as "3".
    /// </summary>
    public void SetUnlockTip(Action confirmAction, int UnlockNeedItemCount, string UnlockInstanceName)
    {
        gameObject.SetActive(true);
        mConfirmAction = confirmAction;
        UnlockInstanceNameLabel.text = UnlockInstanceName;
        UnlockNeedItemCountLabel.text = UnlockNeedItemCount.ToString();
    }

    public void HideUnlockTip()
    {
        gameObject.SetActive(false);
    }
}
