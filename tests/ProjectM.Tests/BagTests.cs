/*
 * Tests the bag through its screens and the client's player state. BagScreen reads the text of the
 * active UI, finds an item's row path by its name and exposes the logged-in player's context.
 * xUnit builds a new BagTests instance for each test, so every test gets a fresh server, logs in
 * and starts with the bag open; Dispose stops that server. The tests drive the UI with
 * TestGame.ClickAndWait and compare the player's values and the received ItemUseReq messages.
 */
using System;
using System.Linq;
using GameServerStub;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>What the bag, equipment and shop tests read off the screen.</summary>
    static class BagScreen
    {
        public static bool Shows(string text)
        {
            return Engine.Show().Contains(text);
        }

        /// <summary>The path of the shown row whose NameLabel reads the name.</summary>
        public static string RowOf(string name)
        {
            // Finds the first line of the active UI that ends with the NameLabel for the name,
            // then cuts the line at its last "/NameLabel". A line "Grid/Row2/NameLabel \"Stamina
            // Bun\"" gives "Grid/Row2", so a caller can append "/ItemUseButton".
            string line = Engine.Show().Split('\n').FirstOrDefault(l => l.EndsWith("/NameLabel \"" + name + "\""));
            // Asserts before cutting the line, so a missing name fails with the screen listing
            // instead of a null reference.
            Assert.True(line != null, name + " not shown:\n" + Engine.Show());
            return line.Substring(0, line.LastIndexOf("/NameLabel"));
        }

        public static PlayerContext Player
        {
            get { return GameClient.instance.playerContext; }
        }

    }

    public class BagTests : IDisposable
    {
        /// <summary>
        /// Created with each test instance, so the constructor below logs in against a new server
        /// every time.
        /// </summary>
        private readonly GameServer _server = new GameServer();

        public BagTests()
        {
            TestGame.StartAndLogin(_server);
            TestGame.ClickAndWait("PackageButton", "ItemListUI/MainUIButton");
        }

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void AStaminaBunRestoresStrengthUpToAsManyAsAreHeld()
        {
            TestGame.ClickAndWait(BagScreen.RowOf("Stamina Bun") + "/ItemUseButton", "UseItemUI/ReleaseTimesValueLabel \"1/3\"");
            Assert.True(BagScreen.Shows("UseItemUI/TipsLabel \"At most 10 can be used at a time\""));
            // AddTen stops at the 3 held, and one more only shows a tip while the count stays at
            // 3.
            TestGame.ClickAndWait("UseItemUI/AddTenButton", "UseItemUI/NumberValueLabel \"3\"");
            TestGame.ClickAndWait("UseItemUI/AddOneButton", "TipsBoxUI/Text \"That is as many as can be used now\"");
            Assert.True(BagScreen.Shows("UseItemUI/NumberValueLabel \"3\""));

            TestGame.ClickAndWait("UseItemUI/ConfirmButton", "TipsBoxUI/Text \"Stamina restored\"");
            // Strength is expected at 60 + 3 × 50 = 210 after using three buns.
            Assert.Equal(60 + 3 * 50, BagScreen.Player.strength);
            Assert.Equal(0u, BagScreen.Player.GetItemCountById(4001));
            // With every bun used, the bun's row leaves the bag.
            Assert.False(BagScreen.Shows("NameLabel \"Stamina Bun\""));
            // All three buns go in one request with ItemNum 3.
            Assert.Equal(3u, _server.Received.OfType<ItemUseReq>().Single().ItemNum);
        }

        [Fact]
        public void AChestOpensWithItsKeyAndNotWithout()
        {
            TestGame.ClickAndWait(BagScreen.RowOf("Bronze Chest") + "/ItemUseButton", "UseItemUI/ReleaseTimesValueLabel \"1/1\"");
            TestGame.ClickAndWait("UseItemUI/ConfirmButton", "GetItemUI/ContentLabel \"Get\nSilver x2000\nRefining Stone x2\nJade Pendant x3\"");
            Assert.Equal(27000, BagScreen.Player.gameMoney);
            Assert.Equal(6u, BagScreen.Player.GetItemCountById(4006));

            // Closing what the chest gave goes back to the bag, not to the main scene.
            Assert.True(Engine.Click("GetItemUI/CloseButton"));
            // False after 30 frames means the main scene never appeared.
            Assert.False(TestGame.FramesUntil(() => BagScreen.Shows("MainSceneUI/NameLabel"), 30));
            Assert.True(BagScreen.Shows("ItemListUI/MainUIButton"));
            Assert.False(BagScreen.Shows("GetItemUI"));

            // Without a key the client only shows a tip: there is still one ItemUseReq, the one
            // from the first opening.
            TestGame.ClickAndWait(BagScreen.RowOf("Bronze Chest") + "/ItemUseButton", "TipsBoxUI/Text \"A Bronze Key is needed to open this chest\"");
            Assert.Single(_server.Received.OfType<ItemUseReq>());
        }

        [Fact]
        public void FindListsTheLevelsThatDropTheItemAndOpensOne()
        {
            TestGame.ClickAndWait(BagScreen.RowOf("Stamina Bun") + "/IconSprite", "ItemInfoUI/FindButton");
            // Waits for the third drop level, so the first one is checked on the same screen.
            TestGame.ClickAndWait("ItemInfoUI/FindButton", "DropLevelItem2 button=on \"Chapter 1: Bamboo Valley Easy: Chief of the Ridge\"");
            Assert.True(BagScreen.Shows("DropLevelItem0 button=on \"Chapter 1: Bamboo Valley Easy: Bandits at the Ford\""));

            Assert.True(Engine.Click("LookForDropUI/DropLevelGrid/DropLevelItem1"));
            // Opening a drop level closes the find window and leaves the levels task running;
            // returning shows the list again.
            Assert.True(TestGame.FramesUntil(() => !BagScreen.Shows("LookForDropUI")));
            Assert.Equal(TaskState.Running, UITaskManager.Instance.GetUITask("PveInstanceLevelsTask").state);
            TestGame.ClickAndWait("PveInstanceLevelsUIPrefab/ReturnButton", "DropLevelItem1 button=on");
        }
    }
}
