/*
 * Connects an iOS channel SDK to SDKManager through ISDKProvider. Private callbacks whose names
 * end in NCB parse '&'-separated key=value messages for init, login, recharge and logout. Parsed
 * result codes are passed on to SDKManager, and a failed login is dropped without notifying it.
 * Several interface members only log, return fixed values or have empty bodies.
 */
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.SDK;
using UnityEngine;
using System;

public class IOSXYSDKProvider : MonoBehaviour, ISDKProvider
{

    public IOSXYSDKProvider()
    {
    }

    void ISDKProvider.StartInit()
    {
        Debug.WriteLine("XYIOSProvider ISDKProvider.StartInit()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    void ISDKProvider.StartSDKLogin()
    {
        Debug.WriteLine("XYIOSProvider ISDKProvider.StartSDKLogin()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("XYiOSProvider::CreateGameRole   Do without");
    }

    void ISDKProvider.SwitchAccount()
    {
        Debug.WriteLine("XYIOSProvider ISDKProvider.SwitchAccount()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    void ISDKProvider.LogOut()
    {
    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.Log("XYiOSProvider :: StartSDKRecharge    DLL call XYRecharge");
        // Reads the server name from playerContext, so a player context must exist when a recharge
        // starts.
        string serverName = GameClient.instance.playerContext.ServerDNName;
        string needPayRMBString = needPayRMB.ToString();
        // For order A1 and recharge id 3 this gives 'orderId:A1;recharegeId:3'.
        string gameInfo = string.Format("orderId:{0};recharegeId:{1}", gameOrderId, rechargeId);
        int slotId = 0;
    }

    string ISDKProvider.GetDeviceId()
    {
        // Returns an empty string, not null, as the device id.
        string deviceID = string.Empty;

        return deviceID;
    }

    void ISDKProvider.EnterGameForum()
    {
        Debug.Log("XYiOS Don't Have GameForum");
    }

    void ISDKProvider.ShowSDKToolbar(bool isShow)
    {
        Debug.Log("XYiOS Don't need Hide  And it is Auto Show");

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

    string ISDKProvider.GetChannelName()
    {

        return "XYIOS";
    }

    void ISDKProvider.OnTick()
    {
    }

    void ISDKProvider.ShareToSocialNetwork()
    {
        // Reports the share as failed right away without opening anything.
        SDKManager.instance.OnShareToSocialNetworkEnd(false);
    }

    void Awake()
    {
    }

    /// <summary>
    /// Takes the first result= value, or -1 if there is none, and passes it to OnInitEnd with an
    /// empty message; a non-numeric value makes int.Parse throw.
    /// </summary>
    private void OnSDKInitEndNCB(string msg)
    {
        Debug.WriteLine("XYiOS init end " + msg);
        string[] kvps = msg.Split('&');

        int retCode = -1;
        foreach (string kvp in
        kvps)
        {
            if (kvp.Contains("result="))
            {
                retCode = int.Parse(kvp.Replace("result=", string.Empty));
                break;
            }
        }

        SDKManager.instance.OnInitEnd(retCode, string.Empty);
    }

    /// <summary>
    /// Collects result, openuid and token; a later piece with the same key overwrites an earlier
    /// one.
    /// </summary>
    private void OnSDKLoginEndNCB(string msg)
    {
        Debug.WriteLine("XYiOS login end " + msg);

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

            if (kvp.Contains("openuid="))
            {
                open = kvp.Replace("openuid=", string.Empty);
            }

            if (kvp.Contains("token="))
            {
                token = kvp.Replace("token=", string.Empty);
            }
        }

        // Any non-zero or missing result returns here, so SDKManager hears nothing about a failed
        // login.
        if (0 != retCode)
        {
            return;
        }

        // For 'result=0&openuid=u1&token=t9' the param is '?uid=u1&token=t9'.
        string param = "?uid=" + open + "&token=" + token;
        SDKManager.instance.OnSDKLoginEnd(retCode, open, param);
    }

    private void OnSDKRechargeEndNCB(string msg)
    {
        Debug.Log("ChinaGameAndroidSDKProvider :: OnSDKRechargeEndNCB:" + msg);
        string[] kvps = msg.Split('&');

        // Defaults to 5 when the message has no result; the first result= value found is cast to
        // SDKRechargeRet as it stands.
        int code = 5;
        foreach (string kvp in
        kvps)
        {
            if (kvp.Contains("result="))
            {

                code = int.Parse(kvp.Replace("result=", string.Empty));
                break;
            }
        }

        SDKManager.instance.OnSDKRechargeEnd((SDKManager.SDKRechargeRet)code);
    }

    private void OnSDKLoginOutNCB()
    {
        SDKManager.instance.OnPlayerLogoutPlatform();
    }

    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }
}
