/*
 * Tests the mall's draws and goods without a platform SDK, using the stub server's default player.
 * OpenMall waits for the offer grid and returns the live PlayerContext. Take clicks one offer and
 * waits for its result text. Both pass Engine.Show() as the failure message so a failed wait
 * prints the screen. The daily-limit test swaps in a server built from a copied player file with
 * more gold.
 */
using System;
using System.IO;
using System.Linq;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>The mall without a platform SDK: its draws and its goods, from the main scene's mall button.</summary>
    public class MallTests : IDisposable
    {
        private GameServer _server = new GameServer();

        public void Dispose()
        {
            _server.Stop();
        }

        private static bool Shows(string text)
        {
            return TestGame.FramesUntil(() => Engine.Show().Contains(text));
        }

        private static PlayerContext OpenMall()
        {
            Assert.True(Engine.Click("MallButton"));
            Assert.True(Shows("Offer5/OfferButton"), Engine.Show());
            return GameClient.instance.playerContext;
        }

        private static void Take(string offer, string result)
        {
            Assert.True(Engine.Click(offer + "/OfferButton"));
            Assert.True(Shows(result), Engine.Show());
        }

        [Fact]
        public void TwoDrawsBringTheirCardsAndAPurchaseItsItem()
        {
            TestGame.StartAndLogin(_server);
            PlayerContext player = OpenMall();
            int cards = player.clientCardInfoList.Count;

            Take("Offer0", "Drew Captain Lei");
            // After one use, the copper draw still reads free with 4 left.
            Assert.True(Shows("Offer0/OfferLabel \"Copper draw  free (4 left)\""), Engine.Show());
            Take("Offer1", "Drew Lin Feng");
            Take("Offer3", "Bought Stamina Bun x1");

            Assert.Equal(cards + 2, player.clientCardInfoList.Count);
            Assert.Equal(4u, player.GetItemCountById(4001));
            // Offer0's draw was free, so 300 starting gold less 120 and 100 for the two paid
            // offers leaves 80.
            Assert.Equal(300 - 120 - 100, player.goldMoney);
        }

        [Fact]
        public void TooLittleGoldOffersTheRechargeScreenInsteadOfADraw()
        {
            TestGame.StartAndLogin(_server);
            OpenMall();
            Take("Offer2", "Gold 20");

            // After the first Offer2 draw, the second click is refused for lack of gold.
            Assert.True(Engine.Click("Offer2/OfferButton"));

            Assert.True(Shows("LackMoneyMsgBoxUI/ContentLabel"), Engine.Show());
            // Only one MallGachaReq was sent, so the second draw was stopped on the client.
            Assert.Single(_server.Received.OfType<MallGachaReq>());
            Assert.True(Engine.Click("LackMoneyMsgBoxUI/ConfirmButton"));
            Assert.True(Shows("RechargeUI/OfferGrid/Offer0"), Engine.Show());
            Assert.True(Engine.Click("RechargeUI/CloseButton"));
            Assert.True(Shows("MallUI/OfferGrid/Offer0"), Engine.Show());
        }

        [Fact]
        public void APurchasePastTheGoodsDailyLimitIsRefused()
        {
            // Copies player.json from the test output folder, raises the gold to 1000, and writes
            // it to a unique temp path so runs cannot collide.
            JObject player = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "player.json")));
            player["PlayerInfo"]["GoldMoney"] = 1000;
            string path = Path.Combine(Path.GetTempPath(), "ProjectM-player-" + Guid.NewGuid() + ".json");
            File.WriteAllText(path, player.ToString());
            _server = new GameServer(path);
            TestGame.StartAndLogin(_server);
            OpenMall();
            Take("Offer5", "Bought Rename Scroll x1");

            Take("Offer5", "No more purchases today");

            // 1000 gold less the 200 the single Rename Scroll cost. The refused second purchase
            // left the today count for mall item 3 at 1.
            Assert.Equal(800, GameClient.instance.playerContext.goldMoney);
            Assert.Equal(1, GameClient.instance.playerContext.GetClientMallItemInfoByMallID(3).TodayBuyCount);
        }
    }
}
