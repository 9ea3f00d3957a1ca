/*
 * Runs the main scene's event screens against a stub GameServer through the Engine driver. Each
 * test calls Start, which builds the server from a player file, optionally edited, and logs in; it
 * then enters an event by index with AdventureTests.EnterEvent. From there the test clicks named
 * UI elements and waits for text in the Engine.Show() dump. Assertions check the screen, the
 * client's playerContext and the requests the server received. Fights get longer frame limits than
 * the default 600.
 */
using System;
using GameServerStub;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The events of the main scene's events list, entered at level 20: their levels, fights, sweeps
    /// and the other actions of each screen.
    /// </summary>
    public class PveEventTests : IDisposable
    {
        /// <summary>
        /// Set only by Start, so every test must call Start first; otherwise Dispose calls Stop on
        /// null.
        /// </summary>
        private GameServer _server;

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// Uses PveInstanceTests' polling so both classes wait the same way: true as soon as the
        /// dump holds the text, false after frames frames.
        /// </summary>
        private static bool Shows(string text, int frames = 600)
        {
            return PveInstanceTests.Shows(text, frames);
        }

        /// <summary>
        /// edit gets the player JSON before the server loads it; null keeps the default player.
        /// </summary>
        private void Start(Action<Newtonsoft.Json.Linq.JObject> edit = null)
        {
            _server = new GameServer(TestGame.PlayerFile(edit));
            TestGame.StartAndLogin(_server);
        }

        [Fact]
        public void TheActiveInstancesLevelIsWonThenSweptAndItsExpTabShows()
        {
            Start();
            AdventureTests.EnterEvent(4);
            // The event starts with three challenges.
            Assert.True(Shows("ChallengeCountValueLabel \"3\""), Engine.Show());
            Assert.True(Engine.Click("LevelSelect3"));
            // The fourth level is still locked for the level-20 player.
            Assert.True(Shows("Opens at level 22"), Engine.Show());
            Assert.True(Engine.Click("Sweep/SweepButton"));
            // Sweeping is refused until the level has been won once.
            Assert.True(Shows("Win this level before sweeping it"), Engine.Show());

            Assert.True(Engine.Click("ChuangWangBaoZangUIPrefab/PlayButton"));
            // The fight can take up to 4000 frames; winning uses one challenge, 3 to 2.
            Assert.True(Shows("Victory\nSilver x2000\nChallenges left: 2", 4000), Engine.Show());
            Assert.True(Engine.Click("CloseButton"));
            Assert.True(Shows("ChuangWangBaoZangUIPrefab/Sweep/SweepButton"), Engine.Show());
            Assert.True(Engine.Click("Sweep/SweepButton"));
            // The sweep uses another, 2 to 1, and the client's count agrees.
            Assert.True(Shows("ChallengeCountValueLabel \"1\""), Engine.Show());
            Assert.Equal(1, GameClient.instance.playerContext.MoneyInstanceChallengeCount);

            Assert.True(Engine.Click("UnselectedPVEEventTab"));
            Assert.True(Shows("NameLabel \"Energy Tea x1\""), Engine.Show());
            // The other tab keeps its own challenge count, still 3.
            Assert.Contains("ChallengeCountValueLabel \"3\"", Engine.Show());
        }

        [Fact]
        public void TheJuXianZhuangActivitysLevelIsWonAndItsRefreshWaitsForAVIPLevel()
        {
            Start();
            AdventureTests.EnterEvent(1);
            Assert.True(Shows("2020-01-01 - 2099-12-31"), Engine.Show());
            Assert.True(Engine.Click("Sweep/RefreshButton"));
            // The refusal comes from the client: no refresh request reaches the server.
            Assert.True(Shows("No refreshes left today"), Engine.Show());
            Assert.Empty(_server.Received.FindAll(m => m is JuxianzhuangChallengeNumRefreshReq));

            Assert.True(Engine.Click("JuXianZhuangWeiRenUIPrefab/PlayButton"));
            // The win uses one of the three challenges.
            Assert.True(Shows("Victory\nStamina Bun x1\nGold x10\nChallenges left: 2", 4000), Engine.Show());
            Assert.True(Engine.Click("CloseButton"));
            Assert.True(Shows("JuXianZhuangWeiRenUIPrefab/ChallengeCountValueLabel \"2\""), Engine.Show());
            Assert.True(Engine.Click("ReturnButton"));
            Assert.True(Shows("PVEEventUIPrefab/EnterButton"), Engine.Show());
        }
    
        [Fact]
        public void TheEnergyGaugesActionFillsItsSlotAndBringsItsStateAndActionsAreBoughtForGold()
        {
            // One action left, so the count reads 1/5 on entry.
            Start(p => p["Kept"]["YungongJuqiInfoAck"]["ActiveCountLeft"] = 1);
            AdventureTests.EnterEvent(6);
            Assert.True(Shows("YungongJuqiActionCountLabel \"1/5\""), Engine.Show());
            Assert.True(Engine.Click("YungongJuqiAction4"));
            // Action 4 fills 25 of the gauge's 100 and brings the Inspired state; action 1 shows
            // its own value of 30.
            Assert.True(Shows("ZhenqiSlotValueLabel \"25/100\""), Engine.Show());
            Assert.Contains("StateNameLabel \"Inspired\"", Engine.Show());
            Assert.Contains("YungongJuqiAction1/ZhenqiValueLabel \"30\"", Engine.Show());

            Assert.True(Engine.Click("YungongJuqiAction1"));
            // Clicking an action now opens the purchase dialog: 1 action for 10 gold.
            Assert.True(Shows("PurchaseCostLabel \"10\""), Engine.Show());
            Assert.Contains("PurchaseCountLabel \"1\"", Engine.Show());
            int gold = GameClient.instance.playerContext.goldMoney;
            Assert.True(Engine.Click("PurchaseActionCountConfirmButton"));
            Assert.True(Shows("YungongJuqiActionCountLabel \"1/5\""), Engine.Show());
            // The buy restores the count to 1/5 and takes exactly 10 gold.
            Assert.True(Shows("MoneyValueLabel \"" + (gold - 10) + "\""), Engine.Show());
            // Only the action taken sent a select request; the purchase sent none of that kind.
            Assert.Single(_server.Received.FindAll(m => m is YungongJuqiSelectContentReq));
        }
    
        [Fact]
        public void TheExpressSendsHeroesOnATaskAndTheyComeBackWithItsRewardWhenItsTimeIsUp()
        {
            Start();
            AdventureTests.EnterEvent(0);
            Assert.True(Shows("SlotItemTemplate0/TextLabel \"Slot 1: free\""), Engine.Show());
            Assert.True(Engine.Click("SlotItemTemplate0/ActionButton"));
            Assert.True(Shows("TaskItemTemplate0/TextLabel \"Tea for the Ferry (1s)\""), Engine.Show());
            Assert.True(Engine.Click("TaskItemTemplate0"));
            // Start stays disabled until a card is picked.
            Assert.True(Shows("StartButton button=off"), Engine.Show());
            Assert.True(Engine.Click("CardItemTemplate0"));
            Assert.True(Shows("PredictLabel \"66%\""), Engine.Show());
            Assert.True(Engine.Click("StartButton"));
            Assert.True(Shows("SlotItemTemplate0/ActionButton/ActionLabel \"Wait\""), Engine.Show());
            Assert.True(Engine.Click("SlotItemTemplate0/ActionButton"));
            // Collecting before the task's time is up is refused while the heroes are on the road.
            Assert.True(Shows("The heroes are still on the road"), Engine.Show());
            Assert.True(GameClient.instance.playerContext.clientCardInfoList[0].IsInSFExpress);

            // The client's server clock moves once a second.
            System.Threading.Thread.Sleep(2100);
            // After the 2.1 s sleep, two frames let the client see its clock pass the 1 s task.
            Engine.RunFrames(2);
            int money = GameClient.instance.playerContext.gameMoney;
            Assert.True(Engine.Click("SlotItemTemplate0/ActionButton"));
            Assert.True(Shows("SlotItemTemplate0/TextLabel \"Slot 1: free\""), Engine.Show());
            // The reward arrives as 2 × 1500 = 3000 game money, checked against the money held
            // just before collecting.
            Assert.True(TestGame.FramesUntil(() => GameClient.instance.playerContext.gameMoney == money + 2 * 1500));
            Assert.False(GameClient.instance.playerContext.clientCardInfoList[0].IsInSFExpress);
        }
    
        [Fact]
        public void TheExpressRefreshesForGoldOnceItsFreeRefreshIsUsedAndIsRefusedWithoutGold()
        {
            // Gold is set to 25 so the third refresh runs short.
            Start(p => p["PlayerInfo"]["GoldMoney"] = 25);
            AdventureTests.EnterEvent(0);
            Assert.True(Shows("SlotItemTemplate0/ActionButton"), Engine.Show());
            Assert.True(Engine.Click("SlotItemTemplate0/ActionButton"));
            Assert.True(Shows("RefreshInfoLabel \"Free refreshes: 1\""), Engine.Show());
            Assert.True(Engine.Click("RefreshButton"));
            // The first refresh uses the free one.
            Assert.True(Shows("RefreshInfoLabel \"No free refresh left today: a refresh costs gold\""), Engine.Show());
            Assert.Contains("TaskItemTemplate0/TextLabel \"Medicine for the Village (20s)\"", Engine.Show());

            Assert.True(Engine.Click("RefreshButton"));
            Assert.True(Shows("TaskItemTemplate0/TextLabel \"Escort the Merchant (30s)\""), Engine.Show());
            // The first gold refresh brings 25 down to 15.
            Assert.True(TestGame.FramesUntil(() => GameClient.instance.playerContext.goldMoney == 15));
            Assert.True(Engine.Click("RefreshButton"));
            Assert.True(Shows("TipsBoxUI/Text \"Not enough gold\""), Engine.Show());
            // The refused refresh leaves the task list and gold as they were.
            Assert.Contains("TaskItemTemplate0/TextLabel \"Escort the Merchant (30s)\"", Engine.Show());
            Assert.Equal(15, GameClient.instance.playerContext.goldMoney);
            // The refused third refresh still sent a gold request; the refusal came back from the
            // server.
            Assert.Equal(new[] { false, true, true }, _server.Received.FindAll(m => m is SFExpressRefreshReq).ConvertAll(m => ((SFExpressRefreshReq)m).IsGoldRefresh));
        }

        [Fact]
        public void AMissingPieceIsRobbedInAFightTheServerDecidesAndTheClientPlays()
        {
            Start();
            AdventureTests.EnterEvent(2);
            Assert.True(Shows("FragmentItemTemplate2/TextLabel \"Tiger Palm piece 3: missing\""), Engine.Show());
            // This screen has no clickable refresh.
            Assert.False(Engine.Click("KongfuRobUIPrefab/RefreshButton"));
            // ClickUntil clicks repeatedly until the opponent list shows the thief.
            Assert.True(TestGame.ClickUntil("FragmentItemTemplate2/ActionButton", "OpponentItemTemplate0/TextLabel \"Wandering Thief Lv.8\""), Engine.Show());
            // The fight plays out within 4000 frames until the win screen shows.
            Assert.True(TestGame.ClickUntil("OpponentItemTemplate0/ActionButton", "PvpBattleUI/WinGroup", 4000), Engine.Show());
            Assert.True(Engine.Click("ItemCard1"));
            Assert.True(Shows("ItemCard1/Front/ItemName \"Tiger Palm*\""), Engine.Show());
            // The result takes the confirm once its cards have turned.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("ButtonConfirm") && Engine.Show().Contains("Tiger Palm piece 3: x1"), 1500), Engine.Show());
            // Once the piece is held, its opponent list is gone.
            Assert.DoesNotContain("OpponentItemTemplate0", Engine.Show());
        }
    }
}
