/*
 * Shows a confirmation popup for guild member actions and reports the answer through two events.
 * The member overload of ShowTip picks one prompt from the target's title, remembers the member
 * controller and a dismiss flag, and shows the member's name. The parameterless overload shows the
 * guild-dissolve prompt with the dismiss flag set. Confirm passes the remembered controller and
 * flag to EventOnConfirmButtonClick, and cancel raises EventOnCancelButtonClick.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using System;
using UnityEngine;

public class GuildTipUIController : UIControllerBase
{

    /// <summary>
    /// The parameterless ShowTip leaves this unchanged, so a confirm then passes whichever member
    /// an earlier ShowTip stored, or null if none did.
    /// </summary>
    private GuildMemberDetailInfoUIController mGuildMemberDetailInfoUIController;

    /// <summary>
    /// Reset by every ShowTip call and handed to confirm listeners as the second argument.
    /// </summary>
    private bool mIsDismiss;

    //Button
    [AutoBind]
    public UIButton ConfirmButton;
    [AutoBind]
    public UIButton CancelButton;

    /// <summary>
    /// 退出
    /// </summary>
    [AutoBind]
    public GameObject ExitLabel;

    /// <summary>
    /// 解散
    /// </summary>
    [AutoBind]
    public GameObject DissolveLabel;

    /// <summary>
    /// 晋升
    /// </summary>
    [AutoBind]
    public GameObject PromotionUIRoot;
    [AutoBind]
    public GameObject ToCEO;

    [AutoBind]
    public GameObject ToVP;

    [AutoBind]
    public GameObject ToStaff;

    [AutoBind]
    public UILabel NameLabel;

    [HideInInspector]
    public event Action<GuildMemberDetailInfoUIController, bool> EventOnConfirmButtonClick;
    [HideInInspector]
    public event Action EventOnCancelButtonClick;

    public void Awake()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += OnConfirmButtonClick;
        UIEventListener.Get(CancelButton.gameObject).onClick += OnCancelButtonClick;
    }

    /// <summary>
    /// Master, vice master and member each get their own prompt, and any other title falls to the
    /// staff prompt. HideAll runs inside each branch before its labels are shown.
    /// </summary>
    internal void ShowTip(GuildTitle guildTitle, GuildMemberDetailInfoUIController ctrl, bool isDismiss = false)
    {
        this.gameObject.SetActive(true);
        mIsDismiss = isDismiss;
        switch (guildTitle)
        {
            case GuildTitle.GuildMaster: ShowCEO(); break;
            case GuildTitle.ViceGuildMaster: ShowVP(); break;
            case GuildTitle.Member: ShowBFire(); break;
            default: ShowStaff(); break;
        }
        mGuildMemberDetailInfoUIController = ctrl;
        // Has to come after the switch, since HideAll in every branch also hides the name label.
        SetMemberName(mGuildMemberDetailInfoUIController);
    }

    //解散帮派
    internal void ShowTip()
    {
        this.gameObject.SetActive(true);
        HideAll();
        DissolveLabel.gameObject.SetActive(true);
        mIsDismiss = true;
    }

    private void SetMemberName(GuildMemberDetailInfoUIController mGuildMemberDetailInfoUIController)
    {
        NameLabel.gameObject.SetActive(true);
        NameLabel.text = mGuildMemberDetailInfoUIController.proGuildMemberInfo.Name;
    }

    internal void Hide()
    {
        this.gameObject.SetActive(false);
    }

    private void ShowBFire()
    {
        HideAll();
        PromotionUIRoot.SetActive(true);
        ExitLabel.SetActive(true);
    }

    private void ShowStaff()
    {
        HideAll();
        PromotionUIRoot.SetActive(true);
        ToStaff.SetActive(true);
    }

    private void ShowVP()
    {
        HideAll();
        PromotionUIRoot.SetActive(true);
        ToVP.SetActive(true);
    }

    private void ShowCEO()
    {
        HideAll();
        PromotionUIRoot.SetActive(true);
        ToCEO.SetActive(true);
    }

    /// <summary>
    /// Resets every prompt element, the name label included, so each Show method starts from a
    /// blank popup.
    /// </summary>
    private void HideAll()
    {
        ExitLabel.SetActive(false);
        DissolveLabel.SetActive(false);
        PromotionUIRoot.SetActive(false);
        ToCEO.SetActive(false);
        ToVP.SetActive(false);
        ToStaff.SetActive(false);
        NameLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the outside listeners are dropped; the button handlers added in Awake stay.
    /// </summary>
    public override void ClearContext()
    {
        EventOnConfirmButtonClick = null;
        EventOnCancelButtonClick = null;
        base.ClearContext();
    }

    private void OnConfirmButtonClick(GameObject go)
    {
        if (EventOnConfirmButtonClick != null)
        {
            EventOnConfirmButtonClick(mGuildMemberDetailInfoUIController, mIsDismiss);
        }
    }

    private void OnCancelButtonClick(GameObject go)
    {
        if (EventOnCancelButtonClick != null)
        {
            EventOnCancelButtonClick();
        }
    }
}
