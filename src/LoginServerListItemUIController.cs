using System;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// One server of the login screen's server list: its name and state; a click hands the row to the
/// listener.
/// </summary>
public class LoginServerListItemUIController : UIControllerBase
{
    [AutoBind]
    public UIButton ServerItemButton;
    [AutoBind]
    public UILabel ServerNameLabel;
    [AutoBind]
    public UISprite ServerStateSprite;

    [HideInInspector]
    public ServerListItem mServerListItem;

    public event Action<LoginServerListItemUIController> EventOnServerItemClick;

    void Awake()
    {
        UIEventListener.Get(ServerItemButton.gameObject).onClick += OnServerItemClick;
    }

    public override void ClearContext()
    {
        EventOnServerItemClick = null;
    }

    /// <summary>The state shows as the sprite named after it, e.g. "ServerState_OpenedNew".</summary>
    public void SetServerListItem(ServerListItem server)
    {
        mServerListItem = server;
        ServerNameLabel.text = server.ServerName;
        ServerStateSprite.spriteName = "ServerState_" + server.State;
    }

    private void OnServerItemClick(GameObject go)
    {
        if (EventOnServerItemClick != null)
        {
            EventOnServerItemClick(this);
        }
    }
}
