/*
 * End-to-end tests of the guild instances, with the player leading a guild and holding chapter 1
 * cleared. Each test builds a stub server from a player file edited for its case, logs in, and
 * reaches the guild's instance list through OpenGuildInstances. Shows and TestGame.FramesUntil
 * wait on text in Engine.Show's scene dump. Clicks on items that may not exist yet are retried
 * until Engine.Click succeeds. The server's received requests show whether an action was sent or
 * refused on the client.
 */
using System;
using System.Linq;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class GuildPveTests : IDisposable
    {
        private GameServer _server;

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// By default it gives up after 300 frames.
        /// </summary>
        private static bool Shows(string text, int frames = 300)
        {
            return TestGame.FramesUntil(() => Engine.Show().Contains(text), frames);
        }

        /// <summary>The player leads IronLotus and has cleared chapter 1, the guild's instance.</summary>
        private static void LeadsWithChapterOneCleared(JObject player)
        {
            Level20Player.LeadsIronLotus(player);
            JArray levels = (JArray)player["Kept"]["InstanceInfoAck"]["Chapters"][0]["EasyLevelInfo"];
            foreach (JToken level in levels)
            {
                level["IsLock"] = false;
                level["IsCompleted"] = true;
            }
        }

        private static void OpenGuildInstances()
        {
            Engine.Click("GuildButton");
            // The guild window builds over several frames, so the tab is clicked until the click
            // succeeds.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("GuilPveBattleTableItem")));
            Assert.True(Shows("GuilPveBattleUIRoot/ItemTemplate0/NameLabel \"Chapter 1: Bamboo Valley\""));
        }

        [Fact]
        public void AnOpenedInstanceIsFoughtToItsResultItsCardChosenAndItsFirstKillKept()
        {
            _server = new GameServer(TestGame.PlayerFile(LeadsWithChapterOneCleared));
            TestGame.StartAndLogin(_server);
            OpenGuildInstances();
            Assert.Contains("ItemTemplate0/UnlockButton", Engine.Show());
            // Before it is opened, the instance offers only unlock.
            Assert.DoesNotContain("ItemTemplate0/GotoButton", Engine.Show());
            Engine.Click("ItemTemplate0/UnlockButton");
            Engine.Click("TipsUnlockBattleOrNot/ConfirmButton");
            // The go-to button appears only after the open request is answered.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("ItemTemplate0/GotoButton")));
            Assert.True(Shows("LevelNameLabel \"Bandit Camp\""));

            Engine.Click("PlayButton");
            Assert.True(Shows("GuildInstanceResultUI/FlippingCard01/Back", 3000));
            // The card stays face down until it is clicked.
            Assert.DoesNotContain("FlippingCard01/Front", Engine.Show());
            Engine.Click("FlippingCard01");
            Assert.True(Shows("FlippingCard01/Front/ItemName \"Willow Sword\""));
            // Flipping the card sends the drop choice to the server.
            Assert.True(TestGame.FramesUntil(() => _server.Received.OfType<PVPFightChooseDropItemReq>().Any()));
            // Confirm is clicked until the first-kill message shows.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("ButtonConfirm") && Engine.Show().Contains("First kill on the server!")));
            Engine.Click("BattleRecordConfirmButton");
            // One kill takes the level's progress to 100%.
            Assert.True(Shows("LevelItemTemplate0/ProgressLabel \"100%\""));

            Engine.Click("LevelItemTemplate0");
            Engine.Click("RankingListButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Click("FirstKillTab")));
            Assert.True(Shows("FirstKillRoot/FirstKillerNameLabel \"Tester\""));
            // The first-kill time starts with the current year.
            Assert.Contains("FirstKillTimeLabel \"" + DateTime.Now.Year + "-", Engine.Show());
        }

        [Fact]
        public void AGuildWithTooFewTokensDoesNotOpenTheInstance()
        {
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                LeadsWithChapterOneCleared(p);
                // The guild holds only 50 tokens.
                p["Kept"]["GuildInfoAck"]["DetailInfo"]["TotalGIToken"] = 50;
            }));
            TestGame.StartAndLogin(_server);
            OpenGuildInstances();
            Engine.Click("ItemTemplate0/UnlockButton");
            Engine.Click("TipsUnlockBattleOrNot/ConfirmButton");

            Assert.True(Shows("The guild has too few tokens to open it"));
            // The refusal is made on the client, so no open request reaches the server.
            Assert.DoesNotContain(_server.Received, m => m is GuildInstanceOpenReq);
        }

        [Fact]
        public void APassedInstancesRewardIsChosenOnce()
        {
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                LeadsWithChapterOneCleared(p);
                // Chapter 0 is already passed with three rewards to choose from, the third being 5
                // of item 4001.
                p["Kept"]["GuildInstanceInfoAck"]["Chapters"][0] = JObject.FromObject(new
                {
                    InstanceId = 1,
                    Status = 2,
                    ProgressPercent = 10000,
                    PassRewardList = new[] { new { Type = 4, Id = 2001, Num = 1 }, new { Type = 6, Id = 3002, Num = 1 }, new { Type = 3, Id = 4001, Num = 5 } },
                });
            }));
            TestGame.StartAndLogin(_server);
            OpenGuildInstances();
            Engine.Click("ItemTemplate0/PrizeItemButton");
            Assert.True(Shows("GuildSelectRewardUIRoot/Item03/Count \"5\""));
            // A reward's detail closes back to the choice.
            TestGame.ClickAndWait("GuildSelectRewardUIRoot/Item01/Icon", "EquipKongfuDetailUI/NameLabel \"Willow Sword\"");
            // Closing the detail brings back the same choice window.
            TestGame.ClickAndWait("EquipKongfuDetailUI/CloseButton", "GuildSelectRewardUIRoot/Item03/Count \"5\"");
            Engine.Click("Item03/ItemConfirmButton");
            Engine.Click("GuildSelectRewardUIRoot/ConfirmButton");

            Assert.True(Shows("Stamina Bun x5"));
            // Once a reward has been taken, the prize button is gone.
            Assert.DoesNotContain("ItemTemplate0/PrizeItemButton", Engine.Show());
            // Item 4001's count rises to 8 with the 5 chosen.
            Assert.True(TestGame.FramesUntil(() => Quaterex.ProjectM.Core.GameClient.instance.playerContext.GetItemCountById(4001) == 8));
            // The success path's redraw closes the reward window.
            TestGame.ClickAndWait("GetItemUI/ConfirmButton", "GuilPveBattleUIRoot/ItemTemplate0");
            // The reward window is gone too.
            Assert.DoesNotContain("GuildSelectRewardUIRoot", Engine.Show());
        }
    }
}
