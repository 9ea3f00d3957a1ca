using System;
using System.IO;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>What the mail, info list and activity tests share.</summary>
    static class TestPlayer
    {
        /// <summary>Clicks the object once it shows, then runs frames until the text shows.</summary>
        public static void ClickAndWait(string path, string shows)
        {
            Assert.True(TestGame.FramesUntil(() => Engine.Click(path)), path + "\n" + Engine.Show());
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains(shows)), Engine.Show());
        }
    }

    public class HonourInfoListTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(TestGame.PlayerFile(p => p["PlayerInfo"]["Level"] = 12));

        public void Dispose()
        {
            foreach (string task in new[] { "InfoListUITask", "AdventureUITask", "PVEEventUITask" })
            {
                UITaskManager.Instance.StopUITask(task);
            }
            _server.Stop();
        }

        [Fact]
        public void TheAdventuresHonourButtonListsTheHonourBuffsTheAdventureHolds()
        {
            TestGame.StartAndLogin(_server);
            TestPlayer.ClickAndWait("PVEExButton", "PVEEventItemSource3/EventSprite sprite=PVEEvent_AdventrueEnter");
            Engine.Click("PVEEventItemSource3/EventSprite");
            TestPlayer.ClickAndWait("PVEEventItemSource3/EventSprite", "CommonRoot/InquireHonourButton");

            TestPlayer.ClickAndWait("InquireHonourButton", "InfoListUIPrefab/InfoItemSource(Clone) \"Iron Wall: defence +10%\"");
            Assert.Contains("InfoListUIPrefab/InfoItemSource(Clone) \"Swift Blade: attack +10%\"", Engine.Show());
        }
    }
}
