/*
 * Checks that the honour button on the adventure event lists the honour buffs it holds, for a
 * player whose file is raised to level 12. ClickAndWait clicks and then waits for the given text.
 */
using System;
using System.IO;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class HonourInfoListTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(TestGame.PlayerFile(p => p["PlayerInfo"]["Level"] = 12));

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void TheAdventuresHonourButtonListsTheHonourBuffsTheAdventureHolds()
        {
            TestGame.StartAndLogin(_server);
            TestGame.ClickAndWait("PVEExButton", "PVEEventItemSource3/EventSprite sprite=PVEEvent_AdventrueEnter");
            Engine.Click("PVEEventItemSource3/EventSprite");
            // The event sprite is clicked once directly, then again through ClickAndWait, before
            // the honour button appears.
            TestGame.ClickAndWait("PVEEventItemSource3/EventSprite", "CommonRoot/InquireHonourButton");

            TestGame.ClickAndWait("InquireHonourButton", "InfoListUIPrefab/InfoItemSource(Clone) \"Iron Wall: health +10%\"");
            Assert.Contains("InfoListUIPrefab/InfoItemSource(Clone) \"Swift Blade: attack +10%\"", Engine.Show());
        }
    }
}
