/*
 * Adapts a second device channel's login and payment service to ISDKProvider, using explicit
 * implementations that mostly log. StartSDKRecharge only assembles local order values from the
 * player context and the order id. The callbacks further down turn incoming string messages into
 * SDKManager.instance calls. Init and recharge messages are colon-separated and keyed on their
 * first field. The login message is parsed as a JSON object instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Quaterex.ProjectM.SDK;
using Quaterex.ProjectM;
using LitJson;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Core;

public class PPTVAndroidSDKProvider : MonoBehaviour, ISDKProvider {

    static Dictionary<string, int> RechargeIDToGoldNum;


    void ISDKProvider.SwitchAccount()
    {
        Debug.Log("PPTVAndroidSDKProvider :: SwitchAccount    Java Call changeAccount");
    }

    void ISDKProvider.LogOut()
    {
    }

    void ISDKProvider.StartInit()
    {
        Debug.Log("PPTVAndroidSDKProvider :: StartInit    Java Call Init");
    }

    void ISDKProvider.StartSDKLogin()
    {
        Debug.Log("PPTVAndroidSDKProvider :: StartSDKLogin    Java Call Login");
    }

    void ISDKProvider.ShowUserCenter()
    {

    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("PPTVAndroidSDKProvider::CreateGameRole");
    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.Log("PPTVAndroidSDKProvider :: StartSDKRecharge    Java Call StartSDKRecharge");

        string zoneId = GameClient.instance.playerContext.ServerDNName;
        string zoneName = GameClient.instance.playerContext.ServerDNName;
        string playerId = GameClient.instance.playerContext.bjName;
        string playerName = GameClient.instance.playerContext.bjName;
        int playerLevel = GameClient.instance.playerContext.bjLevel;

        // The whole order id is used here, with no 32-character split, so no minimum length
        // applies.
        string partnerTradeNo = gameOrderId.ToString();
        float amount = (float)needPayRMB;

        // For example, gameOrderId "A1" with rechargeId 3 gives "orderId:A1;recharegeId:3".
        string userInfo = string.Format("orderId:{0};recharegeId:{1}", gameOrderId, rechargeId);
    }

    string ISDKProvider.GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
    
    void ISDKProvider.EnterGameForum()
    {
        Debug.LogError("PPTVAndroidSDKProvider Don't Need GameForum");
    }

    void ISDKProvider.ShowSDKToolbar(bool isShow)
    {
        Debug.Log("PPTVAndroidSDKProvider::ShowSDKToolbar " + isShow);
    }

    void ISDKProvider.AntiAddictionQuery()
    {

    }

    void ISDKProvider.RealNameRegister()
    {

    }

    void ISDKProvider.ExitGame()
    {
        Debug.Log("PPTVAndroidSDKProvider::ExitGame ");
        return;
    }

    string ISDKProvider.GetChannelName()
    {
        return "PPTV";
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
        Debug.Log("PPTVAndroidSDKProvider::ShowSDKToolbarImpl");
    }

    void ShowAdPage(bool isShow)
    {
        Debug.Log("PPTVAndroidSDKProvider::ShowAdPage " + isShow);
    }

    //On_Init:result:msg(Success:"");
    void OnInitEndNCB(string msg)
    {
        Debug.Log("PPTVAndroidSDKProvider::OnInitEndNCB");
        string[] args = msg.Split(':');
        // Any first field other than exactly "0" is success, including an empty message. "0"
        // reports -1 and passes the raw message as the reason.
        if (args[0] != "0")
        {
            SDKManager.instance.OnInitEnd(0, string.Empty);
        }
        else
        {
            Debug.Log("PPTVAndroidSDKProvider::OnInitEndNCB  SDK Login Fail");
            SDKManager.instance.OnInitEnd(-1, msg);
        }
    }

    void OnSDKLoginEndNCB(string msg)
    {
        Debug.Log("PPTVAndroidSDKProvider::OnSDKLoginEndNCB " + msg);
        // Every message is treated as a successful login; there is no failure or cancel branch.
        // The JSON must carry SessionId, BindUsrName and UserId.
        JsonData data = JsonMapper.ToObject(msg);

        string _SessionId = data["SessionId"].ToString();
        string _BindUsrName = data["BindUsrName"].ToString();
        string _UserId = data["UserId"].ToString();
        string openId = _UserId;
        string token = _BindUsrName;
        // For example, {"SessionId":"s1","BindUsrName":"u","UserId":"9"} gives openId "9" and the
        // query "?sessionId=s1&username=u". UserId is the id here, while the bound user name takes
        // the token slot.
        SDKManager.instance.OnSDKLoginEnd(0, openId, string.Format("?sessionId={0}&username={1}", _SessionId, token));
        Debug.Log(string.Format("Login To Game Server :  uId:{0}    token:{1}", openId, token));
    }

    //On_Charge:result:msg(Success:"")
    void OnSDKRechargeEndNCB(string msg)
    {
        Debug.Log("PPTVAndroidSDKProvider::OnSDKRechargeEndNCB " + msg);
        string[] args = msg.Split(':');
        switch (args[0])
        {
            case "1": //success
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.Ok);
                Debug.Log(string.Format("OnSDKRechargeEndNCB SUCCESS "));
                break;
            case "-1": //user cancle
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.CancelByPlayer);
                Debug.Log(string.Format("OnSDKRechargeEndNCB CancelByPlayer "));
                break;
            case "-2": //inProgress
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.Submitted);
                Debug.Log(string.Format("OnSDKRechargeEndNCB Submitted "));
                break;
            case "0": //fail
                Debug.LogError("PPTVAndroidSDKProvider::OnSDKRechargeEndNCB    RechargeFail ");
                // A bare "0" with no second field throws IndexOutOfRangeException. A NotLogin
                // result needs the reason only to contain the preference text.
                if (args[1].Contains(GameClient.instance.preferences.NotLogin))
                {
                    SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.NotLogin);
                }
                else
                {
                    SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.OthersError);
                }
                break;
            default:
                Debug.LogError("PPTVAndroidSDKProvider::OnSDKRechargeEndNCB    RechargeFail ");
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.OthersError);
                Debug.Log(string.Format("OnSDKRechargeEndNCB OthersError "));
                break;
        }
    }
    void OnSDKSwitchAccountNCB(string msg)
    {
        // Only reports a failed login. Unlike OnSDKSessionInvalidNCB, it does not call
        // ReturnToLogin.
        SDKManager.instance.OnSDKLoginEnd(-1, null, null);
        Debug.Log("PPTVAndroidSDKProvider::OnSDKChangeAccountNCB ");
    }

    void OnSDKSessionInvalidNCB(string msg)
    {
        Debug.Log("PPTVAndroidSDKProvider::OnSDKSessionInvalidNCB");
        SDKManager.instance.ReturnToLogin();

    }

    void OnSDKAdPageBackNCB(string msg)
    {
        Debug.WriteLine("PPTVAndroidSDKProvider::OnSDKAdPageBack");
        SDKManager.instance.OnAppReturn();

    }

    public void OnMemoryLow()
    {
        // Public; it forwards a low-memory notice to SDKManager.
        SDKManager.instance.OnMemoryLow();
    }
}
