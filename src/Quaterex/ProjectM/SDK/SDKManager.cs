using System;
using System.Collections;
using Newtonsoft.Json;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Tasks;
using UnityEngine;

namespace Quaterex.ProjectM.SDK
{
    /// <summary>
    /// The game's side of the platform SDK: it runs the provider that the settings name (SDKProvider) on
    /// its own object, hands the game's calls to it and the provider's results back to the game as events.
    /// Without a provider (WorkWithPlatformSDK off) it is not inited, a share or a recharge is answered as
    /// failed at once, and the other calls do nothing.
    /// </summary>
    public class SDKManager
    {
        public enum SDKRechargeRet
        {
            Ok = 0,
            Submitted,
            CancelByPlayer,
            NotLogin,
            OthersError,
        }

        public static readonly SDKManager instance = new SDKManager();

        /// <summary>The name of the provider's object, to which the platform's native side sends its callbacks.</summary>
        public const string GameObjectName = "SDKManager";

        private ISDKProvider _provider;
        private GameObject _providerObject;

        public bool Inited { get; private set; }

        public event Action<int, string, string> EventOnSDKLoginEnd;
        public event Action<int, string, string> EventOnLoginAgentLoginEnd;
        public event Action EventOnLeavePlatform;
        public event Action EventOnP8FastLogin;
        public event Action<bool> EventOnShareToSocialNetwork;
        public event Action<SDKRechargeRet> EventOnSDKRechargeEnd;

        /// <summary>
        /// Creates the provider that the settings name on a new object and starts it; the previous one
        /// goes. With WorkWithPlatformSDK off or no such provider, there is none.
        /// </summary>
        public void Init()
        {
            if (_providerObject != null)
                UnityEngine.Object.Destroy(_providerObject);
            _providerObject = null;
            _provider = null;
            Inited = false;
            GamePreferences preferences = GameClient.instance.preferences;
            if (!preferences.WorkWithPlatformSDK)
                return;
            Type type = string.IsNullOrEmpty(preferences.SDKProvider) ? null : Type.GetType(preferences.SDKProvider);
            if (type == null || !typeof(ISDKProvider).IsAssignableFrom(type) || !typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                Debug.LogError("SDKManager.Init: no provider " + preferences.SDKProvider);
                return;
            }
            _providerObject = new GameObject(GameObjectName);
            _provider = (ISDKProvider)_providerObject.AddComponent(type);
            _provider.StartInit();
        }

        /// <summary>Lets the provider pump its callbacks; once a frame.</summary>
        public void Tick()
        {
            if (_provider != null)
                _provider.OnTick();
        }

        public string GetDeviceId()
        {
            return _provider == null ? string.Empty : _provider.GetDeviceId();
        }

        public void StartSDKLogin()
        {
            if (_provider != null)
                _provider.StartSDKLogin();
        }

        /// <summary>
        /// Asks the login agent (LoginAgentURL, then the provider's channel and the login string) to turn
        /// the platform's login answer into the game's auth token; EventOnLoginAgentLoginEnd gets its answer.
        /// </summary>
        public void StartLoginAgentLogin(string uid, string loginAgentLoginString)
        {
            string channel = _provider == null ? string.Empty : _provider.GetChannelName();
            Debug.Log("SDKManager.StartLoginAgentLogin " + uid + " " + channel);
            GameClient.instance.StartCoroutine(LoginAgentLogin(GameClient.instance.preferences.LoginAgentURL + channel + loginAgentLoginString));
        }

        /// <summary>The login agent's answer: Result 0 with the game's user id and auth token, else a failure.</summary>
        private class LoginAgentAnswer
        {
            public int Result = -1;
            public string Uid;
            public string AuthToken;
        }

        private IEnumerator LoginAgentLogin(string url)
        {
            var www = new WWW(url);
            yield return www;
            var answer = new LoginAgentAnswer();
            if (www.error != null)
                Debug.LogError("SDKManager.LoginAgentLogin " + www.error);
            else
            {
                try
                {
                    answer = JsonConvert.DeserializeObject<LoginAgentAnswer>(www.text) ?? answer;
                }
                catch (JsonException e)
                {
                    Debug.LogError("SDKManager.LoginAgentLogin " + e.Message);
                }
            }
            if (EventOnLoginAgentLoginEnd != null)
                EventOnLoginAgentLoginEnd(answer.Result, answer.Uid, answer.AuthToken);
        }

        /// <summary>Hands a recharge to the platform, whose answer comes back through OnSDKRechargeEnd.</summary>
        public void StartSDKRecharge(int rechargeId, int gameCurrency, int needPayRMB, string gameOrderId)
        {
            if (_provider == null)
            {
                OnSDKRechargeEnd(SDKRechargeRet.OthersError);
                return;
            }
            _provider.StartSDKRecharge(rechargeId, gameCurrency, needPayRMB, gameOrderId);
        }

        public void SwitchAccount()
        {
            if (_provider != null)
                _provider.SwitchAccount();
        }

        public void ShowSDKToolbar(bool show)
        {
            if (_provider != null)
                _provider.ShowSDKToolbar(show);
        }

        public void CreateGameRole(string uid, string roleName, string roleLevel, int serverId, string serverName)
        {
            if (_provider != null)
                _provider.CreateGameRole(uid, roleName, roleLevel, serverId, serverName);
        }

        /// <summary>Sends the player to the new client package's address (RedownloadPackageURL).</summary>
        public bool GotoRedownloadPackage()
        {
            Application.OpenURL(GameClient.instance.preferences.RedownloadPackageURL);
            return true;
        }

        /// <summary>Shares through the platform, whose answer comes back through OnShareToSocialNetworkEnd.</summary>
        public void ShareToSocialNetwork()
        {
            if (_provider == null)
            {
                OnShareToSocialNetworkEnd(false);
                return;
            }
            _provider.ShareToSocialNetwork();
        }

        public void OnShareToSocialNetworkEnd(bool isSuccess)
        {
            if (EventOnShareToSocialNetwork != null)
                EventOnShareToSocialNetwork(isSuccess);
        }

        public void AntiAddictionQuery()
        {
            if (_provider != null)
                _provider.AntiAddictionQuery();
        }

        public void RealNameRegister()
        {
            if (_provider != null)
                _provider.RealNameRegister();
        }

        public void OnInitEnd(int ret, string msg)
        {
            Inited = ret == 0;
            if (!Inited)
                Debug.LogError("SDKManager.OnInitEnd fail " + ret + " " + msg);
        }

        public void OnSDKLoginEnd(int ret, string uid, string loginAgentLoginString)
        {
            if (EventOnSDKLoginEnd != null)
                EventOnSDKLoginEnd(ret, uid, loginAgentLoginString);
        }

        /// <summary>The platform's payment result; the server credits the order, so the game only asks it for the outcome.</summary>
        public void OnSDKRechargeEnd(SDKRechargeRet ret)
        {
            if (!Enum.IsDefined(typeof(SDKRechargeRet), ret))
                ret = SDKRechargeRet.OthersError;
            Debug.Log("SDKManager.OnSDKRechargeEnd " + ret);
            if (EventOnSDKRechargeEnd != null)
                EventOnSDKRechargeEnd(ret);
        }

        public void OnMemoryLow()
        {
            GC.Collect();
        }

        public void ReturnToLogin()
        {
            LoginTask.ReturnToLogin();
        }

        public void OnPlayerLogoutPlatform()
        {
            ReturnToLogin();
        }

        public void OnPlayerLeavePlatform()
        {
            if (EventOnLeavePlatform != null)
                EventOnLeavePlatform();
        }

        public void OnAppReturn()
        {
            Debug.Log("SDKManager.OnAppReturn");
        }

        public void OnP8FastLogin()
        {
            if (EventOnP8FastLogin != null)
                EventOnP8FastLogin();
        }

        public void OnFacebookBindingSuccess()
        {
            Debug.Log("SDKManager.OnFacebookBindingSuccess");
        }
    }
}
