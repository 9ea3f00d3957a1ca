using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.SDK;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The boot scene for a test: the previous test's GameClient and screens go, a fresh GameClient comes.
    /// </summary>
    static class TestGame
    {
        static GameObject boot;

        public static GameClient Boot()
        {
            if (boot != null)
            {
                // A fresh start: the previous test's tasks, screens and layers go. The screens unhook from
                // the player's context as they stop, so it must exist by then.
                Init();
                UnityEngine.Object.Destroy(boot);
                GameObject sdk = GameObject.Find(SDKManager.GameObjectName);
                if (sdk != null)
                {
                    foreach (MonoBehaviour provider in sdk.GetComponentsInChildren<MonoBehaviour>(true))
                        provider.StopAllCoroutines();
                    UnityEngine.Object.Destroy(sdk);
                }
                Engine.RunFrames(1);
                for (int pass = 0; pass < 3; pass++)
                {
                    foreach (Task task in Field<IDictionary>(UITaskManager.Instance, "_tasks").Values.Cast<Task>().ToList())
                        task.Stop();
                    foreach (Task task in Field<List<Task>>(TaskManager.Instance, "_tasks").OfType<NetworkTransactionTask>().ToList())
                        task.Stop();
                }
                GameClient.instance.ClearForReturnToLogin();
                foreach (QuaterexScreenLayer layer in Field<IDictionary>(SceneManager.instance, "_layers").Values.Cast<QuaterexScreenLayer>().ToList())
                    SceneManager.instance.DestroyLayer(layer);
                Engine.RunFrames(1);
            }
            boot = new GameObject("GameClient");
            return boot.AddComponent<GameClient>();
        }

        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>What the login does before it connects: the data set's update, the config and the player's context.</summary>
        public static PlayerContext Init()
        {
            var download = QuaterexDownloadManager.Instance;
            download.Initlize(GameClient.instance.preferences.DownloadRootURL);
            download.StartDownload();
            for (int i = 0; i < 2000 && download.State != QuaterexDownloadManager.StateId.DataUpdateComplete; i++)
            {
                download.Tick();
                if (download.State == QuaterexDownloadManager.StateId.WaitForStartDownLoadDataFiles)
                    download.StartDownloadDataFiles();
                Thread.Sleep(1);
            }
            var init = GameClient.instance.InitlizeForGameStart(ok => Assert.True(ok));
            while (init.MoveNext()) { }
            return GameClient.instance.playerContext;
        }

        /// <summary>A copy of the default player.json changed for one test; the path of its file.</summary>
        public static string PlayerFile(Action<JObject> change = null)
        {
            JObject player = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "player.json")));
            change?.Invoke(player);
            string path = Path.Combine(Path.GetTempPath(), "ProjectM-player-" + Guid.NewGuid() + ".json");
            File.WriteAllText(path, player.ToString());
            return path;
        }

        /// <summary>Runs frames until done holds, up to the given count; whether it came to hold.</summary>
        public static bool FramesUntil(Func<bool> done, int frames = 600)
        {
            for (int i = 0; i < frames; i++)
            {
                if (done())
                    return true;
                Engine.RunFrames(1);
                Thread.Sleep(2);
            }
            return done();
        }

        /// <summary>Clicks the object once it shows, then runs frames until the text shows.</summary>
        public static void ClickAndWait(string path, string shows)
        {
            Assert.True(FramesUntil(() => Engine.Click(path)), "no " + path + " in\n" + Engine.Show());
            Assert.True(FramesUntil(() => Engine.Show().Contains(shows)), "no " + shows + " in\n" + Engine.Show());
        }

        /// <summary>
        /// Clicks the path until the text shows, up to the given frames: a screen that loads its sprites takes
        /// no click until they are in.
        /// </summary>
        public static bool ClickUntil(string path, string shows, int frames = 600)
        {
            return FramesUntil(() => Engine.Show().Contains(shows) || (Engine.Click(path) && false), frames);
        }

        /// <summary>
        /// A fresh install started the way the README says, logged in to the server as account "hero1"
        /// and standing on the main scene.
        /// </summary>
        public static GameClient StartAndLogin(GameServer server, string password = "secret")
        {
            if (server.Port == 0)
                server.Start(0);
            var client = Boot();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ProjectM-" + Guid.NewGuid());
            PlayerPrefs.DeleteKey("AccountName");
            PlayerPrefs.DeleteKey("Password");
            client.preferences.UsePrefIPPort = true;
            client.preferences.ServerPort = server.Port;

            Assert.True(FramesUntil(() => Engine.Click("UpdateMsgConfirmButton")));
            Login(password);
            return client;
        }

        /// <summary>From the login screen with no account kept, logs in as account "hero1" and stands on the main scene.</summary>
        public static void Login(string password = "secret")
        {
            Assert.True(FramesUntil(() => Engine.Show().Contains("EnterGameButton")), Engine.Show());
            Engine.Click("UserTermsAgreeButton");
            Assert.True(Engine.Click("EnterGameButton"));
            FramesUntil(() => Engine.Click("ServerAnnoucementConfirmButton"), 10);
            Assert.True(FramesUntil(() => Engine.Type("AccountInput", "hero1")));
            Assert.True(Engine.Type("PasswardInput", password));
            Assert.True(Engine.Click("LoginInputLoginButton"));
            FramesUntil(() => Engine.Show().Contains("MainSceneUI/NameLabel") || Engine.Show().Contains("ReconnectMsg"));
            FramesUntil(() => Engine.Click("AnnouncementUI/ConfirmButton"), 30);
        }
    }
}
