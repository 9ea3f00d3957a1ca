/*
 * Adapts a device channel's login and payment service to the game's ISDKProvider interface. The
 * interface members are implemented explicitly, so callers reach them only through an ISDKProvider
 * reference. Most of these members only log. StartSDKRecharge builds order fields and an MD5
 * signature from the player context, the order id and a string-table subject. The string-taking
 * callbacks further down, which nothing in this class calls, split a colon-separated message, map
 * its first field to a result and forward that result to SDKManager.instance.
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

public class MeiZuAndroidSDKProvider : MonoBehaviour, ISDKProvider {

    static Dictionary<string, int> RechargeIDToGoldNum;


    void ISDKProvider.SwitchAccount()
    {
        Debug.Log("MeiZuAndroidSDKProvider :: SwitchAccount    Java Call changeAccount");
    }

    void ISDKProvider.LogOut()
    {
    }

    void ISDKProvider.StartInit()
    {
        Debug.Log("MeiZuAndroidSDKProvider :: StartInit    Java Call Init");
    }

    void ISDKProvider.StartSDKLogin()
    {
        Debug.Log("MeiZuAndroidSDKProvider :: StartSDKLogin    Java Call Login");
    }

    void ISDKProvider.ShowUserCenter()
    {
        
    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("MeiZuAndroidSDKProvider::CreateGameRole");

        string goldMoney = GameClient.instance.playerContext.goldMoney.ToString();
        string partyName = "NoParty";
        string vipLevel = GameClient.instance.playerContext.VIPLevel.ToString();
    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.Log("MeiZuAndroidSDKProvider :: StartSDKRecharge    Java Call StartSDKRecharge");

        string zoneId = GameClient.instance.playerContext.ServerDNName;
        string zoneName = GameClient.instance.playerContext.ServerDNName;
        string playerId = GameClient.instance.playerContext.bjName;
        string playerName = GameClient.instance.playerContext.bjName;
        int playerLevel = GameClient.instance.playerContext.bjLevel;

        // The first 32 characters of gameOrderId become the order number and the remainder becomes
        // user info. The id must therefore be at least 32 characters long, or Substring throws
        // ArgumentOutOfRangeException; exactly 32 characters leaves the user info empty.
        string partnerTradeNo = gameOrderId.Substring(0, 32);
        float amount = (float)needPayRMB;
        string cpUserInfo = gameOrderId.Substring(32);

        // Milliseconds since the Unix epoch: 621355968000000000 is the epoch's tick count and a
        // millisecond is 10000 ticks. For example, one second past the epoch gives 10000000 /
        // 10000 = 1000.
        Int64 tickCount = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000;

        string appId = "<MEIZU_APP_ID>";
        int buyAmount = 1;
        string productId = rechargeId.ToString();
        string userId = GameClient.instance.UserUID;
        // The template, or its fallback, receives ten times the price, so needPayRMB 6 gives "60".
        // The same subject text is part of the signed string below.
        string subject = string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Recharge_ProductSubject", " 购买{0}元宝 ").Value, (amount * 10f).ToString());

        // Keys are joined in alphabetical order and the secret follows a colon rather than being a
        // field. Any change to key order or value text changes the signature. Amount prints as a
        // whole number such as "6" because it comes from an int.
        string signStr = "app_id=" + appId +
			"&buy_amount=" + buyAmount +
			"&cp_order_id=" + partnerTradeNo +
			"&create_time=" + tickCount +
			"&pay_type=0" +
			"&product_body=" + "元宝" +
			"&product_id=" + productId +
			"&product_per_price=" + amount +
			"&product_subject=" + subject +
			"&product_unit=" + "个" +
			"&total_price=" + amount +
			"&uid=" + userId +
			"&user_info=" + cpUserInfo + ":<MEIZU_APP_SECRET>";

        // The hash is taken over UTF-8 bytes, which matters because the body, unit and subject
        // values are non-ASCII text.
        string sign = MD5.getMd5StringByUTF8(signStr);
    }

    string ISDKProvider.GetDeviceId()
    {
		return SystemInfo.deviceUniqueIdentifier;
    }
    
    void ISDKProvider.EnterGameForum()
    {
        Debug.LogError("MeiZuAndroidSDKProvider Don't Need GameForum");
    }

    void ISDKProvider.ShowSDKToolbar(bool isShow)
    {
        Debug.Log("MeiZuAndroidSDKProvider::ShowSDKToolbar " + isShow);
    }

    void ISDKProvider.AntiAddictionQuery()
    {
        
    }

    void ISDKProvider.RealNameRegister()
    {
        
    }

    void ISDKProvider.ExitGame()
    {
        Debug.Log("MeiZuAndroidSDKProvider::ExitGame ");
        return;
    }

    string ISDKProvider.GetChannelName()
    {
        return "Meizu";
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

    void CallAPI(string apiName, params string[] args)
    {
    }

    string CreateSign(string signStr)
    {
        string sign = string.Empty;
        // Uses getMd5String rather than the UTF-8 variant called in StartSDKRecharge, so non-ASCII
        // input may hash differently.
        sign = MD5.getMd5String(signStr);
        return sign;
    }

    void ShowSDKToolbarImpl(bool isShow)
    {
        Debug.Log("MeiZuAndroidSDKProvider::ShowSDKToolbarImpl" );
    }

    void ShowAdPage(bool isShow)
    {
        Debug.Log("MeiZuAndroidSDKProvider::ShowAdPage " + isShow);
    }

    //On_Init:result:msg(Success:"");
    void OnInitEndNCB(string msg)
    {
        Debug.Log("MeiZuAndroidSDKProvider::OnInitEndNCB");
        // Only a first field of exactly "0" counts as failure, and it passes the whole message on
        // as the reason. Any other value reports code 0. An empty message also reports code 0,
        // because Split returns one empty field.
        string[] args = msg.Split(':');
        if (args[0] != "0")
        {
            SDKManager.instance.OnInitEnd(0, string.Empty);
        }
        else
        {
            Debug.Log("MeiZuAndroidSDKProvider::OnInitEndNCB  SDK Login Fail");
            SDKManager.instance.OnInitEnd(-1, msg);
        }
    }

    void OnSDKLoginEndNCB(string msg)
    {
        Debug.Log("MeiZuAndroidSDKProvider::OnSDKLoginEndNCB " + msg);
        string openId = null;
        string token = null;

        // A success message is expected as "1:token:openId". For example, "1:abc:42" gives openId
        // "42" and the query "?sessionId=abc&uid=42". Fewer than three fields throws
        // IndexOutOfRangeException, and a token containing a colon shifts the fields.
        string[] args = msg.Split(':');
        if (args[0] == "0")  // Fail
        {
            SDKManager.instance.OnSDKLoginEnd(-1, null, null);

            Debug.LogError("MeiZuAndroidSDKProvider::OnSDKLoginEndNCB    LoginFail " + msg);
        }
        else if (args[0] == "1")
        {
            openId = args[2];
            token = args[1];
            SDKManager.instance.OnSDKLoginEnd(0, openId, string.Format("?sessionId={0}&uid={1}", token, openId));
            Debug.Log(string.Format("Login To Game Server :  uId:{0}    sessionId:{1}", openId, token));
        }
        else if (args[0] == "-1")
        {
            SDKManager.instance.OnSDKLoginEnd(-1, null, null);
            Debug.Log("MeiZuAndroidSDKProvider::OnSDKLoginEndNCB  User Cancel");
        }
    }

    //On_Charge:result:msg(Success:"")
    void OnSDKRechargeEndNCB(string msg)
    {
        Debug.Log("MeiZuAndroidSDKProvider::OnSDKRechargeEndNCB " + msg);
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
                Debug.LogError("MeiZuAndroidSDKProvider::OnSDKRechargeEndNCB    RechargeFail ");
                // Reads the second field, so a bare "0" with no colon throws
                // IndexOutOfRangeException. The reason only has to contain the NotLogin preference
                // text, not equal it.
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
                Debug.LogError("MeiZuAndroidSDKProvider::OnSDKRechargeEndNCB    RechargeFail ");
                SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.OthersError);
                Debug.Log(string.Format("OnSDKRechargeEndNCB OthersError "));
                break;
        }
    }
    void OnSDKSwitchAccountNCB(string msg)
    {
        Debug.Log("MeiZuAndroidSDKProvider::OnSDKChangeAccountNCB ");
        //account:result:msg;   Success: 0:msg  User Cancel: -1:msg
        string[] args = msg.Split(':');

        // Reports a failed login before returning to login, whatever the message says.
        SDKManager.instance.OnSDKLoginEnd(-1, null, null);
        SDKManager.instance.ReturnToLogin();
    }

    void OnSDKSessionInvalidNCB(string msg)
    {
        Debug.Log("MeiZuAndroidSDKProvider::OnSDKSessionInvalidNCB");

        SDKManager.instance.ReturnToLogin();
    }

    void OnSDKAdPageBackNCB(string msg)
    {
        Debug.WriteLine("MeiZuAndroidSDKProvider::OnSDKAdPageBack");
        SDKManager.instance.OnAppReturn();

    }

    public void OnMemoryLow()
    {
        // Public, unlike the other callbacks; it only forwards to SDKManager.
        SDKManager.instance.OnMemoryLow();
    }
}
