/*
 * Drives the running client's guild screens against a stub game server, clicking named UI objects
 * through Engine and polling the text dump of Engine.Show(). Each test builds its own GameServer,
 * sometimes from a player file edited by Level20Player.LeadsIronLotus, logs in, and starts from
 * the main scene's guild button. Assertions pair what the screens show with the requests the
 * server recorded in Received. This lets a test tell a request the client held back from one the
 * server answered with a refusal. Dispose stops the server the test started.
 */
using System;
using System.IO;
using System.Linq;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// What the arena, DaoChang and guild tests share: the guild the player leads, and the screens to stop.
    /// </summary>
    static class Level20Player
    {
        /// <summary>The player leads guild g1 (IronLotus) with two members and guild contribution.</summary>
        public static void LeadsIronLotus(JObject player)
        {
            // Edits the player JSON in place. If the file has no Kept.GuildInfoAck object, the
            // cast yields null and the next line fails with a null reference.
            JObject guild = (JObject)player["Kept"]["GuildInfoAck"];
            guild["GuildId"] = "g1";
            // Member order matters: Tester is row 0 and ElderWu is row 1, which is why the tests
            // address MemberItemTemplate1 for ElderWu. The two-days-old LastOnlineTime is what the
            // detail screen later renders as "2  days ".
            guild["DetailInfo"] = JObject.FromObject(new
            {
                Level = 3,
                Notice = "Train hard",
                TotalGIToken = 500,
                MemberList = new object[]
                {
                    new { UserId = "Tester", Name = "Tester", Level = 20, BattleTeamCardId = 1001, TitleId = 1, LastOnlineTime = DateTime.Now.Ticks },
                    new { UserId = "u-wu", Name = "ElderWu", Level = 18, BattleTeamCardId = 1002, TitleId = 3, LastOnlineTime = DateTime.Now.AddDays(-2).Ticks },
                },
            });
            // First throws if the file holds no currency entry of Type 3. The 100 set here is the
            // balance the shop test later sees fall to 70.
            player["Kept"]["PlayerCurrencyInfoNtf"]["Currency"].First(c => (int)c["Type"] == 3)["Value"] = 100;
        }
    }

    public class GuildTests : IDisposable
    {
        /// <summary>
        /// Set inside each test rather than in an initialiser, because each test needs a different
        /// player file.
        /// </summary>
        private GameServer _server;

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// Gives FramesUntil a limit of 200 and returns false on timeout, so callers wrap it in
        /// Assert.True.
        /// </summary>
        private static bool Shows(string text)
        {
            return TestGame.FramesUntil(() => Engine.Show().Contains(text), 200);
        }

        [Fact]
        public void SearchApplyResignAndCreateFromTheMainScene()
        {
            _server = new GameServer();
            TestGame.StartAndLogin(_server);
            Assert.True(Engine.Click("GuildButton"));
            Assert.True(Shows("GuildListUIRoot/SearchButton"));
            Assert.DoesNotContain("GuildCreatUIRoot", Engine.Show());

            Engine.Type("SearchInput", "Lotus");
            Engine.Click("SearchButton");
            // The other guild, JadeHall, dropping out of the list shows that the search reply has
            // been applied before row 0 is read.
            Assert.True(TestGame.FramesUntil(() => !Engine.Show().Contains("JadeHall")));
            Assert.Contains("GuildItemTemplate0/NameLabel \"IronLotus\"", Engine.Show());
            Engine.Click("GuildItemTemplate0");
            Assert.True(Shows("MemberItemTemplate0/TitleBG_Staff"));
            Assert.DoesNotContain("GuildMemberPromotionTipRoot", Engine.Show());

            // Resigning goes through the confirm dialog. The guild list with its create button
            // only comes back after the confirm.
            Engine.Click("ResignButton");
            Engine.Click("GuildMemberPromotionTipRoot/ConfirmButton");
            Assert.True(Shows("GuildListUIRoot/CreateGuildButton"));
            Engine.Click("CreateGuildButton");
            // Three rejections in turn: a disallowed character, a 17-character name the client
            // reports as too long, and the name IronLotus, which is already taken.
            Engine.Type("GuildCreatUIRoot/NameInput", "Red*Cloud");
            Engine.Click("GuildCreatUIRoot/CreateButton");
            Assert.True(Shows("That guild name is not allowed"));
            Engine.Type("GuildCreatUIRoot/NameInput", "RedCloudOfTheWest");
            Engine.Click("GuildCreatUIRoot/CreateButton");
            Assert.True(Shows("That name is too long"));
            Engine.Type("GuildCreatUIRoot/NameInput", "IronLotus");
            Engine.Click("GuildCreatUIRoot/CreateButton");
            Assert.True(Shows("That guild name is taken"));
            Engine.Type("GuildCreatUIRoot/NameInput", "RedCloud");
            // A second click while the request runs sends nothing.
            Engine.Click("GuildCreatUIRoot/CreateButton");
            Engine.Click("GuildCreatUIRoot/CreateButton");
            // The CEO badge on row 0 shows the new guild exists and the player leads it.
            Assert.True(Shows("MemberItemTemplate0/TitleBG_CEO"));
            // Assert.Single with a filter passes only if exactly one GuildCreateReq for RedCloud
            // reached the server, despite the double click.
            Assert.Single(_server.Received.OfType<GuildCreateReq>(), m => m.GuildName == "RedCloud");
            Engine.Click("GuildDetailInfoUIPrefab/MainUIButton");
            // The default player's 300 gold, less the creation price, leaves 100. The next test
            // shows that 150 gold is not enough to create a guild.
            Assert.True(Shows("GoldMoneyLabel \"100\""));
        }

        [Fact]
        public void CreatingWithTooLittleGoldOffersARecharge()
        {
            _server = new GameServer(TestGame.PlayerFile(p => p["PlayerInfo"]["GoldMoney"] = 150));
            TestGame.StartAndLogin(_server);
            Engine.Click("GuildButton");
            // Engine.Click returns false while the button is absent, so FramesUntil keeps clicking
            // until the list screen has built it.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("CreateGuildButton")));
            Engine.Type("GuildCreatUIRoot/NameInput", "RedCloud");
            Engine.Click("GuildCreatUIRoot/CreateButton");

            Assert.True(Shows("Not enough gold (150)"));
            // No GuildCreateReq at all means the gold check refused the creation on the client.
            Assert.DoesNotContain(_server.Received, m => m is GuildCreateReq);
        }

        [Fact]
        public void TheLeaderSetsTheNoticePromotesAMemberAndReadsItInTheLog()
        {
            _server = new GameServer(TestGame.PlayerFile(Level20Player.LeadsIronLotus));
            TestGame.StartAndLogin(_server);
            Engine.Click("GuildButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Click("AnnouncementButton")));
            // A 61-character notice is refused. The changer is then opened again with
            // AnnouncementButton before the valid notice is typed.
            Engine.Type("AnnouncementInput", new string('a', 61));
            Engine.Click("GuildAnnouncementChangerUIRoot/ConfirmButton");
            Assert.True(Shows("\"The notice is too long\""));
            Engine.Click("AnnouncementButton");
            Engine.Type("AnnouncementInput", "Meet at dawn");
            Engine.Click("GuildAnnouncementChangerUIRoot/ConfirmButton");
            Assert.True(Shows("NoticeLabel \"Meet at dawn\""));

            Engine.Click("MemberItemTemplate1/DetailInfoButton");
            // ElderWu's LastOnlineTime, two days back, is matched exactly, including the double
            // space and the trailing space.
            Assert.Contains("GuildMemberDetailInfoRoot/MemberLastOnlineTimeLabel \"2  days \"", Engine.Show());
            Engine.Click("PromotionButton");
            Engine.Click("GuildMemberPromotionTipRoot/ConfirmButton");
            Assert.True(Shows("MemberItemTemplate1/TitleBG_VP"));
            Engine.Click("LogButton");
            Assert.True(Shows("Master Tester made ElderWu vice master"));
        }

        [Fact]
        public void TheLogOpensForAGuildWithNoEventsClosesBackAndShowsAnExpulsion()
        {
            _server = new GameServer(TestGame.PlayerFile(Level20Player.LeadsIronLotus));
            TestGame.StartAndLogin(_server);
            Engine.Click("GuildButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Click("LogButton")));
            // A guild with no events renders the log root with empty text.
            Assert.True(Shows("GuildLogRoot \"\""));
            Engine.Click("GuildLogRoot/CloseButton");
            Assert.DoesNotContain("GuildLogRoot", Engine.Show());
            Assert.Contains("GuildDetailInfoUIPrefab/NoticeLabel", Engine.Show());

            Engine.Click("MemberItemTemplate1/DetailInfoButton");
            Engine.Click("BFireButton");
            Engine.Click("GuildMemberPromotionTipRoot/ConfirmButton");
            // Log entries begin with the local date as yyyy/MM/dd followed by a space. ClickUntil
            // keeps clicking LogButton until that appears, and the next line checks the rest of
            // the entry.
            Assert.True(TestGame.ClickUntil("LogButton", DateTime.Now.ToString("yyyy/MM/dd") + " "));
            Assert.Contains("  Master Tester expelled ElderWu\"", Engine.Show());
        }

        [Fact]
        public void PrayingSpendsAPrayerAndBuyingOneCostsGold()
        {
            _server = new GameServer(TestGame.PlayerFile(Level20Player.LeadsIronLotus));
            TestGame.StartAndLogin(_server);
            Engine.Click("GuildButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Click("GuildDetailInfoUIPrefab/PrayButton")));
            Assert.True(Shows("TodayParyNumberLabel \"1\""));
            Engine.Click("GuildPrayUIPrefab/PrayButton");
            // One prayer raises the player's points to 90 and uses up the single prayer for the
            // day.
            Assert.True(Shows("TodayMineParyPointNumberLabel \"90\""));
            Assert.Contains("TodayParyNumberLabel \"0\"", Engine.Show());
            Assert.Contains("WeekBestRoot/NameLabel \"Tester\"", Engine.Show());

            Engine.Click("GuildPrayUIPrefab/PrayButton");
            Assert.True(Shows("No prayers left today"));
            // The prayer that fails offers a purchase costing 20 gold, as checked on the next
            // line.
            Engine.Click("BuyButton");
            Assert.Contains("ShoppingCostLabel/Label \"20\"", Engine.Show());
            Engine.Click("GetPrayCountRoot/ConfirmButton");
            Assert.True(Shows("TodayParyNumberLabel \"1\""));
            Engine.Click("RankingButton");
            // The ranking puts ElderWu's 120 above Tester's 90. ElderWu's points are not set by
            // this file's player edits.
            Assert.True(Shows("1. ElderWu (IronLotus) 120\n2. Tester (IronLotus) 90\""));
            Engine.Click("BackButton");
            Assert.True(Shows("GuildDetailInfoUIPrefab/NoticeLabel"));
            Engine.Click("GuildDetailInfoUIPrefab/MainUIButton");
            // 300 starting gold less the 20 paid for the extra prayer gives 280.
            Assert.True(Shows("GoldMoneyLabel \"280\""));
        }

        [Fact]
        public void TheGuildShopRefreshCostsContributionUntilTheDaysRefreshesAreUsed()
        {
            _server = new GameServer(TestGame.PlayerFile(Level20Player.LeadsIronLotus));
            TestGame.StartAndLogin(_server);
            Engine.Click("GuildButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Click("ShopTabItem")));
            Assert.True(TestGame.FramesUntil(() => _server.Received.OfType<ShopListReq>().Any()));
            // A predicate that is always false makes FramesUntil run all 10 frames. This lets the
            // shop list reply settle before refresh is clicked; the result is ignored.
            TestGame.FramesUntil(() => false, 10);
            Assert.True(Engine.Click("ShopListUI/RefreshButton"));
            Assert.True(Shows("NameLabel \"Willow Sword\""));
            Engine.Click("ShopListUI/RefreshButton");
            // The Received count of 2 shows the second refresh reached the server before the new
            // first row is checked.
            Assert.True(TestGame.FramesUntil(() => _server.Received.OfType<GuildShopRefreshReq>().Count() == 2));
            Assert.True(Shows("ShopItem0/NameLabel \"Bronze Key\""));

            Engine.Click("ShopListUI/RefreshButton");
            Assert.True(Shows("No guild shop refreshes left today"));
            // The refused third refresh sent nothing, so the count stays at 2.
            Assert.Equal(2, _server.Received.OfType<GuildShopRefreshReq>().Count());
            // Contribution fell from 100 to 70, which is 30 spent across the two refreshes. The
            // guild detail screen shows the same figure after returning.
            Assert.Equal(70, Quaterex.ProjectM.Core.GameClient.instance.playerContext.guildContribute);
            Engine.Click("ShopListUI/ReturnButton");
            Assert.True(Shows("GuildDetailInfoUIPrefab/ContributeLabel \"70\""));
        }
    }
}
