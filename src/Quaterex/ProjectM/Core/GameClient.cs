using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.SDK;
using Quaterex.ProjectM.Tasks;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// The behaviour of the boot scene: it makes the settings, the player's context and the connection,
    /// starts the platform SDK, ticks them and the tasks every frame, and starts the login.
    /// </summary>
    public class GameClient : MonoBehaviour
    {
        public static GameClient instance { get; private set; }

        public GamePreferences preferences { get; private set; }
        public PlayerContext playerContext { get; private set; }
        public Connection serverConnection { get; set; }
        public ClientConfigDataLoader configLoader { get; private set; }
        public string UserUID { get; set; }
        public string AuthToken { get; set; }
        public bool IsTouristLogin { get; set; }
        public ServerListItem LoginServer { get; set; }

        /// <summary>The data that ships with the game: settings, configuration tables, download root.</summary>
        public static string DataPath { get { return Application.streamingAssetsPath; } }

        void Awake()
        {
            instance = this;
            preferences = GamePreferences.Load(Path.Combine(DataPath, "Preferences.json"));
            if (!preferences.DownloadRootURL.Contains("://"))
                preferences.DownloadRootURL = new Uri(Path.Combine(DataPath, preferences.DownloadRootURL)).AbsoluteUri;
        }

        void Start()
        {
            SDKManager.instance.Init();
            QuaterexDownloadManager.Instance.LoadKeptFileList();
            UITaskManager.Instance.StartUITask<LoginTask>(typeof(LoginTask).Name);
        }

        private void CreatePlayerContext()
        {
            playerContext = new PlayerContext(preferences.ClientVersion);
            serverConnection = new Connection(playerContext);
        }

        void Update()
        {
            if (playerContext != null)
            {
                serverConnection.Tick();
                playerContext.Tick();
            }
            SDKManager.instance.Tick();
            TaskManager.Instance.Tick();
        }

        /// <summary>
        /// Loads the configuration tables that the update step downloaded and checked (or, with it skipped, the ones the game has), makes the player's context if there is none, and gets it ready; onEnd gets whether it worked.
        /// </summary>
        public IEnumerator InitlizeForGameStart(Action<bool> onEnd)
        {
            try
            {
                configLoader = new ClientConfigDataLoader(Path.Combine(QuaterexDownloadManager.Instance.DataRoot, "ConfigData"));
                LogicDataHelper.ConfigDataLoader = configLoader;
                BattleBase.ProcessDataLoader = new ClientProcessDataLoader(File.ReadAllText(Path.Combine(DataPath, "ProcessData.json")));
                // The player's context reads the config as it is made.
                if (playerContext == null)
                    CreatePlayerContext();
            }
            catch (Exception e)
            {
                Debug.LogError("GameClient.InitlizeForGameStart " + e);
                onEnd(false);
                yield break;
            }
            yield return null;
            onEnd(playerContext.InitlizeForGameStart());
        }

        /// <summary>
        /// Stops the screens but the login and drops the connection and the player's state, so that the
        /// next login starts afresh.
        /// </summary>
        public void ClearForReturnToLogin()
        {
            if (playerContext == null)
                return;
            // The screens unhook from the player's context as they stop, so they go before it does.
            UITaskManager.Instance.StopUITasksBut(typeof(LoginTask).Name);
            serverConnection.Disconnect();
            CreatePlayerContext();
        }
    }
}
