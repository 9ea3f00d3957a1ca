/*
 * Plays the PVE chapters from the main scene against a stub GameServer. The server is built in the
 * field initializer; a test may replace it before logging in, and Dispose stops the last one.
 * OpenChapterOne opens chapter 1 and checks its star totals before the test fights, sweeps or
 * quits. Shows is public and is also used by PveEventTests: it polls the Engine.Show() dump for a
 * text until a frame limit.
 */
using System;
using System.IO;
using GameServerStub;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The PVE chapters from the main scene: the levels' fights and results, the star boxes, sweeps
    /// and quitting a fight.
    /// </summary>
    public class PveInstanceTests : IDisposable
    {
        /// <summary>
        /// The default player; a test that needs another player assigns a new server here, and
        /// Dispose stops that one.
        /// </summary>
        private GameServer _server = new GameServer();

        public void Dispose()
        {
            _server.Stop();
        }

        public static bool Shows(string text, int frames = 600)
        {
            // Returns false on timeout, so callers pass the dump as the assert message.
            return TestGame.FramesUntil(() => Engine.Show().Contains(text), frames);
        }

        private static void OpenChapterOne()
        {
            Assert.True(Engine.Click("PVEButton"));
            // Chapter 1 starts with 3 of its 18 stars, 3 of 9 on its levels screen.
            Assert.True(Shows("ChapterItemTemplate1/StarLabel \"3/18\""), Engine.Show());
            Assert.True(Engine.Click("ChapterItemTemplate1"));
            Assert.True(Shows("PveInstanceLevelsUIPrefab/StarLabel \"3/9\""), Engine.Show());
        }

        [Fact]
        public void AChaptersLevelsAreWonAndLostAndItsStarBoxOpens()
        {
            // The team's first two cards alone win level 102 and lose level 103.
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                var team = (Newtonsoft.Json.Linq.JArray)p["Kept"]["CardBattleTeamInfoAck"]["Cards"];
                // Removing index 3 before index 2 keeps the indices right: removing 2 first would
                // shift the fourth card to 2 and remove the fifth instead.
                team.RemoveAt(3);
                team.RemoveAt(2);
            }));
            TestGame.StartAndLogin(_server);
            OpenChapterOne();

            // The level's end story plays once; an earlier test may have seen it.
            PlayerPrefs.DeleteKey(ClientDefine.GetStoryBoardPlayerPrefKey(102, "BattleEnd", 0));
            Assert.True(Engine.Click("FightButton"));
            Assert.True(Shows("StoryBoard/ContentLabel \"The mossy bridge holds", 4000), Engine.Show());
            Assert.True(Engine.Click("StoryBoard/ConfirmButton"));
            // Three stars take the levels screen from 3/9 to 6/9.
            Assert.True(Shows("Stars: 3\nVictory\nStamina Bun x1"), Engine.Show());
            Assert.True(Engine.Click("CloseButton"));
            Assert.True(Shows("PveInstanceLevelsUIPrefab/StarLabel \"6/9\""), Engine.Show());

            Assert.True(Engine.Click("LevelItemTemplate2"));
            // The two-card team loses level 103 within 6000 frames: no stars and no completion.
            Assert.True(TestGame.ClickUntil("FightButton", "Stars: 0\nDefeat\"", 6000), Engine.Show());
            Assert.True(Engine.Click("CloseButton"));
            Assert.True(Shows("LevelItemTemplate2/StarLabel \"0/3\""), Engine.Show());
            Assert.False(GameClient.instance.playerContext.GetInstanceInfoById(1).DifficultEasyInfo.LevelList[2].IsCompleted);
            // The loss leaves the next chapter locked.
            Assert.True(GameClient.instance.playerContext.GetInstanceInfoById(2).IsLock);

            Assert.True(Engine.Click("Box2/BoxSprite"));
            // Box 2 needs 6 stars, which the win just reached.
            Assert.True(Shows("Box 2: 6/6 stars"), Engine.Show());
            int gold = GameClient.instance.playerContext.goldMoney;
            Assert.True(Engine.Click("ConfirmButton"));
            Assert.True(Shows("Opened\""), Engine.Show());
            // Opening the box pays 20 gold.
            Assert.True(TestGame.FramesUntil(() => GameClient.instance.playerContext.goldMoney == gold + 20));
            Assert.True(Engine.Click("ConfirmButton"));
            Assert.True(Shows("Box2/BoxSprite sprite=Box_Got"), Engine.Show());
            // Exactly one chest request reached the server.
            Assert.Single(_server.Received.FindAll(m => m is InstanceChestRewardReq));
        }

        [Fact]
        public void QuittingAFightLogsAFailureAndCompletesNothing()
        {
            TestGame.StartAndLogin(_server);
            OpenChapterOne();
            Assert.True(Engine.Click("FightButton"));
            Assert.True(Shows("FunctionButtons/PauseButton button=on"), Engine.Show());
            Assert.DoesNotContain("SkillName", Engine.Show()); // the cut-in shows only while a skill plays
            // Quit cannot be clicked until the fight is paused.
            Assert.False(Engine.Click("QuitButton"));

            TextWriter console = Console.Error;
            var log = new StringWriter();
            // The DataEye log lines are written to stderr; the finally block restores it so a
            // failed click leaves later tests writing to the console.
            Console.SetError(log);
            try
            {
                Assert.True(Engine.Click("PauseButton"));
                Assert.True(Engine.Click("QuitButton"));
                Assert.True(Shows("LevelItemTemplate1/SelectedRoot"), Engine.Show());
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.Contains("DataEye LevelFail The Mossy Bridge", log.ToString());
            Assert.DoesNotContain("LevelComplete", log.ToString());
            // Quitting records no stars.
            Assert.Contains("LevelItemTemplate1/StarLabel \"0/3\"", Engine.Show());
        }

        [Fact]
        public void AThreeStarLevelIsSweptUntilItsChallengesAreUsedThenRefreshedForGold()
        {
            TestGame.StartAndLogin(_server);
            OpenChapterOne();
            Assert.True(Engine.Click("LevelItemTemplate0"));
            // Five sweeps take the level's daily challenges from 5 down to 0, one per click.
            for (int left = 4; left >= 0; left--)
            {
                Assert.True(Engine.Click("SweepButton"));
                Assert.True(Shows("ChallengeCountLabel \"" + left + "/5\""), Engine.Show());
            }
            Assert.Contains("SweepButton button=off", Engine.Show());
            Assert.True(Engine.Click("FightButton"));
            // With no challenges left, a fight is refused too.
            Assert.True(Shows("No challenges left today"), Engine.Show());

            int gold = GameClient.instance.playerContext.goldMoney;
            Assert.True(Engine.Click("RefreshButton"));
            Assert.True(Shows("ChallengeCountLabel \"5/5\""), Engine.Show());
            // A refresh restores 5/5 for 10 gold.
            Assert.True(TestGame.FramesUntil(() => GameClient.instance.playerContext.goldMoney == gold - 10));
        }
    }
}
