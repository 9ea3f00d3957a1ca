using System;
using System.IO;
using GameServerStub;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The scripted battles from their starts: the opening fight of a first login and the guided
    /// battles of the prologue.
    /// </summary>
    public class GuideAndDemoBattleTests : IDisposable
    {
        /// <summary>
        /// Each test creates its own server with its own player file before logging in, and Dispose
        /// stops it.
        /// </summary>
        private GameServer _server;

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void AFirstLoginPlaysTheOpeningFightWithItsStoriesAndThenEntersTheMainScene()
        {
            // A level 1 player with no guide step done gets the opening fight on login.
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                p["PlayerInfo"]["Level"] = 1;
                p["PlayerInfo"]["Exp"] = 0;
                p["PlayerInfo"]["LastUserGuideId"] = 0;
            }));
            TestGame.StartAndLogin(_server);
            // PveInstanceTests.Shows waits on the dump text, and its optional count raises the
            // frame limit for longer stretches of battle.
            Assert.True(PveInstanceTests.Shows("OpeningUI/CloseButton"), Engine.Show());
            Assert.True(Engine.Click("OpeningUI/CloseButton"));
            Assert.True(PveInstanceTests.Shows("The escort of Captain Lei is ambushed"), Engine.Show());
            Assert.True(Engine.Click("StoryBoard/ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("Hold the line!"), Engine.Show());
            Assert.True(Engine.Click("StoryBoard/ConfirmButton"));

            // The fight plays until the stranger's story, taking up to 3000 frames, with damage
            // numbers already shown.
            Assert.True(PveInstanceTests.Shows("A stranger in grey", 3000), Engine.Show());
            Assert.Contains("DemoPvpBattleUI/Damage_", Engine.Show());
            Assert.DoesNotContain("BlackMask", Engine.Show()); // the ending's masks wait for the end
            Assert.True(Engine.Click("StoryBoard/ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("The ambush is over", 3000), Engine.Show());
            // The battle UI is gone once the ending story shows.
            Assert.DoesNotContain("DemoPvpBattleUI", Engine.Show());
            Assert.True(Engine.Click("StoryBoard/ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("Choose who walks with you"), Engine.Show());
            Assert.True(Engine.Click("StoryBoard/ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("CardSelectUI/Choice1"), Engine.Show());

            // The pick gives its hero, and the flow goes on to the naming story.
            Assert.True(Engine.Click("CardSelectUI/Choice1"));
            Assert.True(PveInstanceTests.Shows("The stranger in grey watches"), Engine.Show());
            // Choice 1 adds card 1013 to the player's cards.
            Assert.Contains(Quaterex.ProjectM.Core.GameClient.instance.playerContext.clientCardInfoList, c => c.CardId == 1013);
            // The naming shows the player's info under the name input.
            Assert.True(Engine.Click("StoryBoard/ConfirmButton") && PveInstanceTests.Shows("What is yours?") && Engine.Click("StoryBoard/ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("PlayerInfoUI/NameValueLabel \"Tester\""), Engine.Show());
        }

        [Fact]
        public void TheProloguesGuideTurnsItsFightIntoTheGuidedBattleWhichWaitsForTheAskedButton()
        {
            // Guide step 12 is set and the third easy level of chapter index 2 is opened, so the
            // next fight is the guided one.
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                p["PlayerInfo"]["LastUserGuideId"] = 12;
                p["Kept"]["InstanceInfoAck"]["Chapters"][2]["EasyLevelInfo"][2] = JToken(new { IsLock = false, IsCompleted = false, StarNum = 0 });
            }));
            TestGame.StartAndLogin(_server);
            Assert.True(Engine.Click("PVEButton"));
            Assert.True(PveInstanceTests.Shows("ChapterItemTemplate0/NameLabel \"Prologue: The Road Begins\""), Engine.Show());
            Assert.True(Engine.Click("ChapterItemTemplate0"));
            Assert.True(PveInstanceTests.Shows("UserGuideUI/ContentLabel \"Xiaoman: your heroes can fight on their own."), Engine.Show());
            Assert.True(Engine.Click("UserGuideUI/CloseButton"));
            Assert.True(Engine.Click("FightButton"));

            Assert.True(PveInstanceTests.Shows("UserGuideBattle_UI/XiaomanDialog", 3000), Engine.Show());
            Assert.True(Engine.Click("XiaomanDialog"));
            // Without the asked button the battle waits: 300 frames pass without a result.
            Engine.RunFrames(300);
            Assert.DoesNotContain("PveBattleResult", Engine.Show());
            Assert.True(Engine.Click("AutoButton"));
            // Once auto fight is on, the battle ends in victory.
            Assert.True(PveInstanceTests.Shows("Let Them Fight (Easy)\nStars: 3\nVictory", 4000), Engine.Show());
            // Winning sends the next guide step, 13, to the server.
            Assert.Contains(_server.Received, m => m is UserGuideReq && ((UserGuideReq)m).UserGuideId == 13);
        }

        [Fact]
        public void TheFirstGuidedBattleWaitsForTheAskedDragAndPlaysOnToItsResult()
        {
            // At guide step 10, only the first of the three easy levels is open.
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                p["PlayerInfo"]["LastUserGuideId"] = 10;
                p["Kept"]["InstanceInfoAck"]["Chapters"][2]["EasyLevelInfo"][0] = JToken(new { IsLock = false, IsCompleted = false, StarNum = 0 });
                p["Kept"]["InstanceInfoAck"]["Chapters"][2]["EasyLevelInfo"][1] = JToken(new { IsLock = true, IsCompleted = false, StarNum = 0 });
                p["Kept"]["InstanceInfoAck"]["Chapters"][2]["EasyLevelInfo"][2] = JToken(new { IsLock = true, IsCompleted = false, StarNum = 0 });
            }));
            TestGame.StartAndLogin(_server);
            PlayerPrefs.DeleteKey("PvEAutoFight"); // an earlier test's fight may have left auto-fight on
            Assert.True(Engine.Click("PVEButton"));
            Assert.True(PveInstanceTests.Shows("ChapterItemTemplate0"), Engine.Show());
            Assert.True(Engine.Click("ChapterItemTemplate0"));
            Assert.True(PveInstanceTests.Shows("UserGuideUI/CloseButton"), Engine.Show());
            Assert.True(Engine.Click("UserGuideUI/CloseButton"));
            Assert.True(Engine.Click("FightButton"));
            Assert.True(PveInstanceTests.Shows("UserGuideBattle_UI/XiaomanDialog", 3000), Engine.Show());
            Assert.True(Engine.Click("XiaomanDialog"));
            Assert.True(PveInstanceTests.Shows("TouchGuide/TouchTo", 3000), Engine.Show());

            // The warrior is asked to move: a drag onto an enemy is refused and the guide waits on.
            Assert.True(Engine.Drag("Army1", "Enemy5"));
            Engine.RunFrames(10);
            Assert.Contains("TouchGuide/TouchTo", Engine.Show());
            // The target is given here as a position, not an object name, and this drag is the one
            // the guide accepts.
            Assert.True(Engine.Drag("Army1", "1,-2"));
            Assert.True(TestGame.FramesUntil(() => !Engine.Show().Contains("TouchGuide")), Engine.Show());
            Assert.True(PveInstanceTests.Shows("TouchGuide/TouchTo", 3000), Engine.Show());
            // The second unit's asked move is onto an enemy.
            Assert.True(Engine.Drag("Army2", "Enemy7"));
            Assert.True(PveInstanceTests.Shows("XiaomanDialog", 3000), Engine.Show());
            Assert.True(Engine.Click("XiaomanDialog"));
            Assert.True(PveInstanceTests.Shows("TouchGuide", 3000), Engine.Show());
            // The skill button is the last asked action, and the battle then plays on to victory.
            Assert.True(Engine.Click("SkillButton1"));
            Assert.True(PveInstanceTests.Shows("First Steps (Easy)\nStars: 3\nVictory", 4000), Engine.Show());
        }

        /// <summary>
        /// Turns an anonymous object into JSON so it can replace an entry in the player file.
        /// </summary>
        private static Newtonsoft.Json.Linq.JToken JToken(object value)
        {
            return Newtonsoft.Json.Linq.JToken.FromObject(value);
        }
    }
}
