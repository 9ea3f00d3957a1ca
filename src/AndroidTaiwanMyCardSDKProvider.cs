/*
 * Implements the SDK provider contract for MyCard payments on Android, where only recharge and a
 * few callbacks do real work. A recharge id selects one of six products. A coroutine then posts a
 * hashed form to the MyCard auth URL and reads the JSON reply into GetAuthCodeResult. On success
 * it stores the AuthCode in a field, and StartPay hands it to the Java MyCardSDK class created in
 * Awake. Cancel, logout, Facebook binding and sharing callbacks report to SDKManager.
 */
using UnityEngine;
using System.Collections;
using Quaterex.ProjectM.SDK;
using Quaterex.ProjectM.Core;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;

/// <summary>
/// Holds the JSON reply of the auth request; Json.NET fills these properties by matching key names,
/// and GetAuthCode reads ReturnCode and AuthCode.
/// </summary>
public class GetAuthCodeResult
{
    //Auth.aspx
    public string ReturnCode { get; set; }

    public string ReturnMsg { get; set; }

    public string AuthCode { get; set; }

    public string TradeSeq { get; set; }
}

/// <summary>
/// Fields of a payment result, all kept as strings.
/// </summary>
public class SDKResult
{
    //SDK
    public string ReturnCode { get; set; }

    public string ReturnMsg { get; set; }

    public string PayResult { get; set; }

    public string FacTradeSeq { get; set; }

    public string PaymentType { get; set; }

    public string Amount { get; set; }

    public string Currency { get; set; }

    public string MyCardTradeNo { get; set; }

    public string MyCardType { get; set; }

    public string PromoCode { get; set; }

    public string SerialId { get; set; }



}
public class AndroidTaiwanMyCardSDKProvider : MonoBehaviour, ISDKProvider
{
    
    AndroidJavaClass MyCardSDK;
    /// <summary>
    /// productIds and productRevenues are parallel arrays: the same index gives a product and its
    /// price in TWD, for example index 2 gives "dj.item.mycard.3" at 750.
    /// </summary>
    private string[] productIds = { "dj.item.mycard.1", "dj.item.mycard.2", "dj.item.mycard.3", "dj.item.mycard.4", "dj.item.mycard.5", "dj.item.mycard.6" };
    private double[] productRevenues = { 150, 300, 750, 1490, 2990, 150 };
    private string FacServiceId = "YOUR_FAC_SERVICE_ID";
    /// <summary>
    /// Key is appended to the hash input in getHash but is never sent as a form field itself.
    /// </summary>
    private string Key = "Vendors Key";
    private string AuthCode;
    private string ItemCode;
    /// <summary>
    /// Kept as the string "true" because it goes verbatim into the hash input, the form field and
    /// SetIsTestServer.
    /// </summary>
    private string SandBoxMode = "true";
    private string Currency = "TWD";
    private string PaymentType;
    private string ErrorMsg;
    private string payresult;
    private GetAuthCodeResult authcodeOBJ;
    private SDKResult sdkOBJ;
    private int purchaseRechargeId;


    #region interface specific


    void ISDKProvider.StartInit()
    {
        Debug.Log("AndroidTaiwanPlaySDKProvider ISDKProvider.StartInit()");
        
 
        if (Application.platform == RuntimePlatform.Android)
        {	
        }	
    }
    void ISDKProvider.StartSDKLogin()
    {
        Debug.WriteLine("AndroidTaiwanPlaySDKProvider ISDKProvider.StartSDKLogin()");
        if(Application.platform == RuntimePlatform.Android)
        {	
        }
    }
    void ISDKProvider.ShowUserCenter()
    {
        
    }
    void ISDKProvider.ShareToSocialNetwork()
    {
      
    }
    void ISDKProvider.CreateGameRole(string roledId, string roleName, string roleLevel, int serverId, string serverName)
    {
        Debug.Log("AndroidTaiwanPlaySDKProvider::CreateGameRole   Do without");
    }
    void ISDKProvider.SwitchAccount()
    {
        
    }
    void ISDKProvider.LogOut()
    {
        
    }
    void ISDKProvider.StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
    {
        Debug.WriteLine("AndroidTaiwanPlaySDKProvider ISDKProvider.StartSDKRecharge()");
        // The six MyCard products are the recharge offers from the second on.
        int index = rechargeId - 2;
        // Ids below 2 or above 7 fail at once with OthersError; otherwise rechargeId 4, for
        // example, gives index 2.
        if (index < 0 || index >= productIds.Length)
        {
            SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.OthersError);
            return;
        }
        // The product id serves as both product name and item code, and the price 750 becomes
        // "750"; the outcome arrives later through the auth flow and the SDK callbacks.
        StartCoroutine(GetAuthCode(gameOrderId, GameClient.instance.UserUID, productIds[index], productRevenues[index].ToString(), productIds[index]));
    }

    string ISDKProvider.GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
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
    void ISDKProvider.SpecialiCloudProcess()
    {
        
    }
    void ISDKProvider.OnTick()
    {        

    }    
    #endregion

    #region MonoBehaiver
    void Awake()
    {
        // Binds the Java class that StartPay and the failure dialog call, so recharge depends on
        // Awake having run.
        MyCardSDK = new AndroidJavaClass("MyCardSDK");
    }
    void onDestory()
    {
    }
    #endregion
    #region NCB Callback functions
    void InitCallback()
    {
		Debug.Log("AndroidTaiwanPlaySDKProvider InitCallback");
    }
    void OnSDKLoginEnd(string msg)
    {		
        Debug.Log("AndroidTaiwanPlaySDKProvider::OnSDKLoginEndN " + msg);
    }
    void OnSDKFastLoginEnd(string msg)
    {
        Debug.WriteLine("AndroidTaiwanPlaySDKProvider.OnSDKFastLoginEnd");
    }
    void OnBindFacebookEnd(string msg)
    {
        // Parses an '&'-separated reply in which the last item containing "result=" wins;
        // int.Parse throws on a non-numeric value. Only result 0, as in "result=0&x=1", reports a
        // successful binding, and other values report nothing.
        string[] postData = msg.Split('&');
        int result = -1;
        foreach(string item in postData)
        {
            
            if(item.Contains("result="))
            {
                result = int.Parse(item.Replace("result=", string.Empty));
            }
        }
		if(result == 0)
		{
			SDKManager.instance.OnFacebookBindingSuccess();
		}
    }
    void OnFacebookShareEnd(string msg)
    {
        SDKManager.instance.OnShareToSocialNetworkEnd(msg.Contains("result=0"));
    }
    #endregion
    #region Internal Functions
    private void StartPay()
    {
        //進行交易授權
        MyCardSDK.CallStatic("SetIsTestServer", SandBoxMode);
        MyCardSDK.CallStatic("StartPayment", gameObject.name, AuthCode);
        
    }

    private string getHash(string orderId, string customerId, string productName, string price, string productId)
    {
        // The field order is fixed and differs from the form's order; "1" matches the TradeType
        // field, and changing any value or its position changes the hash.
        string preHashValue = FacServiceId + orderId + "1" + customerId + PaymentType + productId + productName + price + Currency + SandBoxMode + Key;
        //SHA256加密
        UTF8Encoding utf8 = new UTF8Encoding();
        byte[] hashValue = new SHA256Managed().ComputeHash(utf8.GetBytes(preHashValue));
        string Encrypt = string.Empty;
        foreach(byte item in hashValue)
        {
            // Each byte becomes two lowercase hex digits, for example 10 gives "0a", so the
            // 32-byte SHA-256 digest yields a 64-character string.
            Encrypt += string.Format("{0,0:x2}", item);
        }
        Debug.LogError("Encrypt=" + Encrypt);
        return Encrypt;
    }

    /// <summary>
    /// 取得交易授權碼（Auth.aspx）
    /// </summary>
    /// <param name="orderId"></param>
    /// <param name="customerId"></param>
    /// <param name="productName"></param>
    /// <param name="price"></param>
    /// <param name="productId"></param>
    /// <returns></returns>
    private IEnumerator GetAuthCode(string orderId, string customerId, string productName, string price, string productId)
    {
        Debug.LogError("GetAuthCode start");
        WWWForm form = new WWWForm();   //post
        form.AddField("FacServiceId", FacServiceId);  //加入欄位
        form.AddField("FacTradeSeq", orderId);
        form.AddField("CustomerId", customerId);
        form.AddField("ProductName", productName);
        form.AddField("Amount", price);
        form.AddField("Currency", Currency);
        form.AddField("TradeType", "1");
        form.AddField("SandBoxMode", SandBoxMode);
        form.AddField("Hash", getHash(orderId, customerId, productName, price, productId));
        form.AddField("PaymentType", PaymentType);
        form.AddField("ItemCode", productId);
        WWW getData = new WWW(GameClient.instance.preferences.MyCardAuthUrl, form); //post到Auth.aspx

        // The coroutine resumes here once the POST to the auth URL from the client preferences
        // completes.
        yield return getData;
        // A transport error is only logged; this path reports no recharge result to SDKManager.
        if (getData.error != null)
        {
            Debug.LogError("getData.error != null:" + getData.error);
        }
        else
        {
            Debug.LogError("getData.error == null:" + getData.text);
            authcodeOBJ = JsonConvert.DeserializeObject<GetAuthCodeResult>(getData.text);
            Debug.LogError("getData.error == null:authcodeOBJ");

            // A reply without ReturnCode leaves it null, and this comparison throws
            // NullReferenceException. ReturnCode "1" stores the AuthCode and starts the payment,
            // while any other value shows the raw reply in the SDK's dialog.
            if (authcodeOBJ.ReturnCode.Equals("1"))
            {
                //產生交易授權碼（AuthCode）成功-開啟支付 SDK 金流發起交易授權
                Debug.LogError("StartPay");

                AuthCode = authcodeOBJ.AuthCode;
                StartPay();
            }
            else
            {
                //取得交易授權碼失敗
                Debug.LogError("jo.Call ShowDialog");
                MyCardSDK.CallStatic("ShowDialog", "Auth.aspx", getData.text);
            }
        }
        Debug.LogError("GetAuthCode End");
    }

    private void PayCompleted(string result)
    {
    }

    private void PayCancel(string result)
    {
        payresult = "PayCancel";
        SDKManager.instance.OnSDKRechargeEnd(SDKManager.SDKRechargeRet.CancelByPlayer);
    }

    /// <summary>
    /// Logout Callback
    /// </summary>
    /// <param name="msg"></param>
    public void OnPlayerLogoutPlatform(string msg)
    {
        Debug.WriteLine("AndroidTaiwanPlaySDKProvider OnPlayerLogoutPlatform");
        // Forwards the platform logout to SDKManager unchanged.
        SDKManager.instance.OnPlayerLogoutPlatform();
    }

    public void OnMemoryLow()
    {
        SDKManager.instance.OnMemoryLow();
    }
    #endregion
}
