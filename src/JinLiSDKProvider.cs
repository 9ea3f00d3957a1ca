/*
 * Connects a channel SDK to SDKManager through ISDKProvider, with private callbacks ending in NCB
 * that parse delimited messages rather than key=value pairs. Init and recharge messages are split
 * on ':' and login messages on '|', and the first field decides the outcome. The interface's start
 * methods only log, and GetDeviceId returns Unity's device unique identifier. A switch-account
 * callback reports a failed login and returns the game to the login screen.
 */
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.SDK;
using UnityEngine;

public class JinLiSDKProvider : MonoBehaviour, ISDKProvider
{
    public JinLiSDKProvider()
    {
    }

    void ISDKProvider.SwitchAccount()
    {
        Debug.Log("JinLiSDKProvider :: SwitchAccount    Java Call Login");
    }

    void ISDKProvider.LogOut()
    {
    }

    void ISDKProvider.StartInit()
    {
        Debug.Log("JinLiSDKProvider :: StartInit    Java Call Init");
    }

    void ISDKProvider.StartSDKLogin()
    {
        Debug.Log("JinLiSDKProvider :: StartSDKLogin    Java Call Login");

    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("JinLiSDKProvider::CreateGameRole   Do without");
    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.Log("JinLiSDKProvider :: StartSDKRecharge    Java Call StartSDKRecharge");
    }

    string ISDKProvider.GetDeviceId()
    {
        // Uses Unity's per-device identifier, not an id from the channel SDK.
        string deviceID = SystemInfo.deviceUniqueIdentifier;
        return deviceID;
    }

    void ISDKProvider.EnterGameForum()
    {
        Debug.LogError(@"JinLiSDKProvider Don't Need GameForum");
    }

    void ISDKProvider.ShowSDKToolbar(bool isShow)
    {
        Debug.Log("JinLiSDKProvider::ShowSDKToolbar " + isShow);
    }

    void ISDKProvider.AntiAddictionQuery()
    {
    }
    void ISDKProvider.RealNameRegister()
    {
    }
    void ISDKProvider.ExitGame()
    {
        Debug.Log("JinLiSDKProvider::ExitGame ");
    }
    void ISDKProvider.ShowUserCenter()
    {
    }
    string ISDKProvider.GetChannelName()
    {
        return "AnySdk_000286";
    }

    void ISDKProvider.SpecialiCloudProcess()
    {
    }

    void ISDKProvider.OnTick()
    {
    }

    void ISDKProvider.ShareToSocialNetwork()
    {
        SDKManager.instance.OnShareToSocialNetworkEnd(false);
    }

    void Awake()
    {
    }

    private void ShowSDKToolbarImpl(bool isShow)
    {
        Debug.Log("JinLiSDKProvider::ShowSDKToolbarImpl");

    }


    /// <summary>
    /// Any first field other than '0' counts as success and reports code 0, while '0' reports -1
    /// with the full message. For '1:ok' init succeeds; a message with no ':' is compared whole.
    /// </summary>
    private void OnInitEndNCB(string msg)
    {
        Debug.Log("JinLiSDKProvider::OnInitEndNCB");
        string[] kvps = msg.Split(':');
        if (kvps[0] != "0")
        {
            SDKManager.instance.OnInitEnd(0, string.Empty);
        }
        else
        {
            Debug.Log("JinLiSDKProvider::OnInitEndNCB  SDK Login Fail");
            SDKManager.instance.OnInitEnd(-1, msg);
        }
    }

    private void OnSDKLoginEndNCB(string msg)
    {
        Debug.Log("JinLiSDKProvider::OnSDKLoginEndNCB " + msg);
        string playerId = null;
        string amigoToken = null;
        // Fields are '|'-separated: status, player id, token.
        string[] kvps = msg.Split('|');

        // Status '0' is a failure, and anything other than '0' or '1' is treated as a cancel; both
        // report -1 with a null id and param.
        if (kvps[0] == "0")
        {
            SDKManager.instance.OnSDKLoginEnd(-1, null, null);
            Debug.LogError("JinLiSDKProvider::OnSDKLoginEndNCB    LoginFail " + msg);
        }
        else if (kvps[0] == "1")
        {
            // A '1' status needs at least three fields, otherwise the indexing throws.
            playerId = kvps[1];//playerId:原Key值为player_id
            amigoToken = kvps[2];//amigoToken:原Key值为token

            // For '1|p7|tk' the param is '?token=tk&isGuest=False&playId=p7', since string.Format
            // writes the bool false as False.
            SDKManager.instance.OnSDKLoginEnd(0, playerId, string.Format("?token={0}&isGuest={1}&playId={2}", amigoToken, false, playerId));
            Debug.Log(string.Format("Login To Game Server :  playerId:{0}", playerId));
        }
        else
        {
            SDKManager.instance.OnSDKLoginEnd(-1, null, null);
            Debug.Log("JinLiSDKProvider::OnSDKLoginEndNCB  User Cancel");
        }
    }

    private void OnSDKRechargeEndNCB(string msg)
    {
        Debug.Log("JinLiSDKProvider::OnSDKRechargeEndNCB " + msg);

        string[] kvps = msg.Split(':');

        // Maps the first ':' field as follows: 1 to Ok, -1 to CancelByPlayer and -2 to Submitted.
        // Anything else, including an empty string, goes to OthersError.
        switch (kvps[0])
        {
            case "1"://成功
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.Ok);
                Debug.Log(string.Format("OnSDKRechargeEndNCB SUCCESS "));
                break;
            case "-1"://订单取消
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.CancelByPlayer);
                Debug.Log(string.Format("OnSDKRechargeEndNCB CancelByPlayer "));
                break;
            case "-2":
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.Submitted);
                Debug.Log(string.Format("OnSDKRechargeEndNCB Submitted "));
                break;
            default: //其他错误
                Debug.LogError("JinLiSDKProvider::OnSDKRechargeEndNCB    RechargeFail ");
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.OthersError);
                Debug.Log(string.Format("OnSDKRechargeEndNCB OthersError "));
                break;
        }
    }

    private void OnSDKSwitchAccountNCB(string msg)
    {
        Debug.Log("JinLiSDKProvider::OnSDKChangeAccountNCB ");

        string[] kvps = msg.Split(':');

        // Reports a failed login first, then sends the game back to the login screen.
        SDKManager.instance.OnSDKLoginEnd(-1, null, null);
        SDKManager.instance.ReturnToLogin();
    }

    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }
}
