using System;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// One mail row: its title (from the MailInfo row), read or unread, with or without an attachment; a click
/// hands the row over.
/// </summary>
public class MailListItemController : UIControllerBase
{
    [AutoBind]
    public UIButton MailButton;
    [AutoBind]
    public UILabel MailTitleLabel;
    [AutoBind]
    public UISprite MailStateSprite;
    [AutoBind]
    public GameObject AttachmentIcon;

    public event Action<MailListItemController> EventOnMailListItemClick;

    public ulong MailInstanceId { get; private set; }

    void Awake()
    {
        UIEventListener.Get(MailButton.gameObject).onClick += OnMailButtonClick;
    }

    public override void ClearContext()
    {
        EventOnMailListItemClick = null;
    }

    public void SetMailInfo(ProMailBriefInfo mail)
    {
        MailInstanceId = mail.InstanceId;
        MailTitleLabel.text = LogicDataHelper.ConfigDataLoader.GetMailInfo(mail.ConfigId).Title;
        MailStateSprite.spriteName = mail.IsRead ? "MailOpened" : "MailClosed";
        AttachmentIcon.SetActive(mail.IsAttach);
    }

    private void OnMailButtonClick(GameObject go)
    {
        if (EventOnMailListItemClick != null)
        {
            EventOnMailListItemClick(this);
        }
    }
}
