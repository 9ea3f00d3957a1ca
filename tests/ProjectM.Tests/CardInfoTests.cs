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
            get { return GameClient.instance.playerContext; }
        }

        /// <summary>Clicks what shows at path, then runs frames until the screen shows text.</summary>
        public static void Click(string path, string text)
        {
            Assert.True(TestGame.FramesUntil(() => Engine.Click(path)), "no " + path + " in\n" + Engine.Show());
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains(text)), "no " + text + " in\n" + Engine.Show());
        }

        /// <summary>From the main scene, the card list, then the card of that instance id.</summary>
        public static void OpenCard(ulong instanceId, string name)
        {
            Click("CharacterButton", "CardListUI/Card" + instanceId);
            Click("Card" + instanceId, "CardInfoDetailPrefab/NameLabel \"" + name + "\"");
        }

        /// <summary>Stops the card screens a test left, so that the next test starts them anew.</summary>
        public static void StopScreens()
        {
            foreach (string task in new[] { "CardListUITask", "CardInfoUITask", "BattleTeamUITask", "DecomposeUITask", "BookUITask", "ShopListUITask", "TipsBoxTask" })
            {
                UITaskManager.Instance.StopUITask(task);
            }
            Engine.RunFrames(1);
        }

        public static int Sent<T>(GameServer server)
        {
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
            CardScreens.StopScreens();
            _server.Stop();
        }

        [Fact]
        public void EachCardOfTheListOpensAndGoesBackToTheList()
        {
            // A card out of the team opens too, and its model is the only one shown.
            CardScreens.OpenCard(1003, "Mei Lan");
            CardScreens.Click("BackButton", "CardListUI/Card1001");
            CardScreens.Click("Card1001", "CardInfoDetailPrefab/NameLabel \"Lin Feng\"");

            string[] models = Engine.Show().Split('\n').Where(l => l.EndsWith("(Clone)") && !l.StartsWith("MainScene")).ToArray();
            Assert.Equal(new[] { "CardInfoCharacterShow/CardInfoCharacterShow/Hero1(Clone)" }, models);
        }

        [Fact]
        public void EnhanceSpendsLegacyPointsUntilTheyAreTooFew()
        {
            CardScreens.OpenCard(1002, "Su Yan");
            CardScreens.Click("StartEnhanceButton", "CardInfoDetailPrefab/LVLabel \"4\"");
            Assert.Equal(50, CardScreens.Player.legacyPoint);

            CardScreens.Click("StartEnhanceButton", "TipsBoxUI/Text \"Not enough legacy points\"");
            Assert.Equal(1, CardScreens.Sent<CardEnhanceReq>(_server));
        }

        [Fact]
        public void EvolveTakesTheStoneAndIsRefusedWithoutIt()
        {
            CardScreens.OpenCard(1002, "Su Yan");
            CardScreens.Click("StartEvolutionButton", "CardInfoDetailPrefab/EvolutionLabel \"+1\"");
            Assert.Equal(0u, CardScreens.Player.GetItemCountById(4101));
            Assert.Equal(24000, (int)CardScreens.Player.gameMoney);

            CardScreens.Click("BackButton", "CardListUI/Card1001");
            CardScreens.Click("Card1001", "CardInfoDetailPrefab/NameLabel \"Lin Feng\"");
            CardScreens.Click("StartEvolutionButton", "TipsBoxUI/Text \"Not enough materials\"");
            Assert.Equal(1, CardScreens.Sent<CardEvolutionReq>(_server));
        }

        [Fact]
        public void OverflyRaisesTheOverflyLevel()
        {
            CardScreens.OpenCard(1001, "Lin Feng");
            CardScreens.Click("OverflyTabButton", "CardInfoDetailPrefab/OverflyLevelLabel \"0/1\"");
            CardScreens.Click("StartOverflyButton", "CardInfoDetailPrefab/OverflyLabel \"1\"");
            Assert.Equal(0u, CardScreens.Player.GetItemCountById(4102));
            Assert.Equal(22000, (int)CardScreens.Player.gameMoney);
        }

        [Fact]
        public void JingMaiOpensThePointForTrueQiAndIsRefusedWithoutIt()
        {
            CardScreens.OpenCard(1001, "Lin Feng");
            // The true qi a point costs shows with its own icon and name.
            CardScreens.Click("JingMaiTabButton", "ItemSprite sprite=ZhenQiIcon");
            Assert.True(TestGame.ClickUntil("JingMaiChongXueButton", "CurrentXueWeiLabel \"Cloud Gate\""));
            Assert.Equal(5, CardScreens.Player.Zhenqi);
            Assert.Equal(1, CardScreens.Player.GetClientCardInfoById(1001).XueweiId);

            CardScreens.Click("JingMaiChongXueButton", "TipsBoxUI/Text \"Not enough True Qi\"");
            Assert.Equal(1, CardScreens.Sent<CardJinMaiChongXueReq>(_server));
        }

        [Fact]
        public void LockAndUnlockShowTheOtherButton()
        {
            CardScreens.OpenCard(1003, "Mei Lan");
            Assert.DoesNotContain("CardInfoDetailPrefab/UnlockButton", Engine.Show());
            CardScreens.Click("LockButton", "TipsBoxUI/Text \"Hero locked\"");
            Assert.Contains("CardInfoDetailPrefab/UnlockButton", Engine.Show());
            Assert.True(CardScreens.Player.GetClientCardInfoById(1003).IsLock);

            CardScreens.Click("UnlockButton", "TipsBoxUI/Text \"Hero unlocked\"");
            Assert.False(CardScreens.Player.GetClientCardInfoById(1003).IsLock);
        }
    }
}
