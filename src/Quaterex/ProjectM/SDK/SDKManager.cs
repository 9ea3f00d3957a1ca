using System;
using Quaterex.ProjectM.Tasks;

namespace Quaterex.ProjectM.SDK
{
    /// <summary>
    /// The game's side of the platform SDK: it hands the game's calls to the platform's provider and the
    /// provider's results back to the game as events. Without a provider (WorkWithPlatformSDK off) it is
    /// not inited and the calls do nothing.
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

        private ISDKProvider _provider;

        public bool Inited { get; private set; }

        public event Action<int, string, string> EventOnSDKLoginEnd;
        public event Action<int, string, string> EventOnLoginAgentLoginEnd;
        public event Action EventOnLeavePlatform;
        public event Action EventOnP8FastLogin;
        public event Action<bool> EventOnShareToSocialNetwork;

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
        /// Asks the login agent to turn the platform's login answer into the game's auth token. No login
        /// agent is reachable from this build, so the answer is a failure.
        /// </summary>
        public void StartLoginAgentLogin(string uid, string loginAgentLoginString)
        {
            Debug.LogError("SDKManager.StartLoginAgentLogin: no login agent for " + uid);
            if (EventOnLoginAgentLoginEnd != null)
                EventOnLoginAgentLoginEnd(-1, uid, null);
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

        /// <summary>Sends the player to a new client package; false when the platform has none.</summary>
        public bool GotoRedownloadPackage()
        {
            return false;
        }

        public void ShareToSocialNetwork()
        {
            if (_provider != null)
                _provider.ShareToSocialNetwork();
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

        /// <summary>The platform's payment result; the server credits the order, so the client only logs it.</summary>
        public void OnSDKRechargeEnd(SDKRechargeRet ret)
        {
            if (!Enum.IsDefined(typeof(SDKRechargeRet), ret))
                ret = SDKRechargeRet.OthersError;
            Debug.Log("SDKManager.OnSDKRechargeEnd " + ret);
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
