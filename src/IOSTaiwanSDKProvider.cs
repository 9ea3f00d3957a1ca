/*
 * Connects an iOS store channel to SDKManager through the ISDKProvider interface and public
 * callbacks that take '&'-separated key=value strings. A payment callback with result 0 stores its
 * receipt, product and transaction in receiptCache. OnTick later drains that list once the player
 * context has a server name, sending each record to the billing URL with a WWW request run as a
 * coroutine. Login, logout, leave and low-memory callbacks are forwarded to SDKManager. Several
 * interface members only log or have empty bodies.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.SDK;
using UnityEngine;

public class IOSTaiwanSDKProvider : MonoBehaviour, ISDKProvider
{

    /// <summary>
    /// Holds one purchase from OnSDKPaymentEnd until OnTick sends it for validation; sequential
    /// layout keeps the fields in declared order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct ReceiptRecord
    {
        public string transactionId;
        public string receiptData;
        public string productId;
    }

    /// <summary>
    /// Seven product ids, filled in the constructor in a fixed order.
    /// </summary>
    private List<string> productIds;
    /// <summary>
    /// Seven prices, the same count as productIds.
    /// </summary>
    private List<double> priceArray;


    /// <summary>
    /// Purchases waiting for server validation, appended by OnSDKPaymentEnd and taken front-first
    /// by OnTick.
    /// </summary>
    private List<ReceiptRecord> receiptCache;
    public IOSTaiwanSDKProvider()
    {
        //根据打包分类来的产品列表
        productIds = new List<string>();
        productIds.Add("dj.item.iositunes.1");
        productIds.Add("dj.item.iositunes.2");
        productIds.Add("dj.item.iositunes.3");
        productIds.Add("dj.item.iositunes.4");
        productIds.Add("dj.item.iositunes.5");
        productIds.Add("dj.item.iositunes.6");
        productIds.Add("dj.item.iositunes.7");

        //根据打包分类来的产品价格(如果咱们渠道有这方面的回调的话，可以不填写)
        priceArray = new List<double>();
        priceArray.Add(60);
        priceArray.Add(150);
        priceArray.Add(300);
        priceArray.Add(750);
        priceArray.Add(1490);
        priceArray.Add(2990);
        priceArray.Add(150);

        receiptCache = new List<ReceiptRecord>();
    }

    void ISDKProvider.StartInit()
    {
        Debug.WriteLine("IOSTaiwanSDKProvider ISDKProvider.StartInit()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    void ISDKProvider.StartSDKLogin()
    {
        Debug.WriteLine("IOSTaiwanSDKProvider ISDKProvider.StartSDKLogin()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }

    }

    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("IOSTaiwanSDKProvider::CreateGameRole   Do without");
    }

    void ISDKProvider.SwitchAccount()
    {

    }

    void ISDKProvider.LogOut()
    {

    }

    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.WriteLine("IOSTaiwanSDKProvider ISDKProvider.StartSDKLogin()");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }

    string ISDKProvider.GetDeviceId()
    {
        return null;
    }

    string ISDKProvider.GetChannelName()
    {
        return "play8MobileSDK";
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
        //ff的交易规则：交易必须在玩家进入游戏后才开始验证
        //也就是玩家在登陆界面时付款了，那么会保存付款记录直到玩家进入游戏后才验证

        if (GameClient.instance.playerContext != null && GameClient.instance.playerContext.ServerDNName != null)
        {
            // Drains the whole queue in one tick, oldest first, so records are sent in the order
            // the payments were reported.
            while (receiptCache.Count > 0)
            {
                ReceiptRecord rcd = receiptCache[0];
                try
                {
                    // Builds a GET URL from the billing base URL plus the record's fields and the
                    // current user and server; receipt R, product P and transaction T give
                    // base?receipt-data=R&ProductId=P&transactionId=T&UserId=...&ServerName=...
                    string req = GameClient.instance.preferences.iOSAppstoreBillingUrl+"?receipt-data="+rcd.receiptData
                        + "&ProductId="+rcd.productId
                        + "&transactionId="+rcd.transactionId
                        + "&UserId="+GameClient.instance.UserUID
                        + "&ServerName="+GameClient.instance.playerContext.ServerDNName;

                    // The request runs as a coroutine, so the callback fires on a later frame
                    // after the response arrives, not inside this loop.
                    StartCoroutine(GetValidationResult(req, (string rst) =>
                        {
                            if (rst.Contains("success"))
                            {
                            }
                        }));

                    // The record leaves the queue as soon as its request is started, without
                    // waiting for the response.
                    receiptCache.RemoveAt(0);
                }
                catch (System.Exception)
                {
                }
            }
        }
    }

    void ISDKProvider.ShareToSocialNetwork()
    {

    }

    void Awake()
    {
    }

    /// <summary>
    /// Parses result and userId from the login message; a missing result leaves retCode at -1, and
    /// a non-numeric one makes int.Parse throw. For 'result=0&amp;userId=42' it reports code 0, id
    /// 42 and param '?code=42'.
    /// </summary>
    public void OnSDKLoginEnd(string msg)
    {
        Debug.WriteLine("IOSTaiwanSDKProvider login end " + msg);

        string[] kvps = msg.Split('&');

        int retCode = -1;
        string open = string.Empty;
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
        }

        string param = "?code=" + open;
        SDKManager.instance.OnSDKLoginEnd(retCode, open, param);
    }

    /// <summary>
    /// Parses result, receipt, productId and transactionId. Code starts at 1, so a message without
    /// a result queues no receipt. Its number is cast straight to SDKRechargeRet, so the SDK's
    /// codes must match that enum's values.
    /// </summary>
    public void OnSDKPaymentEnd(string msg)
    {
        Debug.WriteLine("IOSTaiwanSDKProvider Payment end " + msg);

        string[] kvps = msg.Split('&');

        int code = 1;

        string receipt = string.Empty;
        string productId = string.Empty;
        string transactionId = string.Empty;
        foreach (string kvp in kvps)
        {
            if (kvp.Contains("result="))
            {
                code = int.Parse(kvp.Replace("result=", string.Empty));
            }

            if (kvp.Contains("receipt="))
            {
                receipt = kvp.Replace("receipt=", string.Empty);
            }

            if (kvp.Contains("productId="))
            {
                productId = kvp.Replace("productId=", string.Empty);
            }

            if (kvp.Contains("transactionId="))
            {
                transactionId = kvp.Replace("transactionId=", string.Empty);
            }
        }

        // Only a result of 0 queues the receipt for OnTick; the recharge outcome is reported to
        // SDKManager whatever the code.
        if (0 == code)
        {
            ReceiptRecord rcd = new ReceiptRecord
            {
                receiptData = receipt,
                productId = productId,
                transactionId = transactionId
            };
            receiptCache.Add(rcd);
        }

        SDKManager.instance.OnSDKRechargeEnd((SDKManager.SDKRechargeRet)code);
    }

    public void OnPlayerLogoutPlatform(string msg)
    {
        Debug.WriteLine("IOSTaiwanSDKProvider OnPlayerLogoutPlatform");
        SDKManager.instance.OnPlayerLogoutPlatform();
    }

    public void OnPlayerLeavePlatform(string msg)
    {
        Debug.WriteLine("SDKProvider.OnPlayerLeavePlatform");
        SDKManager.instance.OnPlayerLeavePlatform();
    }

    public void OnP8FastLogin()
    {
        Debug.WriteLine("SDKProvider.OnP8FastLogin");
        SDKManager.instance.OnP8FastLogin();
    }

    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }

    //apple transaction validation
    IEnumerator GetValidationResult(string reqStr, Action<string> complete)
    {
        // Yielding the WWW object suspends the coroutine until the download finishes; the response
        // body text is then passed to complete if one was given.
        var req = new WWW(reqStr);
        yield return req;
        if (complete != null)
        {
            complete(req.text);
        }
    }

    private void OnFacebookShareEnd(string msg)
    {
        // Reports success when the message contains the text result=0 anywhere.
        SDKManager.instance.OnShareToSocialNetworkEnd(msg.Contains("result=0"));
    }

    private void OnFacebookBindSuccess(string msg)
    {
    }
}
