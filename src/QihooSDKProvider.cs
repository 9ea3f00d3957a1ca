/*
 * Adapts a third login and payment service to ISDKProvider, implemented explicitly. Initialisation
 * reports success at once, and most other members only log. StartSDKRecharge looks up the recharge
 * configuration and builds a localized order name and an amount in hundredths. The callbacks
 * further down parse '&'-separated key=value messages and forward login, recharge, account-switch,
 * logout and exit events to SDKManager.instance or GameClient.instance.
 */
using UnityEngine;
using System;
using Quaterex.ProjectM.SDK;
using Quaterex.ProjectM;
using LitJson;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Core;

public class QihooSDKProvider : MonoBehaviour, ISDKProvider
{
    void ISDKProvider.SwitchAccount()
    {
        Debug.Log("QihooSDKProvider :: SwitchAccount    Java Call Login");
    }

    void ISDKProvider.LogOut()
    {
        Debug.Log("QihooSDKProvider :: LogOut    Java Call Login");
    }

    void ISDKProvider.StartInit()
    {
        Debug.Log("QihooSDKProvider :: StartInit    Java Call Init");
        // Reports init success synchronously, before StartInit returns, with no outside callback
        // involved.
        SDKManager.instance.OnInitEnd(0, string.Empty);
    }

    void ISDKProvider.StartSDKLogin()
    {
        Debug.Log("QihooSDKProvider :: StartSDKLogin    Java Call Login");
    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("QihooSDKProvider::CreateGameRole   Do without");
    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.Log("QihooSDKProvider :: StartSDKRecharge    Java Call StartSDKRecharge");

        string rolename = GameClient.instance.playerContext.bjName;
        string userid = GameClient.instance.UserUID;
        ConfMallRecharge rechargeInfo = LogicDataHelper.ConfigDataLoader.GetMallRechargeInfo(rechargeId);
        // An unknown recharge id logs and returns without reporting any recharge result to
        // SDKManager.
        if (rechargeInfo == null)
        {
            Debug.WriteLine("recharge info not found");
            return;
        }
        // Order name is the gold count followed by the localized currency word; month-VIP items
        // also append two more localized strings. For example, a RechargeGoldNum of 60 starts the
        // name with "60".
        string orderName = rechargeInfo.RechargeGoldNum.ToString() + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleResult_GoldMoney", string.Empty).Value;
        if (rechargeInfo.IsMonthVIP) orderName += LogicDataHelper.ConfigDataLoader.GetStringTableInfo("ProductName_Plus", string.Empty).Value + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MonthCard", string.Empty).Value;
        // Price in hundredths: needPayRMB 6 gives "600".
        string amount = (needPayRMB * 100).ToString();
        string notifyUri = "http://203.0.113.10/billing/360sdk/";
    }

    string ISDKProvider.GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    void ISDKProvider.EnterGameForum()
    {
        Debug.LogError("QihooSDKProvider Don't Need GameForum");
    }

    void ISDKProvider.ShowSDKToolbar(bool isShow)
    {
        Debug.Log("QihooSDKProvider::ShowSDKToolbar " + isShow);
    }

    void ISDKProvider.AntiAddictionQuery()
    {
        Debug.Log("QihooSDKProvider :: AntiAddictionQuery    Java Call Login");
    }

    void ISDKProvider.RealNameRegister()
    {
        Debug.Log("QihooSDKProvider :: RealNameRegister    Java Call Login");
    }

    void ISDKProvider.ExitGame()
    {
        Debug.Log("QihooSDKProvider::ExitGame ");
        return;
    }

    void ISDKProvider.ShowUserCenter()
    {
    }

    string ISDKProvider.GetChannelName()
    {
        return "AnySdk_000023";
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

    void ShowSDKToolbarImpl(bool isShow)
    {
        Debug.Log("QihooSDKProvider::ShowSDKToolbarImpl");
    }

    void OnSDKLoginEnd(string msg)
    {
        Debug.Log("QihooSDKProvider::OnSDKLoginEndNCB " + msg);
        // For example, "result=0&accessToken=xyz" splits into two pairs, giving result 0 and the
        // query "?code=xyz".
        string[] args = msg.Split('&');
        int result = -1;
        string access_token = string.Empty;
        foreach (string arg in args)
        {
            if (arg.Contains("result="))
            {
                // Contains matches the key anywhere in a pair, and a later match overwrites an
                // earlier one. Int32.Parse throws FormatException on non-numeric text.
                result = Int32.Parse(arg.Replace("result=", string.Empty));
            }
            if (arg.Contains("accessToken="))
            {
                access_token = arg.Replace("accessToken=", string.Empty);
            }
        }
        if (result == 0)
        {
            SDKManager.instance.OnSDKLoginEnd(0, string.Empty, string.Format("?code={0}", access_token));
            Debug.Log(string.Format("Login To Game Server :  uId:{0}    code:{1}", string.Empty, access_token));
        }
        else if (result == 1)
        {
            SDKManager.instance.OnSDKLoginEnd(-1, string.Empty, string.Empty);
            Debug.LogError("QihooSDKProvider::OnSDKLoginEndNCB    LoginFail " + msg);
        }
        else
        {
            SDKManager.instance.OnSDKLoginEnd(-1, string.Empty, string.Empty);
            Debug.Log("QihooSDKProvider::OnSDKLoginEndNCB  User Cancel");
        }
    }

    void OnSDKRechargeEnd(string msg)
    {
        Debug.Log("QihooSDKProvider::OnSDKRechargeEnd " + msg);
        string[] args = msg.Split('&');
        // Defaults to 1 when no result key is present. The loop stops at the first matching pair.
        int result = 1;
        foreach (string arg in args)
        {
            if (arg.Contains("result="))
            {
                result = Int32.Parse(arg.Replace("result=", string.Empty));
                break;
            }
        }

        // The number is cast straight to SDKRechargeRet, so the message's codes must equal the
        // enum's underlying values. C# does not reject a number with no named member.
        SDKManager.instance.OnSDKRechargeEnd((SDKManager.SDKRechargeRet)result);
    }

    void OnSDKSwitchAccount(string msg)
    {
        Debug.Log("QihooSDKProvider::OnSDKChangeAccount ");
        // Returns to login first and then starts a new SDK login; reversing the calls would let
        // the return step follow the new login.
        SDKManager.instance.ReturnToLogin();
        SDKManager.instance.StartSDKLogin();
    }

    public void OnPlayerLogoutPlatform(string msg)
    {
        SDKManager.instance.OnPlayerLogoutPlatform();
    }

    public void OnSDKExitGame(string msg)
    {
        // Clears game state before quitting. Application.Quit has no effect in the Unity editor,
        // so there only the clearing happens.
        GameClient.instance.ClearForReturnToLogin();
        Application.Quit();
    }

    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }
}
