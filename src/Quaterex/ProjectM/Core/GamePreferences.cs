using System.IO;
using Newtonsoft.Json;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// The client's settings, read from the settings file that ships with the game (Data/Preferences.json).
    /// </summary>
    public class GamePreferences
    {
        public bool SkipUpdatePatchFiles;
        public bool UsePrefIPPort;
        public bool WorkWithPlatformSDK;
        /// <summary>The platform SDK's provider class (e.g. "AndroidPPSProvider") that SDKManager runs when WorkWithPlatformSDK is on.</summary>
        public string SDKProvider;
        /// <summary>The login agent that turns a platform login into the game's auth token.</summary>
        public string LoginAgentURL;
        /// <summary>MyCard's payment authorisation page.</summary>
        public string MyCardAuthUrl;
        /// <summary>Where a client older than the data set's version gets the new package.</summary>
        public string RedownloadPackageURL;
        public bool ForceValidateConfigMD5;
        public string ServerIP;
        public int ServerPort;
        public string ClientVersion;
        public string DownloadRootURL;
        public string iOSAppstoreBillingUrl;
        public string NotLogin;
        public int TestPveLevelId;
        public int TestPveMonsterLevel;
        public string StrCommonButtonSound;
        public string StrFunctionButtonSound;
        public string StrCancelButtonSound;
        public string StrMainSceneBackground;
        public string[] StrLoginTips;
        public string StrDownloadingServerList;
        public string StrDownloadingServerListFail;
        public string StrDownloadingDataFiles;
        public string StrDownloadingDataFilesFail;
        public string StrCheckingForUpdate;
        public string StrCheckingForUpdateFail;
        public string StrInitlizeForGameStart;
        public string StrInitlizeForGameStartFail;
        public string StrConfigMD5CheckFail;
        public string StrSDKLoginAgentFail;

        public static GamePreferences Load(string path)
        {
            return JsonConvert.DeserializeObject<GamePreferences>(File.ReadAllText(path));
        }
    }
}
