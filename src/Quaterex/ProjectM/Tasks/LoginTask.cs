/*
 * Runs the login screen: it loads the LoginUI layer, checks for updates and downloads data files
 * through QuaterexDownloadManager, fetches the server list, and then logs the player in with a
 * stored account, a platform SDK or a generated tourist id. OnTick polls the download manager and
 * reacts to the state recorded on the previous tick, switching the LoginUIController between named
 * modes such as "LoginMsg", "UpdateConfirmMsg", "Updateing", "ReconnectMsg" and "WaitForLogin".
 * The button handlers share _loginServer, _userId, _passwd, _touristId and _isTouristLogin. Login
 * steps run as coroutines on _corutineHelper, which advances only because OnTick ticks it. SDK
 * events are subscribed in OnStart and removed in OnStop, while network events are subscribed only
 * after StartGameLogin has initialized the game client. When the player-init notification arrives,
 * the task stops itself and starts the opening or main scene task.
 */
using System;
using System.Collections;
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.SDK;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Its _uiCtrl is the LoginUIController found in the LoginUI layer, reached through the
    /// _loginUICtrl property at the end of the class.
    /// </summary>
    class LoginTask : UITaskBase
    {
        /// <summary>
        /// Server used for login. It stays null until ShowWaitForLoginUI or a server-list click
        /// sets it, and the enter-game handlers return early while it is null.
        /// </summary>
        private ServerListItem _loginServer;
        /// <summary>
        /// Account id. It is loaded from PlayerPrefs in ShowWaitForLoginUI, replaced by typed input
        /// or by the uid from the login agent, and written back in StartGameLogin.
        /// </summary>
        private string _userId;
        /// <summary>
        /// Password kept alongside _userId. The fake auth token is built from it when no real token
        /// is supplied.
        /// </summary>
        private string _passwd;
        /// <summary>
        /// Tourist id, persisted under strPrefKeyForTouristId. It is generated on demand when
        /// empty, using a hyphenated GUID for the tourist button or "dj" plus a 32-hex-digit GUID
        /// for P8 fast login.
        /// </summary>
        private string _touristId;
        /// <summary>
        /// Set by the tourist button or by P8 fast login. It selects the tourist branch in
        /// OnEnterGameButtonClickImpl and skips the 30-tick delay in StartGameLogin, and the
        /// StartGameLogin callback in OnLoginAgentLoginEnd clears it.
        /// </summary>
        private bool _isTouristLogin;
        /// <summary>
        /// Gates download polling in OnTick. It is set whenever a check or a server-list download
        /// starts, and cleared on any download error or once the wait-for-login UI is shown.
        /// </summary>
        private bool _checkAndUpdating;
        /// <summary>
        /// Download state seen on the previous tick. OnTick switches on this old value and tests
        /// the current one, so each transition is handled once. For example, old
        /// DownloadMD5ListFile with current WaitForStartDownLoadDataFiles shows the confirm panel;
        /// on the next tick old equals current and that case does nothing more.
        /// </summary>
        private QuaterexDownloadManager.StateId _oldDownloadState;
        /// <summary>
        /// Defaults to false, so when ForceValidateConfigMD5 is set, OnPlayerInitEndNtf proceeds
        /// only if a successful MD5 notification arrived before it.
        /// </summary>
        private bool _configMd5CheckResult;

        /// <summary>
        /// Runs the tourist and game-login coroutines one step per OnTick.
        /// </summary>
        private TinyCorutineHelper _corutineHelper = new TinyCorutineHelper();

        /// <summary>
        /// The task name is the class name, the same name ReturnToLogin uses to start it.
        /// </summary>
        public LoginTask()
            : base(typeof (LoginTask).Name)
        {
            
        }


        /// <summary>
        /// PlayerPrefs keys. A non-zero value under "NoMoreuserTerms" means the terms were accepted
        /// with the don't-show-again box ticked.
        /// </summary>
        private static string strPrefKeyForSelectServerId = "SelectServerId";
        private static string strPrefKeyForLastLoginServerId = "LastLoginServerId";
        private static string strPrefKeyForLastLoginServerIdSecond = "LastLoginServerIdSecond";
        private static string strPrefKeyForAccountName = "AccountName";
        private static string strPrefKeyForPassword = "Password";
        private static string strPrefKeyForTouristId = "TouristId";
        private static string strPrefKeyForUserTerms = "NoMoreuserTerms";

        /// <summary>
        /// Starts a fresh LoginTask by name, then clears the game client's state for the return to
        /// login.
        /// </summary>
        public static void ReturnToLogin()
        {
            UITaskManager.Instance.StartUITask<LoginTask>(typeof (LoginTask).Name);
            GameClient.instance.ClearForReturnToLogin();
        }

        /// <summary>
        /// Subscribes the four SDK result events before the base start. OnStop removes the same
        /// four handlers.
        /// </summary>
        protected override bool OnStart()
        {
            UnityEngine.Debug.Log("LoginTask::OnStart");
            var sdkManager = SDKManager.instance;
            sdkManager.EventOnSDKLoginEnd += OnSDKLoginEnd;
            sdkManager.EventOnLoginAgentLoginEnd += OnLoginAgentLoginEnd;
            sdkManager.EventOnLeavePlatform += OnSDKLeavePlatform;
            sdkManager.EventOnP8FastLogin += OnSDKP8FastLogin;

            return base.OnStart();
        }

        /// <summary>
        /// Unregisters network events even when none were registered, because removing a delegate
        /// that is not attached has no effect in C#. It then clears the UI context and removes and
        /// destroys the login layer.
        /// </summary>
        protected override void OnStop()
        {
            UnityEngine.Debug.Log("LoginTask::OnStop");
            UnregisterNetEvent();
            _uiCtrl.ClearContext();
            SceneManager.instance.RemoveFromStack(_uiLayer);
            SceneManager.instance.DestroyLayer(_uiLayer.name);

            var sdkManager = SDKManager.instance;
            sdkManager.EventOnSDKLoginEnd -= OnSDKLoginEnd;
            sdkManager.EventOnLoginAgentLoginEnd -= OnLoginAgentLoginEnd;
            sdkManager.EventOnLeavePlatform -= OnSDKLeavePlatform;
            sdkManager.EventOnP8FastLogin -= OnSDKP8FastLogin;
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            // Finds or creates the LoginUI layer and passes the base task's load-finished callback
            // to the layer's events.
            _uiLayer =
                SceneManager.instance.FindOrCreateLayer("LoginUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("LoginUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            // If no LoginUIController exists, it returns after pushing the layer, so no handler is
            // bound and no update or login path starts.
            SceneManager.instance.PushStack(_uiLayer);
            var loginUICtrls = _uiLayer.GetComponentsInChildren<LoginUIController>(true);
            if (loginUICtrls.Length == 0)
            {
                Debug.LogError("Can't find LoginUIController");
                return;
            }
            // Assigning through the property stores the controller in the base _uiCtrl.
            _loginUICtrl = loginUICtrls[0]; ;

            _loginUICtrl.EventOnReconnectButtonClick += OnReconnectButtonClick;
            _loginUICtrl.EventOnEnterGameButtonClick += OnEnterGameButtonClick;
            _loginUICtrl.EventOnRegisterButtonClick += OnRegisterButtonClick;
            _loginUICtrl.EventOnTouristLoginButtonClick += OnTouristLoginButtonClick;

            _loginUICtrl.EventOnSelectServerButtonClick += OnSelectServerButtonClick;
            _loginUICtrl.EventOnServerItemButtonClick += OnServerItemButtonClick;

            _loginUICtrl.EventOnAccountNameButtonClick += OnAccountNameButtonClick;

            _loginUICtrl.EventOnSeverListCloseButtonClick += OnSeverListCloseButtonClick;

            _loginUICtrl.EventOnLoginInputCloseButtonClick += OnLoginInputCloseButtonClick;
            _loginUICtrl.EventOnLoginInputLoginButtonClick += OnLoginInputLoginButtonClick;
            _loginUICtrl.EventOnLoginInputRegisterButtonClick += OnLoginInputRegisterButtonClick;

            _loginUICtrl.EventOnRegisterCloseButtonClick += OnRegisterCloseButtonClick;
            _loginUICtrl.EventOnRegisterAndLoginButtonClick += OnRegisterAndLoginButtonClick;

            _loginUICtrl.EventOnUpdateMsgCancelButtonClick += OnUpdateMsgCancelButtonClick;
            _loginUICtrl.EventOnUpdateMsgConfirmButtonClick += OnUpdateMsgConfirmButtonClick;

            _loginUICtrl.EventOnRedownloadCorfirmButtonClick += OnRedownloadCorfirmButtonClick;
            _loginUICtrl.EventOnServerAnnoucementConfirmButtonClick += OnServerAnnoucementConfirmButtonClick;

			// Keeps the event button hidden before the user-terms handlers are bound.
			_loginUICtrl.ShowBaidu91EventButton(false);
            _loginUICtrl.EventOnUserTermsAgreeButtonClick += OnUserTermsAgreeButtonClick;
            _loginUICtrl.EventOnUserTermsDisagreeButtonClick += OnUserTermsDisagreeButtonClick;

            // Fills the view, then unblocks input so the buttons respond.
            UpdateDynamicDataToView(string.Empty);
            UnblockUIInput();

            _loginUICtrl.SetVersion(QuaterexDownloadManager.Instance.GetDownloadClientVersionSeq());

            AudioManager.Instance.PlayBackGroundMusic(GameClient.instance.preferences.StrMainSceneBackground);
            // The first launch shows tip 0 and sets FirstLoginGame to 1. Later launches pick an
            // index from 1 to Length-1, because the int Random.Range excludes its maximum; with 5
            // tips the index is 1 to 4.
            int firstLoginGame = PlayerPrefs.GetInt("FirstLoginGame", 0);
            if (firstLoginGame == 0)
            {
                _loginUICtrl.SetLoginTips(GameClient.instance.preferences.StrLoginTips[0]);
                PlayerPrefs.SetInt("FirstLoginGame", 1);
            }
            else
            {
                int count = GameClient.instance.preferences.StrLoginTips.Length;
                int index = UnityEngine.Random.Range(1, count);
                _loginUICtrl.SetLoginTips(GameClient.instance.preferences.StrLoginTips[index]);
            }

            // Three start paths. With patch skipping and the preference IP, it goes straight to a
            // fixed server. With patch skipping alone, it downloads only the server list, which
            // OnTick polls. Otherwise it runs the full update check.
            if (GameClient.instance.preferences.SkipUpdatePatchFiles)
            {
                if (GameClient.instance.preferences.UsePrefIPPort)
                {
                    ShowWaitForLoginUIWithSetting();
                }
                else
                {
                    // Turns polling on so OnTick can see the server-list download finish.
                    _checkAndUpdating = true;
                    _loginUICtrl.SwitchMode("LoginMsg");
                    _loginUICtrl.SetLoginMsg(GameClient.instance.preferences.StrDownloadingServerList);
                    QuaterexDownloadManager.Instance.StartDownloadServerList();
                }
            }
            else
            {
                StartCheckAndUpdate();
            }
        }

        /// <summary>
        /// Both overrides return false, so the base task neither reloads dynamic resources nor
        /// refreshes the dynamic data cache for this task.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            return false;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        /// <summary>
        /// Shared by the normal start and the reconnect button. It initializes the download manager
        /// with the root URL, starts downloading, reports the event and shows the checking message.
        /// </summary>
        private void StartCheckAndUpdate()
        {
            _checkAndUpdating = true;
            QuaterexDownloadManager.Instance.Initlize(GameClient.instance.preferences.DownloadRootURL);
            QuaterexDownloadManager.Instance.StartDownload();
            DataEyeManger.instance.OnEvent("StartCheckAndUpdate");
            _loginUICtrl.SwitchMode("LoginMsg");
            _loginUICtrl.SetLoginMsg(GameClient.instance.preferences.StrCheckingForUpdate);
        }

        /// <summary>
        /// Coroutines are ticked first so login coroutines advance even when no download is being
        /// polled. The method returns true on every path.
        /// </summary>
        protected override bool OnTick()
        {
            _corutineHelper.Tick();

            if (_checkAndUpdating)
            {
                QuaterexDownloadManager.Instance.Tick();
                // Swaps the previous and current states, so the switch below reacts to the state
                // that was current last tick while comparing it with the state now.
                var oldDownloadState = _oldDownloadState;
                _oldDownloadState = (QuaterexDownloadManager.StateId)QuaterexDownloadManager.Instance.State;
                switch (oldDownloadState)
                {
                    case QuaterexDownloadManager.StateId.None:
                    case QuaterexDownloadManager.StateId.Inited:
                    case QuaterexDownloadManager.StateId.DownloadMD5ForMD5File:
                    case QuaterexDownloadManager.StateId.DownloadMD5ListFile:
                        // A check error shows the reconnect panel and stops polling. Only the
                        // reconnect button starts the check again.
                        if (QuaterexDownloadManager.Instance.ErrCode != QuaterexDownloadManager.ErrCodeId.OK)
                        {
                            Debug.LogError("QuaterexDownloadManager.Instance.ErrCode = " + QuaterexDownloadManager.Instance.ErrCode);

                            _loginUICtrl.SwitchMode("ReconnectMsg");
                            _loginUICtrl.SetReconnectMsg(GameClient.instance.preferences.StrCheckingForUpdateFail);
                            _checkAndUpdating = false;
                            return true;
                        }
                        // An update is needed. It shows the byte count awaiting confirmation, and
                        // OnUpdateMsgConfirmButtonClick starts the data-file download.
                        if (QuaterexDownloadManager.Instance.State == QuaterexDownloadManager.StateId.WaitForStartDownLoadDataFiles)
                        {
                            _loginUICtrl.SwitchMode("UpdateConfirmMsg");

                            _loginUICtrl.SetUpdateSize(QuaterexDownloadManager.Instance.ByteWaitForDownload);
                            DataEyeManger.instance.OnEvent("WaitForStartDownLoadDataFiles");
                        }
                        else if (QuaterexDownloadManager.Instance.State == QuaterexDownloadManager.StateId.DataUpdateComplete)
                        {
                            // Data is current, but the downloaded client version differs from the
                            // configured ClientVersion, so the redownload prompt is shown. No case
                            // handles DataUpdateComplete as the previous state, so later ticks do
                            // nothing more here.
                            if (String.Compare(QuaterexDownloadManager.Instance.GetDownloadClientVersion(), GameClient.instance.preferences.ClientVersion) != 0)
                            {
                                _loginUICtrl.SwitchMode("RedownloadMsg");
                            }
                            else
                            {
                                // The preference IP bypasses the server list, and
                                // ShowWaitForLoginUI clears _checkAndUpdating.
                                if (GameClient.instance.preferences.UsePrefIPPort)
                                {
                                    ShowWaitForLoginUIWithSetting();
                                    return true;
                                }
                                DataEyeManger.instance.OnEvent("StartDownloadServerListAfterUpdate");
                                _loginUICtrl.SetLoginMsg(GameClient.instance.preferences.StrDownloadingServerList);
                                // Starts the server-list download. The DownloadServerList case
                                // handles it once that state has been recorded as the previous
                                // state.
                                QuaterexDownloadManager.Instance.StartDownloadServerList();
                            }
                        }
                        break;
                    // Reached while waiting for confirmation or while data files download.
                    case QuaterexDownloadManager.StateId.WaitForStartDownLoadDataFiles:
                    case QuaterexDownloadManager.StateId.DownLoadDataFiles:
                        if (QuaterexDownloadManager.Instance.ErrCode != QuaterexDownloadManager.ErrCodeId.OK)
                        {
                            Debug.LogError("QuaterexDownloadManager.Instance.ErrCode = " + QuaterexDownloadManager.Instance.ErrCode);
                            _loginUICtrl.SwitchMode("ReconnectMsg");
                            _loginUICtrl.SetReconnectMsg(GameClient.instance.preferences.StrDownloadingDataFilesFail);
                            _checkAndUpdating = false;
                            return true;
                        }
                        if (QuaterexDownloadManager.Instance.State == QuaterexDownloadManager.StateId.DataUpdateComplete)
                        {
                            // Uses the same version comparison as the earlier DataUpdateComplete
                            // branch.
                            if (String.Compare(QuaterexDownloadManager.Instance.GetDownloadClientVersion(), GameClient.instance.preferences.ClientVersion) != 0)
                            {
                                _loginUICtrl.SwitchMode("RedownloadMsg");
                            }
                            else
                            {
                                if (GameClient.instance.preferences.UsePrefIPPort)
                                {
                                    ShowWaitForLoginUIWithSetting();
                                    return true;
                                }
                                DataEyeManger.instance.OnEvent("StartDownloadServerListAfterUpdate");
                                _loginUICtrl.SetLoginMsg(GameClient.instance.preferences.StrDownloadingServerList);
                                QuaterexDownloadManager.Instance.StartDownloadServerList();
                            }
                        }
                        else if (QuaterexDownloadManager.Instance.State == QuaterexDownloadManager.StateId.DownLoadDataFiles)
                        {
                            _loginUICtrl.SwitchMode("Updateing");
                            _loginUICtrl.SetUpdateMsg(GameClient.instance.preferences.StrDownloadingDataFiles);

                            // Progress is (downloaded + in-flight bytes) / bytes to download. For
                            // example, 30 MB done plus 2 MB in flight out of 64 MB gives 0.5.
                            // Multiplying by 1.0f makes the division floating-point instead of
                            // integer.
                            float updateProcessValue =
                                (QuaterexDownloadManager.Instance.ByteDownloaded + QuaterexDownloadManager.Instance.ByteDownloading)*
                                1.0f/QuaterexDownloadManager.Instance.ByteWaitForDownload;
                            _loginUICtrl.SetUpdateProcess(updateProcessValue);
                            _loginUICtrl.SetUpdateSpeed(QuaterexDownloadManager.Instance.GetDataFilesDownLoadSpeed());
                        }
                        break;
                    // The server list is downloading.
                    case QuaterexDownloadManager.StateId.DownloadServerList:
                        if (QuaterexDownloadManager.Instance.ErrCode != QuaterexDownloadManager.ErrCodeId.OK)
                        {
                            Debug.LogError("QuaterexDownloadManager.Instance.ErrCode = " + QuaterexDownloadManager.Instance.ErrCode);
                            _loginUICtrl.SwitchMode("ReconnectMsg");
                            _loginUICtrl.SetReconnectMsg(GameClient.instance.preferences.StrDownloadingServerListFail);
                            _checkAndUpdating = false;
                            return true;
                        }
                        if (QuaterexDownloadManager.Instance.State ==
                            QuaterexDownloadManager.StateId.DownloadServerListOk)
                        {
                            // first login?
                            if (!PlayerPrefs.HasKey(strPrefKeyForUserTerms) || PlayerPrefs.GetInt(strPrefKeyForUserTerms) == 0)
                            {
                                // The terms dialog opens over the login UI, and the flow below
                                // continues without waiting for an answer.
                                ShowUserTermsDialog();
                            }

                            // check history record
                            int last_loginserver_id = PlayerPrefs.GetInt(strPrefKeyForLastLoginServerId);
                            ServerListItem server = QuaterexDownloadManager.Instance.GetServerListItem(last_loginserver_id);
                            if (server == null)
                            {
                                server = QuaterexDownloadManager.Instance.GetRecommendServerListItem();
                            }
                            // Having no server at all is reported as a server-list failure.
                            if (server == null)
                            {
                                Debug.LogError("GetFirstServerListItem = null");
                                _loginUICtrl.SwitchMode("ReconnectMsg");
                                _loginUICtrl.SetReconnectMsg(GameClient.instance.preferences.StrDownloadingServerListFail);
                                _checkAndUpdating = false;

                                return true;
                            }

                            ShowWaitForLoginUI(server);

                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Ends polling, records the chosen server id under SelectServerId, reloads the saved
        /// credentials and shows the wait-for-login panel. The register button appears when no
        /// account is stored. SDK mode hides the account-name button, and other modes hide the
        /// tourist button.
        /// </summary>
        void ShowWaitForLoginUI(ServerListItem server)
        {
            _checkAndUpdating = false;
            _loginServer = server;
            PlayerPrefs.SetInt(strPrefKeyForSelectServerId, _loginServer.ServerId);

            PlayerPrefs.Save();
            _userId = PlayerPrefs.GetString(strPrefKeyForAccountName);
            _passwd = PlayerPrefs.GetString(strPrefKeyForPassword);
            _touristId = PlayerPrefs.GetString(strPrefKeyForTouristId);

            _loginUICtrl.SwitchMode("WaitForLogin");
            _loginUICtrl.SetLoginServerName(_loginServer.ServerName);

            if (string.IsNullOrEmpty(_userId))
            {
                _loginUICtrl.SetRegisterButtonActive();
            }
            else
            {
                _loginUICtrl.SetLoginAccountName(_userId);
            }

            if (GameClient.instance.preferences.WorkWithPlatformSDK)
            {
                _loginUICtrl.HideAccountNameButton();
            }
            else
            {
                _loginUICtrl.ShowTouristLoginButton(false);
            }
        }

        /// <summary>
        /// Builds a server with id 1 and the IP and port from preferences. Its state is OpenedNew,
        /// so OnEnterGameButtonClickImpl accepts it. The terms dialog is shown first on the same
        /// condition as after the server-list download.
        /// </summary>
        void ShowWaitForLoginUIWithSetting()
        {
            if (!PlayerPrefs.HasKey(strPrefKeyForUserTerms) || PlayerPrefs.GetInt(strPrefKeyForUserTerms) == 0)
            {
                ShowUserTermsDialog();
            }
            var server = new ServerListItem();
            server.ServerId = 1;
            server.IP = GameClient.instance.preferences.ServerIP;
            server.Port = GameClient.instance.preferences.ServerPort;
            server.ServerName = "TestServer";
            server.State = ServerListItem.ServerListItemState.OpenedNew;
            ShowWaitForLoginUI(server);
        }

        void ShowUserTermsDialog()
        {
            _loginUICtrl.ShowUserTermsDialog();
        }

        /// <summary>
        /// These handlers report connection failures, the auth result, the config MD5 check and
        /// player init end. StartGameLogin unregisters before registering, so repeated attempts
        /// attach each handler once.
        /// </summary>
        void RegisterNetEvent()
        {
            GameClient.instance.playerContext.EventOnDisconnected += OnDisconnected;
            GameClient.instance.playerContext.EventOnConnectFail += OnConnectFail;
            GameClient.instance.playerContext.EventOnRecvDataFail += OnRecvDataFail;
            GameClient.instance.playerContext.EventOnSendDataFail += OnSendDataFail;
            GameClient.instance.playerContext.EventOnLoginByAuthTokenAck += OnLoginByAuthTokenAck;
            GameClient.instance.playerContext.EventOnConfigDataMD5Ntf += OnConfigDataMD5Ntf;
            GameClient.instance.playerContext.EventOnPlayerInitEndNtf += OnPlayerInitEndNtf;
        }

        void UnregisterNetEvent()
        {
            GameClient.instance.playerContext.EventOnDisconnected -= OnDisconnected;
            GameClient.instance.playerContext.EventOnConnectFail -= OnConnectFail;
            GameClient.instance.playerContext.EventOnRecvDataFail -= OnRecvDataFail;
            GameClient.instance.playerContext.EventOnSendDataFail -= OnSendDataFail;
            GameClient.instance.playerContext.EventOnLoginByAuthTokenAck -= OnLoginByAuthTokenAck;
            GameClient.instance.playerContext.EventOnConfigDataMD5Ntf -= OnConfigDataMD5Ntf;
            GameClient.instance.playerContext.EventOnPlayerInitEndNtf -= OnPlayerInitEndNtf;
        }

        /// <summary>
        /// Repeats the start-path choice made in OnLoadResComplete, so a failure at any stage can
        /// be retried from the beginning.
        /// </summary>
        void OnReconnectButtonClick()
        {
            Debug.Log("LoginTask::OnReconnectButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCommonButtonSound);
            if (GameClient.instance.preferences.SkipUpdatePatchFiles)
            {
                if (GameClient.instance.preferences.UsePrefIPPort)
                {
                    ShowWaitForLoginUIWithSetting();
                }
                else
                {
                    DataEyeManger.instance.OnEvent("StartDownloadServerList");
                    _checkAndUpdating = true;
                    _loginUICtrl.SwitchMode("LoginMsg");
                    _loginUICtrl.SetLoginMsg(GameClient.instance.preferences.StrDownloadingServerList);
                    QuaterexDownloadManager.Instance.StartDownloadServerList();
                }
            }
            else
            {
                StartCheckAndUpdate();
            }
        }

        /// <summary>
        /// Marks the attempt as tourist, then reuses the enter-game checks and flow.
        /// </summary>
        void OnTouristLoginButtonClick()
        {
            _isTouristLogin = true;
            OnEnterGameButtonClick();
        }

        /// <summary>
        /// If the common or the server announcement is present, it shows the announcement panel,
        /// whose confirm button calls OnEnterGameButtonClickImpl. Without announcements, a NotOpen
        /// server gets a tip box instead of a login.
        /// </summary>
        void OnEnterGameButtonClick()
        {
            Debug.Log("LoginTask::OnEnterGameButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrFunctionButtonSound);
            if (_loginServer == null)
            {
                return;
            }

            string commonServerListAnnouncement =
                QuaterexDownloadManager.Instance.GetCommonServerListAnnouncement();
            if (String.IsNullOrEmpty(commonServerListAnnouncement) && String.IsNullOrEmpty(_loginServer.Announcement))
            {
                if (_loginServer.State == ServerListItem.ServerListItemState.NotOpen)
                {
                    TipsBoxTask.Show("Server not have announcement and NotOpen");
                }
                else
                {
                    OnEnterGameButtonClickImpl();
                }
            }
            else
            {
                _loginUICtrl.SwitchMode("ServerAnnouncement");
                _loginUICtrl.SetServerAnnouncement(_loginServer, commonServerListAnnouncement);
            }
        }

        /// <summary>
        /// Only the three Opened states proceed; any other state returns to the wait-for-login
        /// panel. SDK mode either starts SDK login or, for tourists, starts the tourist coroutine.
        /// Non-SDK mode asks for credentials when none are stored, or logs in with a null token so
        /// StartGameLogin builds a fake one.
        /// </summary>
        void OnEnterGameButtonClickImpl()
        {
            if (_loginServer == null)
            {
                return;
            }
            switch (_loginServer.State)
            {
                case ServerListItem.ServerListItemState.OpenedNew:
                case ServerListItem.ServerListItemState.OpenedNormal:
                case ServerListItem.ServerListItemState.OpenedFull:
                    break;
                default:
                    _loginUICtrl.SwitchMode("WaitForLogin");
                    return;
            }

            if (GameClient.instance.preferences.WorkWithPlatformSDK)
            {
                if (!_isTouristLogin)
                {
                    if (SDKManager.instance.Inited)
                    {
                        Debug.Log(String.Format("LoginTask:StartSDKLogin {0}", DateTime.Now));
                        // Input stays blocked until OnSDKLoginEnd fails, OnSDKLeavePlatform fires
                        // or OnLoginAgentLoginEnd runs.
                        BlockUIInput();
                        SDKManager.instance.StartSDKLogin();
                    }
                    else
                    {
                        Debug.LogError("LoginTask::OnEnterGameButtonClick !SDKManager.instance.Inited");
                    }
                }
                else
                {
                    BlockUIInput();
                    if (String.IsNullOrEmpty(_touristId))
                    {
                        // The tourist id is created only when none was stored, so the same device
                        // reuses it across runs once StartGameLogin saves it.
                        _touristId = System.Guid.NewGuid().ToString();
                    }

                    Debug.Log("LoginTask::OnEnterGameButtonClick   userId-- " + _touristId);
                    _corutineHelper.StartCorutine(StartTouristLogin());
                }
            }
            else
            {
                if (String.IsNullOrEmpty(_userId))
                {
                    _loginUICtrl.SwitchMode("LoginInput");
                }
                else
                {
                    _corutineHelper.StartCorutine(StartGameLogin(null,
                        _loginServer == null ? null : _loginServer.RealmId, (bool lret) => { }));
                }
            }
        }

        /// <summary>
        /// Shows the loading message, waits 30 helper ticks, then asks the login agent to log in
        /// with the tourist id. The result arrives in OnLoginAgentLoginEnd.
        /// </summary>
        IEnumerator StartTouristLogin()
        {
            _loginUICtrl.SwitchMode("LoginMsg");
            _loginUICtrl.SetLoginMsg(GameClient.instance.preferences.StrInitlizeForGameStart);
            for (int i = 0; i < 30; ++i)
            {
                yield return null;
            }
            string loginAgentLoginString = "?code=" + _touristId;
            SDKManager.instance.StartLoginAgentLogin(_touristId, loginAgentLoginString);
        }

        /// <summary>
        /// In SDK mode, registering is done through SDK login. Otherwise the register panel opens.
        /// </summary>
        void OnRegisterButtonClick()
        {
            Debug.Log("LoginTask::OnRegisterButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrFunctionButtonSound);
            if (GameClient.instance.preferences.WorkWithPlatformSDK)
            {
                if (SDKManager.instance.Inited)
                {
                    SDKManager.instance.StartSDKLogin();
                }
                else
                {
                    Debug.LogError("LoginTask::OnRegisterButtonClick !SDKManager.instance.Inited");
                }
            }
            else
            {
                _loginUICtrl.SwitchMode("Register");
            }
        }

        /// <summary>
        /// Does nothing in preference-IP mode, where no server list was downloaded. Missing
        /// last-server keys default to -1 and are passed to the lookup as they are.
        /// </summary>
        void OnSelectServerButtonClick()
        {
            Debug.Log("LoginTask::OnSelectServerButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }

            if (GameClient.instance.preferences.UsePrefIPPort)
            {
                return;
            }

            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCommonButtonSound);
            int lastLoginServerId = PlayerPrefs.GetInt(strPrefKeyForLastLoginServerId, -1);
            int lastLoginServerId2 = PlayerPrefs.GetInt(strPrefKeyForLastLoginServerIdSecond, -1);

            var lastLoginServer = QuaterexDownloadManager.Instance.GetServerListItem(lastLoginServerId);
            var lastLoginServer2 = QuaterexDownloadManager.Instance.GetServerListItem(lastLoginServerId2);
            var serverListItems = QuaterexDownloadManager.Instance.DownloadedServerListInfo.ServerItemList;
            _loginUICtrl.SwitchMode("ServerList");
            _loginUICtrl.UpdateServerList(lastLoginServer, lastLoginServer2, serverListItems);
        }

        /// <summary>
        /// Has no input-block or task-state guard. Both log branches only log. The choice is
        /// persisted as the last server only after a successful auth in OnLoginByAuthTokenAck.
        /// </summary>
        void OnServerItemButtonClick(LoginServerListItemUIController loginServerUIController)
        {
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCommonButtonSound);
            Debug.Log("LoginTask :: OnServerButtonClick");
            var loginServer = loginServerUIController.mServerListItem;
            if (String.IsNullOrEmpty(loginServer.Announcement))
            {
                Debug.Log("LoginTask :: OnServerButtonClick : " + "ConmmenAnnoncement: "+loginServer.Announcement);
            }
            else
            {
                Debug.Log("LoginTask :: OnServerButtonClick : " + "ServerAnnoncement: "+loginServer.Announcement);
            }
            _loginServer = loginServer;
            _loginUICtrl.SetLoginServerName(_loginServer.ServerName);
            _loginUICtrl.SwitchMode("WaitForLogin");
        }

        /// <summary>
        /// SDK mode blocks input and asks the SDK to switch accounts. Other modes open the
        /// credential panel prefilled with the stored values.
        /// </summary>
        void OnAccountNameButtonClick()
        {
            Debug.Log("LoginTask::OnAccountNameLabelClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCommonButtonSound);
            if (GameClient.instance.preferences.WorkWithPlatformSDK)
            {
                BlockUIInput();
                if (SDKManager.instance.Inited)
                {
                    SDKManager.instance.SwitchAccount();
                }
                else
                {
                    Debug.LogError("LoginTask::OnAccountNameButtonClick !SDKManager.instance.Inited");
                }
            }
            else
            {
                _loginUICtrl.SwitchMode("LoginInput");
                _loginUICtrl.SetAccountInput(_userId);
                _loginUICtrl.SetPasswardInput(_passwd);
            }
        }

        void OnSeverListCloseButtonClick()
        {
            Debug.Log("LoginTask::OnSeverListCloseButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }

            _loginUICtrl.SwitchMode("WaitForLogin");
        }

        void OnLoginInputCloseButtonClick()
        {
            Debug.Log("LoginTask::OnLoginInputCloseButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCancelButtonSound);
            _loginUICtrl.SwitchMode("WaitForLogin");
        }

        /// <summary>
        /// Takes the typed credentials and starts login with a null token. StartGameLogin saves
        /// these credentials before any result is known.
        /// </summary>
        void OnLoginInputLoginButtonClick()
        {
            Debug.Log("LoginTask::OnLoginInputLoginButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrFunctionButtonSound);
            _userId = _loginUICtrl.GetAccountInput();
            _passwd = _loginUICtrl.GetPasswardInput();

            _corutineHelper.StartCorutine(StartGameLogin(null,
                        _loginServer == null ? null : _loginServer.RealmId, (bool lret) => { }));
        }

        void OnLoginInputRegisterButtonClick()
        {
            Debug.Log("LoginTask::OnLoginInputRegisterButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrFunctionButtonSound);
            _loginUICtrl.SwitchMode("Register");
        }

        void OnRegisterCloseButtonClick()
        {
            Debug.Log("LoginTask::OnRegisterCloseButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCancelButtonSound);
            _loginUICtrl.SwitchMode("WaitForLogin");
        }

        void OnRegisterAndLoginButtonClick()
        {
            Debug.Log("LoginTask::OnRegisterAndLoginButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrFunctionButtonSound);
        }

        /// <summary>
        /// Declining the update quits the application.
        /// </summary>
        void OnUpdateMsgCancelButtonClick()
        {
            Debug.Log("LoginTask::OnUpdateMsgCancelButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCancelButtonSound);
            Debug.LogError("UnityEngine.Application.Quit");
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// Resets the progress display to 0 before starting the download. OnTick then updates it
        /// while the state is DownLoadDataFiles.
        /// </summary>
        void OnUpdateMsgConfirmButtonClick()
        {
            Debug.Log("LoginTask::OnUpdateMsgConfirmButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCommonButtonSound);
            _loginUICtrl.SwitchMode("Updateing");
            _loginUICtrl.SetUpdateMsg(GameClient.instance.preferences.StrDownloadingDataFiles);
            _loginUICtrl.SetUpdateProcess(0);
            _loginUICtrl.SetUpdateSpeed(QuaterexDownloadManager.Instance.GetDataFilesDownLoadSpeed());

            DataEyeManger.instance.OnEvent("StartDownloadDataFiles");
            QuaterexDownloadManager.Instance.StartDownloadDataFiles();
        }

        /// <summary>
        /// Quits only when the SDK reports that it started the redownload; otherwise the prompt
        /// stays on screen.
        /// </summary>
        private void OnRedownloadCorfirmButtonClick()
        {
            Debug.Log("LoginTask::OnRedownloadCorfirmButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCommonButtonSound);

            if (SDKManager.instance.GotoRedownloadPackage())
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Goes through OnEnterGameButtonClickImpl, which checks the server state again.
        /// </summary>
        private void OnServerAnnoucementConfirmButtonClick()
        {
            Debug.Log("LoginTask::OnServerAnnoucementConfirmButtonClick");
            if (IsBlockUIInput() || state != TaskState.Running)
            {
                return;
            }
            AudioManager.Instance.PlaySound(GameClient.instance.preferences.StrCommonButtonSound);
            OnEnterGameButtonClickImpl();
        }

        void OnBaidu91EventButtonClick()
        {
            Application.OpenURL("http://m.18183.com/ppjh/?=18183");
        }

        /// <summary>
        /// The flag is stored only when the don't-show-again box is ticked, so otherwise the dialog
        /// appears again on the next run.
        /// </summary>
        void OnUserTermsAgreeButtonClick()
        {
            Debug.Log("LoginTask::OnUserTermsAgreeButtonClick");

            if (_loginUICtrl.IsUserTermsNoMore)
            {
                PlayerPrefs.SetInt(strPrefKeyForUserTerms, 1);
            }
            _loginUICtrl.HideUserTermsDialog();
        }

        /// <summary>
        /// Declining the terms quits the application.
        /// </summary>
        void OnUserTermsDisagreeButtonClick()
        {
            Debug.Log("LoginTask::OnUserTermsDisagreeButtonClick");
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// Blocks input, saves credentials, and after 2 ticks shows the loading message.
        /// Non-tourist logins then wait 30 yields. Next it runs client initialization, registers
        /// network events and sends the auth login to the selected server. onEnd(true) means only
        /// that the request was sent; the result arrives in OnLoginByAuthTokenAck.
        /// </summary>
        protected IEnumerator StartGameLogin(string authToken, string loginRealmId, Action<bool> onEnd)
        {
            Debug.Log(String.Format("LoginTask.StartGameLogin t={0}", DateTime.Now));
            BlockUIInput();
            PlayerPrefs.SetString(strPrefKeyForAccountName, _userId);
            PlayerPrefs.SetString(strPrefKeyForPassword, _passwd);
            PlayerPrefs.SetString(strPrefKeyForTouristId, _touristId);
            PlayerPrefs.Save();
            ExecAfterTicks(() =>
            {
                _loginUICtrl.SwitchMode("LoginMsg");
                _loginUICtrl.SetLoginMsg(GameClient.instance.preferences.StrInitlizeForGameStart);
            }, 2);
            if (!_isTouristLogin)
            {
                for (int i = 0; i < 30; ++i)
                {
                    yield return null;
                }
            }
            bool ret = false;

            // Steps the initialization enumerator one MoveNext per helper tick and discards what
            // it yields. The lambda captures its success flag into ret.
            IEnumerator iter = GameClient.instance.InitlizeForGameStart((lret) => { ret = lret; });
            while (iter.MoveNext())
            {
                yield return null;
            }
            if (!ret)
            {
                Debug.LogError("InitlizeForGameStart fail");
                _loginUICtrl.SwitchMode("ReconnectMsg");
                _loginUICtrl.SetReconnectMsg(GameClient.instance.preferences.StrInitlizeForGameStartFail);

                UnblockUIInput();

                onEnd(false);
                yield break;
            }

            // Unregistering first prevents duplicate handlers when login is retried.
            UnregisterNetEvent();
            RegisterNetEvent();

            Debug.Log(String.Format("LoginTask.StartGameLogin InitlizeForGameStart end t={0}", DateTime.Now));
            _loginUICtrl.SetLoginMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("LoginUI_Connecting").Value);

            DataEyeManger.instance.OnLoginSuccess();

            // Without a token from the login agent, a fake token is built from the stored id and
            // password.
            if (string.IsNullOrEmpty(authToken))
            {
                GameClient.instance.UserUID = _userId;
                authToken = GameClient.instance.playerContext.CreateFakeAuthToken(_userId, _passwd, "play8MobileSDK");
            }

            GameClient.instance.playerContext.StartGameAuthLogin(_loginServer.IP,
                _loginServer.Port, authToken, loginRealmId);
            onEnd(true);
        }

        /// <summary>
        /// A result of 0 requests player info and updates the last-server history. Input stays
        /// blocked until OnPlayerInitEndNtf stops the task or an error handler unblocks it. Any
        /// other result unblocks input and shows a reconnect message.
        /// </summary>
        private void OnLoginByAuthTokenAck(int result)
        {
            Debug.Log(System.String.Format("LoginTask.OnLoginByAuthTokenAck t={0}", DateTime.Now));
            if (result == 0)
            {
                _loginUICtrl.SwitchMode("LoginMsg");
                _loginUICtrl.SetLoginMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("AuthLoginOk").Value);
                PlayerInfoReq req = new PlayerInfoReq();
                if (!GameClient.instance.serverConnection.SendMessage(req))
                {
                    _loginUICtrl.SwitchMode("ReconnectMsg");
                    _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SendMessageFail").Value);
                    UnblockUIInput();
                    Debug.LogError("SendMessage PlayerInfoReq fail");
                    return;
                }
                // save last select serverId
                int lastSelectServerId1 = PlayerPrefs.GetInt(strPrefKeyForLastLoginServerId, -1);
                if (lastSelectServerId1 != -1)
                {
                    if (lastSelectServerId1 != _loginServer.ServerId)
                    {
                        PlayerPrefs.SetInt(strPrefKeyForLastLoginServerId, _loginServer.ServerId);
                        PlayerPrefs.SetInt(strPrefKeyForLastLoginServerIdSecond, lastSelectServerId1);
                    }
                    else
                    {
                        Debug.Log("Select Server is Last Server");
                    }
                }
                else
                {
                    PlayerPrefs.SetInt(strPrefKeyForLastLoginServerId, _loginServer.ServerId);
                }
                PlayerPrefs.Save();
            }
            else
            {
                UnblockUIInput();
                _loginUICtrl.SwitchMode("ReconnectMsg");
                // Known negative codes map to string-table keys, with -2 and -3 sharing one
                // message. Other codes show the generic text followed by the number, as in
                // "text:-5".
                switch (result)
                {
                    case (-1):
                        _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnLoginByAuthTokenAckResult_Unknown").Value);
                        break;
                    case (-2):
                        _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnLoginByAuthTokenAckResult_WrongServer").Value);
                        break;

                    case (-3):
                        _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnLoginByAuthTokenAckResult_WrongServer").Value);
                        break;
                    case (-4):
                        _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnLoginByAuthTokenAckClientVersionError").Value);
                        break;
                    case (-8):
                        _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnLoginByAuthTokenAckTestAccountError").Value);
                        break;
                    case (-9):
                        _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnLoginByAuthTokenAckBanAccount").Value);
                        break;
                    default:
                        _loginUICtrl.SetReconnectMsg(String.Format("{0}:{1}", LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnLoginByAuthTokenAckResult").Value, result));
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the MD5 result for OnPlayerInitEndNtf. With ForceValidateConfigMD5 set, a failure
        /// shows the reconnect panel.
        /// </summary>
        private void OnConfigDataMD5Ntf(bool isSuccess)
        {
            _configMd5CheckResult = isSuccess;
            if (GameClient.instance.preferences.ForceValidateConfigMD5 && !_configMd5CheckResult)
            {
                Debug.LogError("OnConfigDataMD5Ntf fail");
                UnblockUIInput();
                _loginUICtrl.SwitchMode("ReconnectMsg");
                _loginUICtrl.SetReconnectMsg(GameClient.instance.preferences.StrConfigMD5CheckFail);
            }
            else
            {
                Debug.Log("OnConfigDataMD5Ntf success");
            }
        }

        /// <summary>
        /// Stop runs first, unregistering events and destroying the login layer, before the next
        /// task starts. A new character (guide step 0 and level 1) sees the opening task once per
        /// account on this device, tracked by the "&lt;userId&gt;:IsOPPlayed" key, unless
        /// ReturnToLoginNow sends it back to login. Everyone else goes to the main scene.
        /// </summary>
        private void OnPlayerInitEndNtf()
        {
            Debug.Log("LoginTask OnPlayerInitEndNtf");
            if (GameClient.instance.preferences.ForceValidateConfigMD5 && !_configMd5CheckResult)
            {
                return;
            }

            Stop();

            GameClient.instance.LoginServer = _loginServer;

            if (GameClient.instance.preferences.WorkWithPlatformSDK)
            {
                SDKManager.instance.CreateGameRole(GameClient.instance.UserUID, GameClient.instance.playerContext.bjName,
                    GameClient.instance.playerContext.bjLevel.ToString(), _loginServer.ServerId, _loginServer.ServerName);
            }
            DataEyeManger.instance.SetAccount();

            if (GameClient.instance.playerContext.UserGuideCurrStep == 0 && GameClient.instance.playerContext.bjLevel == 1)
            {
                //第一次进入游戏 打断播放的背景音乐
                AudioManager.Instance.StopBackGroundMusic();

                if (MainSceneUITask.ReturnToLoginNow)
                {
                    Debug.Log("UserGuideUiTaskBase::OnStart    ReturnToLoginNow");
                    MainSceneUITask.ReturnToLoginNow = false;
                    LoginTask.ReturnToLogin();
                }
                else
                {
                    string key = string.Format("{0}:{1}", _userId, "IsOPPlayed");
                    if (PlayerPrefs.GetInt(key) == 0)
                    {
                        PlayerPrefs.SetInt(key, 1);
                        PlayerPrefs.Save();

                        var task = UITaskManager.Instance.StartUITask<OpeningUITask>(typeof (OpeningUITask).Name);
                    }
                    else
                    {
                        var task = UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof (MainSceneUITask).Name, mainTask =>
                        { mainTask.SetupForStart(true); });
                    }
                }

            }
            else
            {
                var task = UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof (MainSceneUITask).Name, mainTask => { mainTask.SetupForStart(true); });
            }
        }

        /// <summary>
        /// This and the next three handlers share one pattern: show the reconnect panel with the
        /// matching string-table text and unblock input.
        /// </summary>
        private void OnConnectFail()
        {
            _loginUICtrl.SwitchMode("ReconnectMsg");
            _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnConnectFail").Value);
            UnblockUIInput();
        }

        private void OnDisconnected()
        {
            _loginUICtrl.SwitchMode("ReconnectMsg");
            _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnDisconnected").Value);
            UnblockUIInput();
        }

        protected void OnSendDataFail()
        {
            _loginUICtrl.SwitchMode("ReconnectMsg");
            _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnSendDataFail").Value);
            UnblockUIInput();
        }

        protected void OnRecvDataFail()
        {
            _loginUICtrl.SwitchMode("ReconnectMsg");
            _loginUICtrl.SetReconnectMsg(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("OnRecvDataFail").Value);
            UnblockUIInput();
        }

        /// <summary>
        /// Unblocks input first. On success, it publishes the uid, token and tourist flag to
        /// GameClient, then starts game login with the agent's token. The callback shows the SDK
        /// toolbar only for a successful non-tourist start and clears the tourist flag. Failure
        /// shows a tip box.
        /// </summary>
        private void OnLoginAgentLoginEnd(int ret, string uid, string authToken)
        {
            Debug.Log(String.Format("LoginTask:OnLoginAgentLoginEnd ret={0} uid={1} t={2}",
                ret, uid, DateTime.Now));
            UnblockUIInput();
            if (ret == 0)
            {
                _userId = uid;
                GameClient.instance.UserUID = uid;
                GameClient.instance.AuthToken = authToken;
                GameClient.instance.IsTouristLogin = _isTouristLogin;
                _corutineHelper.StartCorutine(StartGameLogin(authToken, _loginServer == null ? null : _loginServer.RealmId, (lret) =>
                {
                    if (lret && !_isTouristLogin)
                    {
                        SDKManager.instance.ShowSDKToolbar(true);
                    }
                    _isTouristLogin = false;
                }));
            }
            else
            {
                Debug.LogError("OnLoginAgentLoginEnd fail ret=" + ret.ToString());
                TipsBoxTask.Show(GameClient.instance.preferences.StrSDKLoginAgentFail);
            }
        }

        /// <summary>
        /// On success, it chains to the login agent with the SDK uid and string, and input stays
        /// blocked until OnLoginAgentLoginEnd. Failure unblocks input.
        /// </summary>
        void OnSDKLoginEnd(int ret, string uid, string loginAgentLoginString)
        {
            Debug.Log(String.Format("LoginTask:OnSDKLoginEnd ret={0} uid={1} loginAgentLoginString={2} t={3}",
                ret, uid, loginAgentLoginString, DateTime.Now));
            if (ret == 0)
            {
                 SDKManager.instance.StartLoginAgentLogin(uid, loginAgentLoginString);
            }
            else
            {
                UnblockUIInput();

                Debug.LogError("OnSDKLoginEnd fail ret=" + ret.ToString());
            }
        }

        /// <summary>
        /// Unblocks input that SDK login or an account switch had blocked.
        /// </summary>
        void OnSDKLeavePlatform()
        {
            UnblockUIInput();
        }

        /// <summary>
        /// Treats the fast login as a tourist login. It skips the agent call and goes straight to
        /// OnLoginAgentLoginEnd with a null token, so StartGameLogin builds a fake token from the
        /// tourist id and _passwd.
        /// </summary>
        void OnSDKP8FastLogin()
        {
            BlockUIInput();
            _isTouristLogin = true;
            if (String.IsNullOrEmpty(_touristId))
            {
                _touristId = "dj" + System.Guid.NewGuid().ToString("N");
            }

            Debug.Log("LoginTask::OnSDKP8FastLogin   userId-- " + _touristId);

            OnLoginAgentLoginEnd(0, _touristId, null);
        }

        /// <summary>
        /// The getter's as-cast yields null if _uiCtrl holds another controller type.
        /// </summary>
        private LoginUIController _loginUICtrl
        {
            get { return _uiCtrl as LoginUIController; }
            set { _uiCtrl = value; }
        }
    }
}
