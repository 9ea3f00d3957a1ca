/*
 * Connects a channel SDK to SDKManager through ISDKProvider and private callbacks that parse
 * '&'-separated key=value messages. StartInit reports success at once, and login results are
 * turned into a '?code=' query for SDKManager. Recharge codes are cast to SDKRechargeRet. A
 * switch-account message sends the game back to login and starts a new SDK login. Several
 * interface members only log or have empty bodies.
 */
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.SDK;
using UnityEngine;

public class KupaiAndroidProvider : MonoBehaviour, ISDKProvider
{
    public KupaiAndroidProvider()
    {
    }

    void ISDKProvider.SwitchAccount()
    {
        Debug.Log("KupaiAndroidProvider :: SwitchAccount    Java Call Login");
    }

    void ISDKProvider.LogOut()
    {

    }

    void ISDKProvider.StartInit()
    {
        Debug.Log("KupaiAndroidProvider :: StartInit    Java Call Init");
		// Init completes synchronously with code 0 and an empty message, without waiting for any
		// SDK callback.
		SDKManager.instance.OnInitEnd(0, string.Empty);

	}

    void ISDKProvider.StartSDKLogin()
    {
        Debug.Log("KupaiAndroidProvider :: StartSDKLogin    Java Call Login");
    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("KupaiAndroidProvider::CreateGameRole   Do without");
    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.Log("KupaiAndroidProvider :: StartSDKRecharge    Java Call StartSDKRecharge");
        // Expects AuthToken to hold at least four '|'-separated fields, with the fourth taken as
        // the player id; fewer fields make the index throw.
        string[] kvps = GameClient.instance.AuthToken.Split('|');
        string playerID = kvps[3];
        string uuid = GameClient.instance.UserUID;
        // needPayRMB is widened to double unchanged, so 6 becomes 6.0.
        double price = (double)needPayRMB;
    }

    string ISDKProvider.GetDeviceId()
    {
        string deviceID = SystemInfo.deviceUniqueIdentifier;
        return deviceID;
    }

    void ISDKProvider.EnterGameForum()
    {
        Debug.LogError(@"KupaiAndroidProvider Don't Need GameForum");
    }

    void ISDKProvider.ShowSDKToolbar(bool isShow)
    {
        Debug.Log("KupaiAndroidProvider::ShowSDKToolbar " + isShow);
    }

    void ISDKProvider.AntiAddictionQuery()
    {
    }
    void ISDKProvider.RealNameRegister()
    {
    }
    void ISDKProvider.ExitGame()
    {
        Debug.Log("KupaiAndroidProvider::ExitGame ");
    }
    void ISDKProvider.ShowUserCenter()
    {
    }
    string ISDKProvider.GetChannelName()
    {
        return "AnySdk_000078";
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
        Debug.Log("KupaiAndroidProvider::ShowSDKToolbarImpl");
    }

    /// <summary>
    /// Reads result and authcode; result starts at -1, so a message without one falls through to
    /// the cancel branch.
    /// </summary>
    private void OnSDKLoginEnd(string msg)
    {
        Debug.Log("KupaiAndroidProvider::OnSDKLoginEndNCB " + msg);
        string[] kvps = msg.Split('&');

        int retCode = -1;
        string code = string.Empty;
        foreach (string kvp in
        kvps)
        {
            if (kvp.Contains("result="))
            {
                retCode = int.Parse(kvp.Replace("result=", string.Empty));
            }
            if (kvp.Contains("authcode="))
            {
                code = kvp.Replace("authcode=", string.Empty);
            }
        }

        if (0 == retCode)
        {
            // For 'result=0&authcode=abc' SDKManager gets code 0, an empty id and '?code=abc'.
            SDKManager.instance.OnSDKLoginEnd(0, string.Empty, string.Format("?code={0}", code));
            Debug.Log(string.Format("Login To Game Server :  code:{0}", string.Empty, code));
        }
        else if (1 == retCode)
        {
            // Result 1 is a login failure; it and every other non-zero result report -1 with empty
            // strings.
            SDKManager.instance.OnSDKLoginEnd(-1, string.Empty, string.Empty);
            Debug.LogError("KupaiAndroidProvider::OnSDKLoginEndNCB    LoginFail " + msg);
        }
        else
        {
            SDKManager.instance.OnSDKLoginEnd(-1, string.Empty, string.Empty);
            Debug.Log("KupaiAndroidProvider::OnSDKLoginEndNCB  User Cancel");
        }
    }

    private void OnSDKRechargeEnd(string msg)
    {
        Debug.Log("KupaiAndroidProvider::OnSDKRechargeEnd " + msg);

        string[] kvps = msg.Split('&');

        // Defaults to 1 when no result is present; the first result= value found is cast straight
        // to SDKRechargeRet.
        int code = 1;

        foreach (string kvp in kvps)
        {
            if (kvp.Contains("result="))
            {

                code = int.Parse(kvp.Replace("result=", string.Empty));
                break;
            }
        }

        SDKManager.instance.OnSDKRechargeEnd((SDKManager.SDKRechargeRet)code);
    }

    private void OnSDKSwitchAccount(string msg)
    {
        Debug.Log("KupaiAndroidProvider::OnSDKChangeAccount ");

        // Returns to the login screen first, then asks SDKManager to start a new SDK login.
        SDKManager.instance.ReturnToLogin();
        SDKManager.instance.StartSDKLogin();

    }

    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }
}
