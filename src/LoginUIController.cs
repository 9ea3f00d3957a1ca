/*
 * Drives the login screen as a set of panels, of which SwitchMode shows one at a time, keyed by
 * name in a dictionary built in Awake. The version and tips lines and the user terms dialog sit
 * outside that switch. Each button's click becomes one of the public events, and the caller
 * answers by calling setters that fill labels, inputs and the progress bar. Server rows are cloned
 * from a hidden template by UpdateServerList. Every row, including the two fixed last-login rows,
 * reports clicks through OnServerItemClick to EventOnServerItemButtonClick. Awake must run before
 * SwitchMode, since the dictionary is null until then.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The login screen: one panel per mode (messages, update, server choice, account input, register,
/// server list), the user terms dialog above them, and the version and tips lines.
/// </summary>
public class LoginUIController : UIControllerBase
{
    /// <summary>
    /// Panel roots that SwitchMode shows one at a time; each appears once in _modeRoots, under the
    /// mode name a caller passes.
    /// </summary>
    [AutoBind]
    public GameObject LoginMsgRoot;
    [AutoBind]
    public GameObject ReconnectMsgRoot;
    [AutoBind]
    public GameObject UpdateConfirmMsgRoot;
    [AutoBind]
    public GameObject RedownloadMsgRoot;
    [AutoBind]
    public GameObject UpdateingRoot;
    [AutoBind]
    public GameObject WaitForLoginRoot;
    [AutoBind]
    public GameObject ServerAnnouncementRoot;
    [AutoBind]
    public GameObject LoginInputRoot;
    [AutoBind]
    public GameObject RegisterRoot;
    [AutoBind]
    public GameObject ServerListRoot;

    /// <summary>
    /// The version and tips labels are not in _modeRoots, so they keep their state whatever mode is
    /// shown.
    /// </summary>
    [AutoBind]
    public UILabel VersionLabel;
    [AutoBind]
    public UILabel LoginTipsLabel;

    [AutoBind("LoginMsgRoot/LoginMsgLabel")]
    public UILabel LoginMsgLabel;

    [AutoBind("ReconnectMsgRoot/ReconnectMsgLabel")]
    public UILabel ReconnectMsgLabel;
    [AutoBind("ReconnectMsgRoot/ReconnectButton")]
    public UIButton ReconnectButton;

    [AutoBind("UpdateConfirmMsgRoot/UpdateSizeLabel")]
    public UILabel UpdateSizeLabel;
    [AutoBind("UpdateConfirmMsgRoot/UpdateMsgConfirmButton")]
    public UIButton UpdateMsgConfirmButton;
    [AutoBind("UpdateConfirmMsgRoot/UpdateMsgCancelButton")]
    public UIButton UpdateMsgCancelButton;

    [AutoBind("RedownloadMsgRoot/RedownloadConfirmButton")]
    public UIButton RedownloadConfirmButton;

    [AutoBind("UpdateingRoot/UpdateMsgLabel")]
    public UILabel UpdateMsgLabel;
    [AutoBind("UpdateingRoot/UpdateProgressBar")]
    public UIProgressBar UpdateProgressBar;
    [AutoBind("UpdateingRoot/UpdateSpeedLabel")]
    public UILabel UpdateSpeedLabel;

    [AutoBind("WaitForLoginRoot/ServerNameLabel")]
    public UILabel ServerNameLabel;
    [AutoBind("WaitForLoginRoot/SelectServerButton")]
    public UIButton SelectServerButton;
    [AutoBind("WaitForLoginRoot/EnterGameButton")]
    public UIButton EnterGameButton;
    [AutoBind("WaitForLoginRoot/AccountNameButton")]
    public UIButton AccountNameButton;
    [AutoBind("WaitForLoginRoot/AccountNameButton/AccountNameLabel")]
    public UILabel AccountNameLabel;
    [AutoBind("WaitForLoginRoot/RegisterButton")]
    public UIButton RegisterButton;
    [AutoBind("WaitForLoginRoot/TouristLoginButton")]
    public UIButton TouristLoginButton;
    [AutoBind("WaitForLoginRoot/Baidu91EventButton")]
    public UIButton Baidu91EventButton;

    [AutoBind("ServerAnnouncementRoot/ServerAnnouncementTitleLabel")]
    public UILabel ServerAnnouncementTitleLabel;
    [AutoBind("ServerAnnouncementRoot/ServerAnnouncementLabel")]
    public UILabel ServerAnnouncementLabel;
    [AutoBind("ServerAnnouncementRoot/ServerAnnoucementConfirmButton")]
    public UIButton ServerAnnoucementConfirmButton;

    [AutoBind("LoginInputRoot/AccountInput")]
    public UIInput AccountInput;
    [AutoBind("LoginInputRoot/PasswardInput")]
    public UIInput PasswardInput;
    [AutoBind("LoginInputRoot/LoginInputLoginButton")]
    public UIButton LoginInputLoginButton;
    [AutoBind("LoginInputRoot/LoginInputCloseButton")]
    public UIButton LoginInputCloseButton;
    [AutoBind("LoginInputRoot/LoginInputRegisterButton")]
    public UIButton LoginInputRegisterButton;

    [AutoBind("RegisterRoot/RegisterCloseButton")]
    public UIButton RegisterCloseButton;
    [AutoBind("RegisterRoot/RegisterAndLoginButton")]
    public UIButton RegisterAndLoginButton;

    [AutoBind("ServerListRoot/SeverListCloseButton")]
    public UIButton SeverListCloseButton;
    /// <summary>
    /// The two last-login rows are fixed in the layout, subscribed once in Awake and reused by
    /// every UpdateServerList, which only shows, hides or refills them.
    /// </summary>
    [AutoBind("ServerListRoot/LastLoginServerItem")]
    public LoginServerListItemUIController LastLoginServerItem;
    [AutoBind("ServerListRoot/LastLoginServerItemSecond")]
    public LoginServerListItemUIController LastLoginServerItemSecond;
    [AutoBind("ServerListRoot/ServerListGrid")]
    public UIGrid ServerListGrid;
    /// <summary>
    /// Template that list rows are cloned from; it is kept hidden except for the moment
    /// UpdateServerList clones it.
    /// </summary>
    [AutoBind("ServerListRoot/ServerListGrid/ServerListItemSource")]
    public LoginServerListItemUIController ServerListItemSource;

    /// <summary>
    /// The dialog is not in _modeRoots, so SwitchMode never hides it; it starts hidden from Awake
    /// and is otherwise shown and hidden only by ShowUserTermsDialog and HideUserTermsDialog.
    /// </summary>
    [AutoBind]
    public GameObject UserTermsDialog;
    [AutoBind("UserTermsDialog/UserTermsNoMoreToggle")]
    public UIToggle UserTermsNoMoreToggle;
    [AutoBind("UserTermsDialog/UserTermsAgreeButton")]
    public UIButton UserTermsAgreeButton;
    [AutoBind("UserTermsDialog/UserTermsDisagreeButton")]
    public UIButton UserTermsDisagreeButton;

    /// <summary>
    /// Each event is raised by the click of the button it names; a listener hears nothing once
    /// ClearContext has set the event to null.
    /// </summary>
    public event Action EventOnReconnectButtonClick;
    public event Action EventOnEnterGameButtonClick;
    public event Action EventOnRegisterButtonClick;
    public event Action EventOnTouristLoginButtonClick;
    public event Action EventOnSelectServerButtonClick;
    /// <summary>
    /// Carries the clicked row, whether one of the two last-login rows or a row cloned into the
    /// grid; the row's mServerListItem holds the server it shows.
    /// </summary>
    public event Action<LoginServerListItemUIController> EventOnServerItemButtonClick;
    public event Action EventOnAccountNameButtonClick;
    public event Action EventOnSeverListCloseButtonClick;
    public event Action EventOnLoginInputCloseButtonClick;
    public event Action EventOnLoginInputLoginButtonClick;
    public event Action EventOnLoginInputRegisterButtonClick;
    public event Action EventOnRegisterCloseButtonClick;
    public event Action EventOnRegisterAndLoginButtonClick;
    public event Action EventOnUpdateMsgCancelButtonClick;
    public event Action EventOnUpdateMsgConfirmButtonClick;
    public event Action EventOnRedownloadCorfirmButtonClick;
    public event Action EventOnServerAnnoucementConfirmButtonClick;
    public event Action EventOnUserTermsAgreeButtonClick;
    public event Action EventOnUserTermsDisagreeButtonClick;

    /// <summary>
    /// Mode name to panel root, filled in Awake; keys are compared exactly, so a name differing
    /// only in case matches no panel.
    /// </summary>
    private Dictionary<string, GameObject> _modeRoots;
    /// <summary>
    /// Rows cloned by UpdateServerList, which alone creates and destroys them; the template and the
    /// last-login rows are never in it.
    /// </summary>
    private List<LoginServerListItemUIController> _serverItems = new List<LoginServerListItemUIController>();

    public bool IsUserTermsNoMore
    {
        // Reads the toggle at the time of the call, so it reflects what the player has ticked in
        // the open dialog.
        get { return UserTermsNoMoreToggle.value; }
    }

    void Awake()
    {
        // A root left out of this table is never shown or hidden by SwitchMode.
        _modeRoots = new Dictionary<string, GameObject>
        {
            { "LoginMsg", LoginMsgRoot }, { "ReconnectMsg", ReconnectMsgRoot }, { "UpdateConfirmMsg", UpdateConfirmMsgRoot },
            { "RedownloadMsg", RedownloadMsgRoot }, { "Updateing", UpdateingRoot }, { "WaitForLogin", WaitForLoginRoot },
            { "ServerAnnouncement", ServerAnnouncementRoot }, { "LoginInput", LoginInputRoot }, { "Register", RegisterRoot },
            { "ServerList", ServerListRoot },
        };
        // Each call gets a function that reads the event field itself rather than a copy of its
        // value, so the function returns whatever is subscribed at the moment it runs, including
        // listeners added after Awake.
        OnClick(ReconnectButton, () => EventOnReconnectButtonClick);
        OnClick(EnterGameButton, () => EventOnEnterGameButtonClick);
        OnClick(RegisterButton, () => EventOnRegisterButtonClick);
        OnClick(TouristLoginButton, () => EventOnTouristLoginButtonClick);
        OnClick(SelectServerButton, () => EventOnSelectServerButtonClick);
        OnClick(AccountNameButton, () => EventOnAccountNameButtonClick);
        OnClick(SeverListCloseButton, () => EventOnSeverListCloseButtonClick);
        OnClick(LoginInputCloseButton, () => EventOnLoginInputCloseButtonClick);
        OnClick(LoginInputLoginButton, () => EventOnLoginInputLoginButtonClick);
        OnClick(LoginInputRegisterButton, () => EventOnLoginInputRegisterButtonClick);
        OnClick(RegisterCloseButton, () => EventOnRegisterCloseButtonClick);
        OnClick(RegisterAndLoginButton, () => EventOnRegisterAndLoginButtonClick);
        OnClick(UpdateMsgCancelButton, () => EventOnUpdateMsgCancelButtonClick);
        OnClick(UpdateMsgConfirmButton, () => EventOnUpdateMsgConfirmButtonClick);
        OnClick(RedownloadConfirmButton, () => EventOnRedownloadCorfirmButtonClick);
        OnClick(ServerAnnoucementConfirmButton, () => EventOnServerAnnoucementConfirmButtonClick);
        OnClick(UserTermsAgreeButton, () => EventOnUserTermsAgreeButtonClick);
        OnClick(UserTermsDisagreeButton, () => EventOnUserTermsDisagreeButtonClick);
        // The last-login rows exist from the start, so they are hooked here once; rows cloned
        // later are hooked in UpdateServerList.
        LastLoginServerItem.EventOnServerItemClick += OnServerItemClick;
        LastLoginServerItemSecond.EventOnServerItemClick += OnServerItemClick;
        // Hidden so the template itself never shows as a server row in the grid.
        ServerListItemSource.gameObject.SetActive(false);
        UserTermsDialog.SetActive(false);
        // The screen opens on the message panel with every other panel hidden.
        SwitchMode("LoginMsg");
    }

    public override void ClearContext()
    {
        // Only this controller's events are cleared; rows stay subscribed to OnServerItemClick,
        // which then finds no listener and does nothing.
        EventOnReconnectButtonClick = null;
        EventOnEnterGameButtonClick = null;
        EventOnRegisterButtonClick = null;
        EventOnTouristLoginButtonClick = null;
        EventOnSelectServerButtonClick = null;
        EventOnServerItemButtonClick = null;
        EventOnAccountNameButtonClick = null;
        EventOnSeverListCloseButtonClick = null;
        EventOnLoginInputCloseButtonClick = null;
        EventOnLoginInputLoginButtonClick = null;
        EventOnLoginInputRegisterButtonClick = null;
        EventOnRegisterCloseButtonClick = null;
        EventOnRegisterAndLoginButtonClick = null;
        EventOnUpdateMsgCancelButtonClick = null;
        EventOnUpdateMsgConfirmButtonClick = null;
        EventOnRedownloadCorfirmButtonClick = null;
        EventOnServerAnnoucementConfirmButtonClick = null;
        EventOnUserTermsAgreeButtonClick = null;
        EventOnUserTermsDisagreeButtonClick = null;
    }

    /// <summary>Shows the panel of the mode and hides the others; an unknown mode hides them all.</summary>
    public void SwitchMode(string mode)
    {
        // Every root is set on each call, so the result does not depend on which mode was shown
        // before; e.g. SwitchMode("ServerList") activates ServerListRoot and deactivates the other
        // nine.
        foreach (var pair in _modeRoots)
        {
            pair.Value.SetActive(pair.Key == mode);
        }
    }

    public void SetVersion(int versionSeq)
    {
        VersionLabel.text = versionSeq.ToString();
    }

    public void SetLoginTips(string tips)
    {
        LoginTipsLabel.text = tips;
    }

    public void SetLoginMsg(string msg)
    {
        LoginMsgLabel.text = msg;
    }

    public void SetReconnectMsg(string msg)
    {
        ReconnectMsgLabel.text = msg;
    }

    public void SetUpdateMsg(string msg)
    {
        UpdateMsgLabel.text = msg;
    }

    /// <summary>The size in MB with two decimals: 1572864 bytes show as "1.50MB".</summary>
    public void SetUpdateSize(long bytes)
    {
        // 1048576 is the number of bytes in a megabyte (1024 × 1024); an update of 0 bytes shows
        // "0.00MB", and the decimal separator follows the current culture.
        UpdateSizeLabel.text = string.Format("{0:F2}MB", bytes / 1048576.0);
    }

    public void SetUpdateProcess(float value)
    {
        UpdateProgressBar.value = value;
    }

    /// <summary>Bytes per second shown in KB/s.</summary>
    public void SetUpdateSpeed(float bytesPerSecond)
    {
        // Rounded to whole kilobytes per second: 3072 bytes per second shows as "3KB/s".
        UpdateSpeedLabel.text = string.Format("{0:F0}KB/s", bytesPerSecond / 1024f);
    }

    public void SetLoginServerName(string serverName)
    {
        ServerNameLabel.text = serverName;
    }

    /// <summary>No account yet: the register button takes the account name button's place.</summary>
    public void SetRegisterButtonActive()
    {
        // The two buttons are kept mutually exclusive here and in SetLoginAccountName.
        RegisterButton.gameObject.SetActive(true);
        AccountNameButton.gameObject.SetActive(false);
    }

    public void SetLoginAccountName(string accountName)
    {
        // Hides the register button first so only the account name button remains, then shows the
        // name on it.
        RegisterButton.gameObject.SetActive(false);
        AccountNameButton.gameObject.SetActive(true);
        AccountNameLabel.text = accountName;
    }

    public void HideAccountNameButton()
    {
        AccountNameButton.gameObject.SetActive(false);
    }

    public void ShowTouristLoginButton(bool show)
    {
        TouristLoginButton.gameObject.SetActive(show);
    }

    public void ShowBaidu91EventButton(bool show)
    {
        Baidu91EventButton.gameObject.SetActive(show);
    }

    public void ShowUserTermsDialog()
    {
        UserTermsDialog.SetActive(true);
    }

    public void HideUserTermsDialog()
    {
        UserTermsDialog.SetActive(false);
    }

    /// <summary>The server's own announcement first, then the one common to all servers.</summary>
    public void SetServerAnnouncement(ServerListItem server, string commonAnnouncement)
    {
        // The server must not be null, as its name and announcement are read directly.
        ServerAnnouncementTitleLabel.text = server.ServerName;
        var parts = new List<string>();
        // Empty or null parts are skipped, so no blank line appears: with only a common text "B"
        // the label reads "B", with "A" and "B" it reads them on two lines, and with neither it is
        // empty.
        if (!string.IsNullOrEmpty(server.Announcement))
        {
            parts.Add(server.Announcement);
        }
        if (!string.IsNullOrEmpty(commonAnnouncement))
        {
            parts.Add(commonAnnouncement);
        }
        ServerAnnouncementLabel.text = string.Join("\n", parts.ToArray());
    }

    public void SetAccountInput(string account)
    {
        // A null account clears the field instead of passing null to the input.
        AccountInput.value = account ?? string.Empty;
    }

    public void SetPasswardInput(string password)
    {
        PasswardInput.value = password ?? string.Empty;
    }

    public string GetAccountInput()
    {
        return AccountInput.value;
    }

    public string GetPasswardInput()
    {
        return PasswardInput.value;
    }

    /// <summary>The last two servers logged into (hidden when unknown), then one row per listed server.</summary>
    public void UpdateServerList(ServerListItem lastLoginServer, ServerListItem lastLoginServerSecond, List<ServerListItem> servers)
    {
        // The fixed rows are refreshed before the grid, and a null server hides its row.
        SetLastServerItem(LastLoginServerItem, lastLoginServer);
        SetLastServerItem(LastLoginServerItemSecond, lastLoginServerSecond);

        // Earlier rows are destroyed and forgotten so each call rebuilds the grid from scratch;
        // their click subscriptions go with them.
        foreach (var item in _serverItems)
        {
            Destroy(item.gameObject);
        }
        _serverItems.Clear();
        // The template is activated only while cloning, so each copy starts active and its own
        // Awake hooks its button; it is hidden again right after.
        ServerListItemSource.gameObject.SetActive(true);
        foreach (var server in servers)
        {
            var go = NGUITools.AddChild(ServerListGrid.gameObject, ServerListItemSource.gameObject);
            // Names each row after its server, e.g. ServerId 12 gives "ServerItem12".
            go.name = "ServerItem" + server.ServerId;
            var item = go.GetComponent<LoginServerListItemUIController>();
            item.SetServerListItem(server);
            item.EventOnServerItemClick += OnServerItemClick;
            _serverItems.Add(item);
        }
        ServerListItemSource.gameObject.SetActive(false);
        // Lays the new rows out in grid order, which is the order of the servers list; an empty
        // list leaves an empty grid.
        ServerListGrid.Reposition();
    }

    private void SetLastServerItem(LoginServerListItemUIController item, ServerListItem server)
    {
        // A null server hides the fixed row and leaves its old contents untouched, since
        // SetServerListItem is skipped.
        item.gameObject.SetActive(server != null);
        if (server != null)
        {
            item.SetServerListItem(server);
        }
    }

    private void OnServerItemClick(LoginServerListItemUIController item)
    {
        // Passes on the row itself, not the server, so the listener can read both the row and its
        // mServerListItem.
        if (EventOnServerItemButtonClick != null)
        {
            EventOnServerItemButtonClick(item);
        }
    }
}
