/*
 * Logs a fresh game in against a stub server and checks the main scene's name and level labels;
 * xUnit builds a new server for each test, and Dispose stops it afterward.
 */
using System;
using GameServerStub;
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

        [Fact]
        public void AccountAndPasswordLeadFromTheLoginScreenToTheMainScene()
        {
            TestGame.StartAndLogin(_server);

            // The name label can appear frames after login, so this polls for up to 600 frames;
            // the level check then reads the screen once it has settled.
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains("MainSceneUI/NameLabel \"Tester\"")));
            Assert.Contains("MainSceneUI/LevelLabel \"20\"", Engine.Show());
        }
    }
}
