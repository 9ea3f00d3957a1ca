/*
 * Builds the mail box from the player's mail list: UpdateMailListUI clears its rows and clones one
 * per mail from a hidden template, unread mails first and higher instance ids first within each
 * group. Its close and collect-all buttons only raise events, and ShowMailListUI shows or hides
 * the whole panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The mail box: one row per mail of the player (unread first, then the newest), a button that
/// collects every attachment, and close.
/// </summary>
public class MailListUIController : UIControllerBase
{
    [AutoBind]
    public GameObject MailListRoot;
    [AutoBind("MailListRoot/ButtonClose")]
    public UIButton ButtonClose;
    [AutoBind("MailListRoot/ButtonGetAllMail")]
    public UIButton ButtonGetAllMail;
    [AutoBind("MailListRoot/NoMailLabel")]
    public UILabel NoMailLabel;
    [AutoBind("MailListRoot/MailGrid")]
    public UIGrid MailGrid;
    [AutoBind("MailListRoot/MailGrid/MailListItemSource")]
    public MailListItemController MailListItemSource;

    public event Action EventOnButtonCloseClick;
    public event Action EventOnButtonGetAllMailClick;

    [HideInInspector]
    public List<MailListItemController> itemList = new List<MailListItemController>();

    void Awake()
    {
        UIEventListener.Get(ButtonClose.gameObject).onClick += OnButtonCloseClick;
        UIEventListener.Get(ButtonGetAllMail.gameObject).onClick += OnButtonGetAllMailClick;
        // Hidden so the template never shows as a mail row.
        MailListItemSource.gameObject.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnButtonCloseClick = null;
        EventOnButtonGetAllMailClick = null;
    }

    public void ShowMailListUI(bool show)
    {
        MailListRoot.SetActive(show);
    }

    /// <summary>Rebuilds the rows from the player's mails, so earlier rows and their handlers go.</summary>
    public void UpdateMailListUI()
    {
        // Destroys the old rows and empties the list before cloning, so rows never pile up between
        // calls.
        foreach (var item in itemList)
        {
            Destroy(item.gameObject);
        }
        itemList.Clear();
        // OrderBy on a bool puts false before true, so unread mails come first; e.g. unread 5,
        // read 9 and unread 7 come out as 7, 5, 9.
        var mails = GameClient.instance.playerContext.MailBriefInfoDic.Values
            .OrderBy(m => m.IsRead).ThenByDescending(m => m.InstanceId);
        foreach (ProMailBriefInfo mail in mails)
        {
            GameObject go = NGUITools.AddChild(MailGrid.gameObject, MailListItemSource.gameObject);
            go.name = "Mail" + mail.InstanceId;
            // Copies of the hidden template start inactive, so each is switched on.
            go.SetActive(true);
            var item = go.GetComponent<MailListItemController>();
            item.SetMailInfo(mail);
            itemList.Add(item);
        }
        // The empty-box label shows only when no row was made.
        NoMailLabel.gameObject.SetActive(itemList.Count == 0);
        MailGrid.Reposition();
    }

    private void OnButtonCloseClick(GameObject go)
    {
        if (EventOnButtonCloseClick != null)
        {
            EventOnButtonCloseClick();
        }
    }

    private void OnButtonGetAllMailClick(GameObject go)
    {
        if (EventOnButtonGetAllMailClick != null)
        {
            EventOnButtonGetAllMailClick();
        }
    }
}
