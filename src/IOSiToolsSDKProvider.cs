/*
 * Connects an iOS channel SDK to SDKManager through ISDKProvider and public callbacks that parse
 * '&'-separated key=value messages. Login passes the user id and a session-id query string to
 * SDKManager, and payment passes its result code. Logout and leave events are forwarded unchanged.
 * The interface's start methods only log, and GetDeviceId returns null.
 */
using System;
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.SDK;
using UnityEngine;

public class IOSiToolsSDKProvider : MonoBehaviour, ISDKProvider
{
    public IOSiToolsSDKProvider()
    {
    }

    void ISDKProvider.StartInit()
    {
        Debug.WriteLine("IOSiToolsSDKProvider ISDKProvider.StartInit()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    void ISDKProvider.StartSDKLogin()
    {
        Debug.WriteLine("IOSiToolsSDKProvider ISDKProvider.StartSDKLogin()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("IOSiToolsSDKProvider::CreateGameRole   Do without");
    }

    void ISDKProvider.SwitchAccount()
    {

    }

    void ISDKProvider.LogOut()
    {

    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.WriteLine("IOSiToolsSDKProvider ISDKProvider.StartSDKLogin()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    string ISDKProvider.GetChannelName()
    {
        return "IToolsIOS";
    }

    string ISDKProvider.GetDeviceId()
    {
        // Returns null as the device id.
        return null;
    }

    void ISDKProvider.EnterGameForum()
    {
    }

    void ISDKProvider.ShowSDKToolbar(bool show)
    {
    }

    void ISDKProvider.AntiAddictionQuery()
    {
    }

    void ISDKProvider.RealNameRegister()
    {
    }

    void ISDKProvider.ExitGame()
    {
    }

    void ISDKProvider.ShowUserCenter()
    {
    }

    void ISDKProvider.SpecialiCloudProcess()
    {
    }

    void ISDKProvider.OnTick()
    {
    }

    void ISDKProvider.ShareToSocialNetwork()
    {
        // Reports the share as failed immediately.
        SDKManager.instance.OnShareToSocialNetworkEnd(false);
    }

    void Awake()
    {
    }

    /// <summary>
    /// Reads result, userId and sessionId; missing keys keep -1 or empty strings, and a non-numeric
    /// result makes int.Parse throw.
    /// </summary>
    public void OnSDKLoginEnd(string msg)
    {
        Debug.WriteLine("IOSiToolsSDKProvider login end " + msg);

        string[] kvps = msg.Split('&');

        int retCode = -1;
        string open = string.Empty;
        string token = string.Empty;
        foreach (string kvp in
        kvps)
        {
            if (kvp.Contains("result="))
            {
                retCode = int.Parse(kvp.Replace("result=", string.Empty));
            }

            if (kvp.Contains("userId="))
            {
                open = kvp.Replace("userId=", string.Empty);
            }

            if (kvp.Contains("sessionId="))
            {
                token = kvp.Replace("sessionId=", string.Empty);
            }
        }

        // Only the session id goes into the query; for 'result=0&userId=7&sessionId=s1' SDKManager
        // gets code 0, id 7 and '?sessionId=s1'.
        string param = "?sessionId=" + token;
        SDKManager.instance.OnSDKLoginEnd(retCode, open, param);
    }

    /// <summary>
    /// Uses the first result= value, defaulting to 1 when absent, and casts it straight to
    /// SDKRechargeRet, so the SDK's numbers must match that enum's values.
    /// </summary>
    public void OnSDKPaymentEnd(string msg)
    {
        Debug.WriteLine("IOSiToolsSDKProvider Payment end " + msg);

        string[] kvps = msg.Split('&');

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

    /// <summary>
    /// The msg argument is not read; only the event itself is forwarded.
    /// </summary>
    public void OnPlayerLogoutPlatform(string msg)
    {
        Debug.WriteLine("IOSiToolsSDKProvider OnPlayerLogoutPlatform");
        SDKManager.instance.OnPlayerLogoutPlatform();
    }

    public void OnPlayerLeavePlatform(string msg)
    {
        Debug.WriteLine("ISDKProvider.OnPlayerLeavePlatform");
        SDKManager.instance.OnPlayerLeavePlatform();
    }

    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }
}
