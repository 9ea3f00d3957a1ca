/*
 * Runs the guild shop and the card soul shop against a stub GameServer. The constructor writes a
 * per-test copy of player.json at level 15 with a guild entry, starts the server on it and logs
 * in. Dispose stops the server and deletes the copy. Tests read the screen and player data through
 * BagScreen and check the requests the server received.
 */
using System;
using System.IO;
using System.Linq;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class ShopTests : IDisposable
    {
        private readonly GameServer _server;
        /// <summary>
        /// A fresh file name per test instance, so tests never share an edited player file.
        /// </summary>
        private readonly string _playerFile = Path.Combine(Path.GetTempPath(), "shop-player-" + Guid.NewGuid() + ".json");

        /// <summary>The default player at level 15 (the guild's level) in guild 7.</summary>
        public ShopTests()
        {
            JObject player = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "player.json")));
            player["PlayerInfo"]["Level"] = 15;
            // Guild 7 at guild level 1.
            player["Kept"]["GuildInfoAck"] = new JObject { ["GuildId"] = "7", ["DetailInfo"] = new JObject { ["Level"] = 1 } };
            File.WriteAllText(_playerFile, player.ToString());
            _server = new GameServer(_playerFile);
            TestGame.StartAndLogin(_server);
        }

        public void Dispose()
        {
            _server.Stop();
            File.Delete(_playerFile);
        }

        [Fact]
        public void TheGuildShopSellsOnceADayWhatTheContributionPays()
        {
            TestGame.ClickAndWait("GuildButton", "ShopTabItem");
            TestGame.ClickAndWait("ShopTabItem", "ShopItem0/NameLabel \"Refining Stone\"");
            Assert.True(BagScreen.Shows("ShopListUI/CurrencyValueLabel \"150\""));
            Assert.True(BagScreen.Shows("ShopItem3/ExchangeButton button=off"));
            // The click on a disabled button is still made; the last assert checks that it sent no
            // request.
            Assert.True(Engine.Click("ShopItem3/ExchangeButton"));

            TestGame.ClickAndWait("ShopItem0/ExchangeButton", "TipsBoxUI/Text \"Bought Refining Stone\"");
            // Item 0 costs 20 contribution: 150 to 130.
            Assert.True(BagScreen.Shows("ShopListUI/CurrencyValueLabel \"130\""));
            Assert.True(BagScreen.Shows("ShopItem0/IconMark"));
            Assert.False(BagScreen.Shows("ShopItem1/IconMark"));
            // Bought once today: marked and disabled, while item 1 stays unmarked.
            Assert.True(BagScreen.Shows("ShopItem0/ExchangeButton button=off"));
            Assert.Equal(6u, BagScreen.Player.GetItemCountById(4006));
            // Only shop item 1 was ever requested.
            Assert.Equal(0, _server.Received.OfType<ShopExchangeReq>().Count(r => r.ShopItemId != 1));
        }

        /// <summary>The card soul shop, reached from the decompose screen, prices in the player's card soul.</summary>
        [Fact]
        public void TheCardSoulShopSellsForCardSoul()
        {
            TestGame.ClickAndWait("ExplodeButton", "DecomposeUI/CardSoulShop");
            Assert.True(Engine.Click("DecomposeUI/CardSoulShop"));
            // The card soul shop shows the player's 40 card soul, and item 3 is affordable.
            Assert.True(TestGame.FramesUntil(() => BagScreen.Shows("ShopListUI/CurrencyValueLabel \"40\"")), Engine.Show());
            Assert.True(TestGame.FramesUntil(() => BagScreen.Shows("ShopItem3/ExchangeButton button=on")), Engine.Show());

            Assert.True(TestGame.ClickUntil("ShopItem1/ExchangeButton", "TipsBoxUI/Text \"Bought Jade Pendant\""), Engine.Show());
            // Item 1 cost 30, leaving 10: too little for item 3, still enough for item 0.
            Assert.True(BagScreen.Shows("ShopListUI/CurrencyValueLabel \"10\""));
            Assert.True(BagScreen.Shows("ShopItem3/ExchangeButton button=off"));
            Assert.True(BagScreen.Shows("ShopItem0/ExchangeButton button=on"));
            TestGame.ClickAndWait("ShopListUI/ReturnButton", "DecomposeUI/CardSoulShop");
        }

        /// <summary>Two free refreshes (the VIP level's), the one refresh token, three for gold (20 each), then none.</summary>
        [Fact]
        public void TheCardSoulShopRefreshesFreeThenForATokenThenForGold()
        {
            TestGame.ClickAndWait("ExplodeButton", "DecomposeUI/CardSoulShop");
            TestGame.ClickAndWait("DecomposeUI/CardSoulShop", "ShopListUI/CurrencyValueLabel \"40\"");
            // Buying item 0 disables it, so a refresh shows by turning it back on.
            Assert.True(TestGame.ClickUntil("ShopItem0/ExchangeButton", "TipsBoxUI/Text \"Bought"), Engine.Show());
            Assert.True(BagScreen.Shows("ShopItem0/ExchangeButton button=off"));
            int acks = 0;
            // Counting list acks makes each refresh wait for its answer before the next click.
            BagScreen.Player.EventOnShopListAck += ack => acks++;
            for (int i = 1; i <= 6; i++)
            {
                Assert.True(Engine.Click("ShopListUI/RefreshButton"));
                Assert.True(TestGame.FramesUntil(() => acks == i), "refresh " + i);
            }
            Assert.True(BagScreen.Shows("ShopItem0/ExchangeButton button=on"));
            // Item 0 cost 10, leaving 30 of the 40.
            Assert.True(BagScreen.Shows("ShopListUI/CurrencyValueLabel \"30\""));
            // The one refresh token is used up.
            Assert.Equal(0u, BagScreen.Player.GetItemCountById(4003));
            // The three gold refreshes cost 20 each.
            Assert.Equal(300 - 3 * 20, BagScreen.Player.goldMoney);
            TestGame.ClickAndWait("ShopListUI/RefreshButton", "TipsBoxUI/Text \"No refreshes left today\"");
            // Each request maps to token 1, gold 2, free 0. Six entries mean the seventh, refused
            // refresh sent no request.
            Assert.Equal(new[] { 0, 0, 1, 2, 2, 2 }, _server.Received.OfType<ShopMysteryRefreshReq>().Select(r => r.IsItemRefresh ? 1 : (r.IsGoldRefresh ? 2 : 0)));
        }
    }
}
