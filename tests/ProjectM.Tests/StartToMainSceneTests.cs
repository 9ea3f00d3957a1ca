using System;
using System.IO;
using System.Threading;
using GameServerStub;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class StartToMainSceneTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();

        public void Dispose()
        {
            _server.Stop();
        }

        private static bool FramesUntil(Func<bool> done, int frames = 600)
        {
            for (int i = 0; i < frames; i++)
            {
                if (done())
                    return true;
                Engine.RunFrames(1);
                Thread.Sleep(2);
            }
            return false;
        }

        [Fact]
        public void AccountAndPasswordLeadFromTheLoginScreenToTheMainScene()
        {
            // A fresh install: no data files fetched, no account remembered.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ProjectM-" + Guid.NewGuid());
            PlayerPrefs.DeleteKey("AccountName");
            PlayerPrefs.DeleteKey("Password");
            _server.Start(0);
            var client = TestGame.Boot();
            client.preferences.UsePrefIPPort = true;
            client.preferences.ServerPort = _server.Port;

            // The data files are fetched first; the user terms are asked once.
            Assert.True(FramesUntil(() => Engine.Click("UpdateMsgConfirmButton")));
            Assert.True(FramesUntil(() => Engine.Show().Contains("EnterGameButton")), Engine.Show());
            Engine.Click("UserTermsAgreeButton");
            Assert.True(Engine.Click("EnterGameButton"));
            FramesUntil(() => Engine.Click("ServerAnnoucementConfirmButton"), 10);
            Assert.True(FramesUntil(() => Engine.Type("AccountInput", "hero1")));
            Assert.True(Engine.Type("PasswardInput", "secret"));
            Assert.True(Engine.Click("LoginInputLoginButton"));

            Assert.True(FramesUntil(() => Engine.Show().Contains("MainSceneUI/NameLabel \"Tester\"")));
            Assert.Contains("MainSceneUI/LevelLabel \"5\"", Engine.Show());
        }
    }
}
