/*
 * Implements the SDK provider contract for the PPS channel as a Unity component. Most interface
 * calls only log or do nothing. The callbacks split a colon-separated message, read its first
 * field as a status code, and report init, login, account switch or recharge results to
 * SDKManager. Recharge requests only collect player and token details from GameClient and log
 * them. Sharing is reported as failed straight away, and low-memory events are forwarded
 * unchanged.
 */
using UnityEngine;
using Quaterex.ProjectM.SDK;
using Quaterex.ProjectM.Core;
public class AndroidPPSProvider : MonoBehaviour, ISDKProvider
{
    #region interface specific
    void ISDKProvider.SwitchAccount()
    {
        Debug.Log("AndroidPPSProvider :: SwitchAccount    Java Call Login");
    }
    void ISDKProvider.LogOut()
    {

    }
    void ISDKProvider.StartInit()
    {
        Debug.Log("AndroidPPSProvider :: StartInit    Java Call Init");
    }
    void ISDKProvider.StartSDKLogin()
    {
        Debug.Log("AndroidPPSProvider :: StartSDKLogin    Java Call Login");
    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("AndroidPPSProvider::CreateGameRole   Do without");
    }
    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.Log("AndroidPPSProvider :: StartSDKRecharge    Java Call StartSDKRecharge");

        var serverName = GameClient.instance.playerContext.ServerDNName;
        var serverId = GameClient.instance.playerContext.ServerDNName;
        var roleName = GameClient.instance.playerContext.bjName;
        var roleId = GameClient.instance.playerContext.bjName;
        var token = GameClient.instance.AuthToken;
        // The auth token is treated as '|'-separated and its fourth field is taken as the user id;
        // a token with fewer than four fields throws IndexOutOfRangeException here.
        var tokens = token.Split('|');
        var useId = tokens[3];
        // The server name read from the player context is replaced by a fixed value before it is
        // logged.
        serverName = "ppsmobile_s1";
        var uId = GameClient.instance.UserUID;

        Debug.Log(string.Format("StartSDKRecharge{0}:{1}:{2}:{3}", uId, serverName, useId, needPayRMB));
    }

    string ISDKProvider.GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
    void ISDKProvider.EnterGameForum()
    {
        Debug.LogError("AndroidPPSProvider Don't Need GameForum");
    }

    void ISDKProvider.ShowSDKToolbar(bool isShow)
    {
        Debug.Log("AndroidPPSProvider::ShowSDKToolbar " + isShow);
    }
    void ISDKProvider.AntiAddictionQuery()
    {

    }
    void ISDKProvider.RealNameRegister()
    {

    }
    void ISDKProvider.SpecialiCloudProcess()
    {

    }
    void ISDKProvider.ExitGame()
    {
        Debug.Log("AndroidPPSProvider::ExitGame ");
    }
    void ISDKProvider.ShowUserCenter()
    {
    }
    string ISDKProvider.GetChannelName()
    {
        return "PPS";
    }
    void ISDKProvider.ShareToSocialNetwork()
    {
        // Sharing is reported to SDKManager as failed at once, so a caller waiting on the share
        // result gets an answer immediately.
        SDKManager.instance.OnShareToSocialNetworkEnd(false);
    }
    void ISDKProvider.OnTick()
    {

    }   
    #endregion

    #region MonoBehaiver
    void Awake()
    {
    }

    /// <summary>
    /// 暂时没用，有需求的时候再开启这个接口
    /// </summary>
    /// <param name="isShow"></param>
    void ShowSDKToolbarImpl(bool isShow)
    {
        Debug.Log("AndroidPPSProvider::ShowSDKToolbarImpl");
    }
    #endregion
    #region NCB Callback functions
    void OnInitEndPPS(string msg)
    {
        Debug.Log("AndroidPPSProvider::OnInitEndPPS");
        var aa = msg.Split(':');
        // Any first field other than "0" counts as success and reports code 0 with an empty
        // message; "0" reports -1 and passes the whole raw message on.
        if (aa[0] != "0")
        {
            SDKManager.instance.OnInitEnd(0, string.Empty);
        }
        else
        {
            Debug.Log("AndroidPPSProvider::OnInitEndPPS  SDK Login Fail");
            SDKManager.instance.OnInitEnd(-1, msg);
        }
    }
    void OnSDKLoginEndPPS(string msg)
    {
        Debug.Log("AndroidPPSProvider::OnSDKLoginEndPPS " + msg);
        var userid = string.Empty;
        var nickname = string.Empty;
        var token = string.Empty;
        var aa = msg.Split(':');
        // Status "0" is failure, "1" is success, and any other value is logged as a user cancel;
        // both non-success paths report -1 with null user data.
        if (aa[0] == "0")
        {
            SDKManager.instance.OnSDKLoginEnd(-1, null, null);
            Debug.LogError("AndroidPPSProvider::OnSDKLoginEndNCB    LoginFail " + msg);
        }
        else if (aa[0] == "1")
        {
            // Success needs at least three fields: for "1:12345:abc" SDKManager gets 0, "12345"
            // and "?userId=12345", while the token "abc" is only logged.
            userid = aa[1];
            token = aa[2];
            SDKManager.instance.OnSDKLoginEnd(0, userid, "?userId=" + userid);
            Debug.Log(string.Format("Login To Game Server :  uId:{0}    token:{1}", userid, token));
        }
        else
        {
            SDKManager.instance.OnSDKLoginEnd(-1, null, null);
            Debug.Log("AndroidPPSProvider::OnSDKLoginEndNCB  User Cancel");
        }

    }
    void OnSDKSwitchAccountPPS(string msg)
    {
        Debug.Log("AndroidPPSProvider::OnSDKSwitchAccountPPS ");
        var aa = msg.Split(':');
        // A switch first reports a failed login and only then asks SDKManager to return to login.
        SDKManager.instance.OnSDKLoginEnd(-1, null, null);
        SDKManager.instance.ReturnToLogin();
    }

    void OnSDKRechargeEndPPS(string msg)
    {
        Debug.Log("AndroidPPSProvider::OnSDKRechargeEndPPS " + msg);
        var aa = msg.Split(':');
        // Maps the first field to recharge results: "1" is Ok, "-1" is CancelByPlayer, "-2" is
        // Submitted, and anything else, including an empty message, is OthersError.
        switch (aa[0])
        {
            case "1":
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.Ok);
                Debug.Log(string.Format("OnSDKRechargeEndPPS SUCCESS "));
                break;
            case "-1":
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.CancelByPlayer);
                Debug.Log(string.Format("OnSDKRechargeEndPPS CancelByPlayer "));
                break;
            case "-2":
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.Submitted);
                Debug.Log(string.Format("OnSDKRechargeEndPPS Submitted "));
                break;
            default:
                Debug.LogError("AndroidPPSProvider::OnSDKRechargeEndPPS    RechargeFail ");
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.OthersError);
                Debug.Log(string.Format("OnSDKRechargeEndPPS OthersError "));
                break;
        }
    }
    #endregion

    #region Internal Functions
    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }
    #endregion
}
