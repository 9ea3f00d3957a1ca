/*
 * Plays the adventure end to end through the UI: each test builds its own GameServer stub, often
 * from a player file with a changed field, and logs in. Every step clicks an object by path with
 * Engine.Click and then waits for the next screen with PveInstanceTests.Shows, so the assertions
 * walk the screens in the order the game shows them. Engine.Show() is passed as each assertion's
 * message so that a failure prints the whole active UI. At the end, some tests count the requests
 * in the server's Received list to check what the client sent.
 */
using System;
using System.IO;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The adventure from the main scene's events list: its roads, a fight, rewards, the way's boxes
    /// and starting anew.
    /// </summary>
    public class AdventureTests : IDisposable
    {
        /// <summary>
        /// Assigned inside each test rather than in a constructor, because tests start the server
        /// from different player files; Dispose stops the server once the test ends.
        /// </summary>
        private GameServer _server;

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>From the main scene to the event of the list's item index.</summary>
        public static void EnterEvent(int index)
        {
            // Click is also true for a shown but disabled button that took no click, so these
            // asserts only prove the object was on screen.
            Assert.True(Engine.Click("PVEExButton"));
            // Waits for the event item before clicking it; the second argument is only the
            // assertion message.
            Assert.True(PveInstanceTests.Shows("PVEEventItemSource" + index + "/EventSprite"), Engine.Show());
            Assert.True(Engine.Click("PVEEventItemSource" + index + "/EventSprite"));
            Assert.True(Engine.Click("EnterButton"));
        }

        /// <summary>From the main scene, starts an adventure and the fight of its first road.</summary>
        private static void StartTheFirstRoadsFight()
        {
            // The adventure is item 3 of the main scene's events list.
            EnterEvent(3);
            Assert.True(PveInstanceTests.Shows("InitRoot/StartAdventureButton"), Engine.Show());
            Assert.True(Engine.Click("StartAdventureButton"));
            // Road 0 must be the bandit fight before it is picked; StartBattleButton then appears
            // only for a fight.
            Assert.True(PveInstanceTests.Shows("PathItemTemplate0/EventLabel \"Bandits on the road\""), Engine.Show());
            Assert.True(Engine.Click("PathItemTemplate0"));
            Assert.True(PveInstanceTests.Shows("StartBattleButton"), Engine.Show());
            Assert.True(Engine.Click("StartBattleButton"));
        }

        /// <summary>
        /// Takes a finished road's reward: continue, close the item popup and decline the honour
        /// buf offer. It ends when the road choice is shown again, so the caller can pick the next
        /// road.
        /// </summary>
        private static void TakeReward()
        {
            Assert.True(PveInstanceTests.Shows("ContinueAdventureButton"), Engine.Show());
            Assert.True(Engine.Click("ContinueAdventureButton"));
            Assert.True(PveInstanceTests.Shows("GetItemUI/CloseButton"), Engine.Show());
            Assert.True(Engine.Click("GetItemUI/CloseButton"));
            Assert.True(PveInstanceTests.Shows("UnselectingHonourBufButton"), Engine.Show());
            Assert.True(Engine.Click("UnselectingHonourBufButton"));
            Assert.True(PveInstanceTests.Shows("PathItemTemplate0"), Engine.Show());
        }

        [Fact]
        public void AnAdventureWalksThroughAFightAndChestsToTheBoxOfItsFifthPoint()
        {
            _server = new GameServer();
            TestGame.StartAndLogin(_server);
            StartTheFirstRoadsFight();
            // The longer limit of 4000 gives the fight time to end with its victory screen.
            Assert.True(PveInstanceTests.Shows("Stars: 3\nVictory", 4000), Engine.Show());
            Assert.True(Engine.Click("CloseButton"));
            Assert.True(PveInstanceTests.Shows("HonourValueLabel \"5x3=15 +10\""), Engine.Show());
            TakeReward();

            // The second road, picked after the fight, shows different honour figures and no fight
            // screen.
            Assert.True(Engine.Click("PathItemTemplate0"));
            Assert.True(PveInstanceTests.Shows("HonourValueLabel \"0x0=0 +3\""), Engine.Show());
            TakeReward();
            // The fight road and the road after it, plus these three, make five roads taken, hence
            // the arrived point 5 checked below.
            foreach (int road in new[] { 0, 1, 0 })
            {
                Assert.True(Engine.Click("PathItemTemplate" + road));
                TakeReward();
            }
            Assert.Contains("ArrivedPointLabel \"5\"", Engine.Show());
            Assert.Contains("SpecialPointTemplate0/RewardBox", Engine.Show());

            // Box 1 is at a point not yet reached, so clicking it only shows a hint that
            // ConfirmButton closes.
            Assert.True(Engine.Click("SpecialPointTemplate1"));
            Assert.True(PveInstanceTests.Shows("Reach this point to open the box"), Engine.Show());
            Assert.True(Engine.Click("ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("SpecialPointTemplate0/RewardBox"), Engine.Show());
            // Box 0 was reached: confirming opens it, and once closed it turns into a TakenBox.
            Assert.True(Engine.Click("SpecialPointTemplate0"));
            Assert.True(PveInstanceTests.Shows("Red Cliff Camp\nEnergy Tea x3"), Engine.Show());
            Assert.True(Engine.Click("ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("Silver x2000\nOpened"), Engine.Show());
            Assert.True(Engine.Click("CloseButton"));
            Assert.True(PveInstanceTests.Shows("SpecialPointTemplate0/TakenBox"), Engine.Show());
            // Exactly one AdventureBonusBoxReq, so clicking the unreached box sent nothing.
            Assert.Single(_server.Received.FindAll(m => m is AdventureBonusBoxReq));
        }

        [Fact]
        public void TheHonourBufsBoughtShowTheirEffectsOnTheTeamInTheAdventuresFight()
        {
            // Starts with honour bufs 1, 2 and 3 already held, so the fight's team carries the
            // effect objects of all three.
            _server = new GameServer(TestGame.PlayerFile(p => p["Kept"]["AdventrueInfoAck"]["HonourBufList"] = new JArray(1, 2, 3)));
            TestGame.StartAndLogin(_server);
            StartTheFirstRoadsFight();

            // Waits for the first effect object only; the other two are then checked on the same
            // screen without waiting.
            Assert.True(PveInstanceTests.Shows("Army1/IronWall(Clone)"), Engine.Show());
            Assert.Contains("Army1/SwiftBlade(Clone)", Engine.Show());
            Assert.Contains("Army1/HealingBreeze(Clone)", Engine.Show());
        }

        [Fact]
        public void AnEndedAdventureStartsAnewAtItsStartPanelOnceItsReachedBoxesAreOpened()
        {
            // Replaces the kept adventure info with only State, CurrentLevel and
            // RefreshCountLeftNum, so the event opens on its ActivityLostRoot panel.
            _server = new GameServer(TestGame.PlayerFile(p => p["Kept"]["AdventrueInfoAck"] = JObject.FromObject(new { State = 4, CurrentLevel = 6, RefreshCountLeftNum = 1 })));
            TestGame.StartAndLogin(_server);
            EnterEvent(3);
            // The label shows 1, the RefreshCountLeftNum set above.
            Assert.True(PveInstanceTests.Shows("ActivityLostRoot/ResidueNumberLabel \"1\""), Engine.Show());
            Assert.True(Engine.Click("RestartAdventureButton"));
            Assert.True(PveInstanceTests.Shows("Open the boxes you reached"), Engine.Show());
            // With a reached box still closed, restarting first asks for it to be opened and sends
            // no AdventureRefreshReq.
            Assert.Empty(_server.Received.FindAll(m => m is AdventureRefreshReq));

            Assert.True(Engine.Click("SpecialPointTemplate0"));
            Assert.True(PveInstanceTests.Shows("Confirm to open the box"), Engine.Show());
            Assert.True(Engine.Click("ConfirmButton"));
            Assert.True(PveInstanceTests.Shows("Opened\""), Engine.Show());
            Assert.True(Engine.Click("CloseButton"));
            Assert.True(PveInstanceTests.Shows("SpecialPointTemplate0/TakenBox"), Engine.Show());
            // With the box taken, the same button now leads back to the start panel and the ended
            // panel is gone.
            Assert.True(Engine.Click("RestartAdventureButton"));
            Assert.True(PveInstanceTests.Shows("InitRoot/StartAdventureButton"), Engine.Show());
            Assert.DoesNotContain("ActivityLostRoot", Engine.Show());
        }
    }
}
