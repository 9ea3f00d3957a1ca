/*
 * Covers the single-card screen: opening cards from the list, enhance, evolution, overfly,
 * meridian points and locking, each against a freshly started GameServer stub. CardScreens holds
 * the shared steps: reading the client's live PlayerContext, opening a card from the main scene,
 * and counting requests of one type that the stub received. Most tests check a success, then a
 * second attempt the client must refuse without sending, shown by the request count staying at
 * one.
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
    /// <summary>Clicks and waits on the card screens.</summary>
    static class CardScreens
    {
        public static PlayerContext Player
        {
            // Read from the client singleton on every access, so values reflect the latest server
            // replies and are not a snapshot.
            get { return GameClient.instance.playerContext; }
        }
        /// <summary>From the main scene, the card list, then the card of that instance id.</summary>
        public static void OpenCard(ulong instanceId, string name)
        {
            // Must start from the main scene; it waits for the card's row before clicking it, then
            // waits for the detail to show the expected name.
            TestGame.ClickAndWait("CharacterButton", "CardListUI/Card" + instanceId);
            TestGame.ClickAndWait("Card" + instanceId, "CardInfoDetailPrefab/NameLabel \"" + name + "\"");
        }

        public static int Sent<T>(GameServer server)
        {
            // Counts every message of type T the stub has received since it started, including
            // those sent during login.
            return server.Received.OfType<T>().Count();
        }
    }

    public class CardInfoTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();

        public CardInfoTests()
        {
            TestGame.StartAndLogin(_server);
        }

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void EachCardOfTheListOpensAndGoesBackToTheList()
        {
            // A card out of the team opens too, and its model is the only one shown.
            CardScreens.OpenCard(1003, "Mei Lan");
            TestGame.ClickAndWait("BackButton", "CardListUI/Card1001");
            TestGame.ClickAndWait("Card1001", "CardInfoDetailPrefab/NameLabel \"Lin Feng\"");

            // Keeps only cloned objects outside MainScene, the models the detail screen spawned;
            // after moving from Mei Lan to Lin Feng only Lin Feng's model must remain, so the
            // earlier card's model was removed.
            string[] models = Engine.Show().Split('\n').Where(l => l.EndsWith("(Clone)") && !l.StartsWith("MainScene")).ToArray();
            Assert.Equal(new[] { "CardInfoCharacterShow/CardInfoCharacterShow/Hero1(Clone)" }, models);
        }

        [Fact]
        public void EnhanceSpendsLegacyPointsUntilTheyAreTooFew()
        {
            CardScreens.OpenCard(1002, "Su Yan");
            TestGame.ClickAndWait("CultivationButton", "StartEnhanceButton");
            TestGame.ClickAndWait("StartEnhanceButton", "CardInfoDetailPrefab/LVLabel \"4\"");
            // One enhance leaves 50 legacy points, too few for the next, so the second press below
            // is refused on the client.
            Assert.Equal(50, CardScreens.Player.legacyPoint);

            TestGame.ClickAndWait("StartEnhanceButton", "TipsBoxUI/Text \"Not enough legacy points\"");
            Assert.Equal(1, CardScreens.Sent<CardEnhanceReq>(_server));
        }

        [Fact]
        public void EvolveTakesTheStoneAndIsRefusedWithoutIt()
        {
            CardScreens.OpenCard(1002, "Su Yan");
            TestGame.ClickAndWait("EvolutionTabButton", "StartEvolutionButton");
            TestGame.ClickAndWait("StartEvolutionButton", "CardInfoDetailPrefab/EvolutionLabel \"+1\"");
            // Evolution uses up all of item 4101 and leaves 24000 silver; Lin Feng, tried next,
            // then lacks the materials.
            Assert.Equal(0u, CardScreens.Player.GetItemCountById(4101));
            Assert.Equal(24000, (int)CardScreens.Player.gameMoney);

            TestGame.ClickAndWait("BackButton", "CardListUI/Card1001");
            TestGame.ClickAndWait("Card1001", "CardInfoDetailPrefab/NameLabel \"Lin Feng\"");
            TestGame.ClickAndWait("EvolutionTabButton", "StartEvolutionButton");
            TestGame.ClickAndWait("StartEvolutionButton", "TipsBoxUI/Text \"Not enough materials\"");
            Assert.Equal(1, CardScreens.Sent<CardEvolutionReq>(_server));
        }

        [Fact]
        public void OverflyRaisesTheOverflyLevel()
        {
            CardScreens.OpenCard(1001, "Lin Feng");
            TestGame.ClickAndWait("OverflyTabButton", "OverflyGroup/OverflyLevelLabel \"0/1\"");
            // After one overfly the card shows 1, item 4102 is used up and silver drops to 22000.
            TestGame.ClickAndWait("StartOverflyButton", "CardInfoDetailPrefab/OverflyLabel \"1\"");
            Assert.Equal(0u, CardScreens.Player.GetItemCountById(4102));
            Assert.Equal(22000, (int)CardScreens.Player.gameMoney);
        }

        [Fact]
        public void JingMaiOpensThePointForTrueQiAndIsRefusedWithoutIt()
        {
            CardScreens.OpenCard(1001, "Lin Feng");
            // The true qi a point costs shows with its own icon and name.
            TestGame.ClickAndWait("JingMaiTabButton", "ItemSprite sprite=ZhenQiIcon");
            // ClickUntil presses repeatedly until the current point label reads Cloud Gate and
            // returns false if it never does; afterwards 5 true qi remain and the card's XueweiId
            // is 1.
            Assert.True(TestGame.ClickUntil("JingMaiChongXueButton", "CurrentXueWeiLabel \"Cloud Gate\""));
            Assert.Equal(5, CardScreens.Player.Zhenqi);
            Assert.Equal(1, CardScreens.Player.GetClientCardInfoById(1001).XueweiId);

            TestGame.ClickAndWait("JingMaiChongXueButton", "TipsBoxUI/Text \"Not enough True Qi\"");
            // The count of one covers the whole test, so the refused press adds no request.
            Assert.Equal(1, CardScreens.Sent<CardJinMaiChongXueReq>(_server));
        }

        [Fact]
        public void TheLastPointShowsTheAllClearWithoutTheEarlierPointsGain()
        {
            // A separate stub whose first currency entry is set to 60; the class's own server,
            // already started by the constructor, is still stopped in Dispose.
            var server = new GameServer(TestGame.PlayerFile(p => p["Kept"]["PlayerCurrencyInfoNtf"]["Currency"][0]["Value"] = 60));
            try
            {
                TestGame.StartAndLogin(server);
                CardScreens.OpenCard(1001, "Lin Feng");
                TestGame.ClickAndWait("JingMaiTabButton", "ItemSprite sprite=ZhenQiIcon");
                Assert.True(TestGame.ClickUntil("JingMaiChongXueButton", "CurrentXueWeiLabel \"Cloud Gate\""));
                TestGame.ClickAndWait("JingMaiChongXueButton", "JingMaiPropertyAddLabel \"HP +50\"");
                // Opening the final point replaces the gain and point labels with the all-clear
                // window, which the two checks below confirm.
                TestGame.ClickAndWait("JingMaiChongXueButton", "JingMaiGroup/AllClearWin");
                Assert.DoesNotContain("JingMaiPropertyAddLabel", Engine.Show());
                Assert.DoesNotContain("XueWeiLabel", Engine.Show());
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void LockAndUnlockShowTheOtherButton()
        {
            CardScreens.OpenCard(1003, "Mei Lan");
            Assert.DoesNotContain("CardInfoDetailPrefab/UnlockButton", Engine.Show());
            // Mei Lan starts unlocked, so only LockButton shows; locking swaps in UnlockButton and
            // sets IsLock on the client's card data.
            TestGame.ClickAndWait("LockButton", "TipsBoxUI/Text \"Hero locked\"");
            Assert.Contains("CardInfoDetailPrefab/UnlockButton", Engine.Show());
            Assert.True(CardScreens.Player.GetClientCardInfoById(1003).IsLock);

            TestGame.ClickAndWait("UnlockButton", "TipsBoxUI/Text \"Hero unlocked\"");
            Assert.False(CardScreens.Player.GetClientCardInfoById(1003).IsLock);
        }
    }
}
