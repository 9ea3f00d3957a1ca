/*
 * Tests the DaoChang activity screens: signing up, changing the team from the sign-up dialog,
 * entry limits, fighting and buying extra fights. Each test builds its own GameServer from the
 * player file, sometimes edited through PlayerFile, and assigns _server before login so Dispose
 * can stop it. Shows polls the scene dump frame by frame, because replies and screen changes land
 * over several frames.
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
    public class DaoChangTests : IDisposable
    {
        /// <summary>
        /// Set by each test rather than by a constructor, because several tests need an edited
        /// player file.
        /// </summary>
        private GameServer _server;

        public void Dispose()
        {
            _server.Stop();
        }

        private static bool Shows(string text, int frames = 300)
        {
            // Steps up to the given number of engine frames, 300 by default, and is true once the
            // text appears.
            return TestGame.FramesUntil(() => Engine.Show().Contains(text), frames);
        }

        /// <summary>The fight days of the activity, the player signed up in a team of three.</summary>
        private static void InTheFightDays(JObject player)
        {
            JObject daoChang = (JObject)player["Kept"]["DaoChangInfoAck"];
            // With State 1 and the application finished, the client shows the fight screen rather
            // than the sign-up.
            daoChang["State"] = 1;
            daoChang["ApplicationFinished"] = true;
            daoChang["PlayerList"] = JArray.FromObject(new[]
            {
                new { UserId = "u-iron", Name = "IronMonk", CardIdList = new[] { 1001, 1002, 1003 }, Score = 6, WinCount = 3 },
                new { UserId = "Tester", Name = "Tester", CardIdList = new[] { 1001, 1002 }, Score = 4, WinCount = 2 },
                new { UserId = "u-luo", Name = "LuoFeng", CardIdList = new[] { 1003 }, Score = 2, WinCount = 1 },
            });
            // This order matters: the fight test expects the opponent to be u-luo, the member
            // listed after Tester.
            daoChang["TeamUserIdList"] = new JArray("Tester", "u-luo", "u-iron");
        }

        [Fact]
        public void TheSignUpDaysShowTheButtonAndTheSignUpIsKept()
        {
            _server = new GameServer();
            TestGame.StartAndLogin(_server);
            // FramesUntil keeps trying the click until the button exists and accepts it.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("DaoChangButton")));
            Assert.True(Shows("ApplyRoot/RewardItemTemplate0/IconSprite sprite=Kongfu3002"));
            Assert.Contains("ApplyRoot/RequestCondLabel \"Any team may enter\"", Engine.Show());
            Assert.DoesNotContain("ApplyDialogRoot", Engine.Show());

            Engine.Click("SignUpButton");
            Engine.Click("ApplyDialogRoot/ConfirmButton");
            Assert.True(Shows("ApplyRoot/SignedUpTag"));
            Assert.DoesNotContain("SignUpButton", Engine.Show());
            // Confirming sends a DaoChangApplicationReq, and the signed-up tag replaces the
            // button.
            Assert.Contains(_server.Received, m => m is DaoChangApplicationReq);
        }

        [Fact]
        public void ATeamChangedFromTheSignUpClosesBackToTheActivity()
        {
            _server = new GameServer();
            TestGame.StartAndLogin(_server);
            Assert.True(TestGame.FramesUntil(() => Engine.Click("DaoChangButton")));
            Assert.True(TestGame.FramesUntil(() => Engine.Click("SignUpButton")));
            TestGame.ClickAndWait("ApplyDialogRoot/ChangeBattleTeamButton", "BattleTeamUI/Slot4");
            TestGame.ClickAndWait("Slot4", "CardListUI/Card1003");
            TestGame.ClickAndWait("Card1003", "CardInfoDetailPrefab/IntoBattleButton");
            TestGame.ClickAndWait("IntoBattleButton", "\"> Slot 5: Mei Lan Lv.1\"");
            // Closing the team screen returns to the activity's sign-up view, not to the main
            // scene.
            TestGame.ClickAndWait("BattleTeamUI/CloseButton", "ApplyRoot/SignUpButton");
        }

        [Fact]
        public void ATeamBreakingTheActivitysLimitsIsNotSignedUp()
        {
            // Only the activity id changes, so the default team fails that activity's entry
            // conditions and the client sends no application.
            _server = new GameServer(TestGame.PlayerFile(p => p["Kept"]["DaoChangInfoAck"]["CurrentActivityId"] = 2));
            TestGame.StartAndLogin(_server);
            Assert.True(TestGame.FramesUntil(() => Engine.Click("DaoChangButton")));
            Assert.True(TestGame.FramesUntil(() => Engine.Click("SignUpButton")));
            Engine.Click("ApplyDialogRoot/ConfirmButton");

            Assert.True(Shows("Your team does not meet the entry conditions"));
            Assert.DoesNotContain(_server.Received, m => m is DaoChangApplicationReq);
        }

        /// <summary>
        /// The client refuses fights from the activity's fight end hour (23:00) on; the fight is
        /// fought before it.
        /// </summary>
        [Fact]
        public void InTheFightDaysTheNextTeamMemberIsFoughtAndTheRankingMoves()
        {
            _server = new GameServer(TestGame.PlayerFile(InTheFightDays));
            TestGame.StartAndLogin(_server);
            Assert.True(TestGame.FramesUntil(() => Engine.Click("DaoChangButton")));
            Assert.True(Shows("FightRoot/FightCountLabel \"5/5\""));
            // Ranking rows read rank, name, wins and score: Tester is second with the 2 wins and 4
            // points set above.
            Assert.Contains("RankingItemTemplate1 \"[00ff00]2  Tester 2 4[-]\"", Engine.Show());
            Engine.Click("BeginFightButton");
            Engine.Click("FightDialogRoot/ConfirmButton");
            // Uses local time; from 23:00 on the client refuses, and the test ends after that tip.
            if (DateTime.Now.Hour >= 23)
            {
                Assert.True(Shows("Today's fights are over"));
                return;
            }

            // The fight itself runs over many frames, so the win screen gets up to 3000.
            Assert.True(Shows("PvpBattleUI/WinGroup", 3000));
            Assert.True(Shows("ButtonConfirm button=on"));
            Engine.Click("ButtonConfirm");
            Assert.True(Shows("FightRoot/FightCountLabel \"4/5\""));
            // A win adds one to wins and two to score, 2 4 becoming 3 6, and uses one of the five
            // fights.
            Assert.Contains("Tester 3 6", Engine.Show());
            Engine.Click("CheckFightRecordButton");
            Assert.True(Shows("vs LuoFeng Lv.1  Won"));
            // Exactly one result was verified, and it was against u-luo.
            Assert.Equal("u-luo", _server.Received.OfType<DaoChangPVPFightResultVerifyReq>().Single().UserId);
        }

        [Fact]
        public void WithNoFightsLeftGoldBuysOneMore()
        {
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                InTheFightDays(p);
                // With no fights left the screen offers BuyFightCountButton, and after buying,
                // BeginFightButton shows.
                p["Kept"]["DaoChangInfoAck"]["ReleaseChallengeCount"] = 0;
            }));
            TestGame.StartAndLogin(_server);
            Assert.True(TestGame.FramesUntil(() => Engine.Click("DaoChangButton")));
            Assert.True(TestGame.FramesUntil(() => Engine.Click("BuyFightCountButton")));
            Assert.True(Shows("Spend 20 gold for 1 more challenges? (0/5)"));
            Engine.Click("TipsWindowUI/ConfirmButton");

            Assert.True(Shows("FightRoot/FightCountLabel \"1/5\""));
            Assert.Contains("FightRoot/BeginFightButton", Engine.Show());
            Engine.Click("CommonRoot/MainUIButton");
            // The gold shown on the main screen is 280 after the 20-gold purchase.
            Assert.True(Shows("GoldMoneyLabel \"280\""));
        }
    }
}
