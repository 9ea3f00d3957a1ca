/*
 * End-to-end tests of the activity window, each against its own stub game server holding a player
 * file. OpenActivities logs in, opens the window and picks a tab, waiting on each step's text in
 * Engine.Show's scene dump before the next click. UseRichPlayer must run before OpenActivities,
 * because it replaces the server that the login uses. Tests that need both players call Dispose to
 * stop the first server and then switch. Besides the screen text, tests check the player context
 * and the requests the server received, which shows whether a refusal was decided on the client.
 */
using System;
using System.Linq;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class GameActivityTests : IDisposable
    {
        /// <summary>
        /// The default player is used unless a test calls UseRichPlayer first.
        /// </summary>
        private GameServer _server = new GameServer();

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>A VIP 5 player with 5000 gold who recharged 300 (30 today) and holds a month card.</summary>
        private void UseRichPlayer()
        {
            // This replaces the field without stopping the server already there, so tests that
            // switch players call Dispose first.
            _server = new GameServer(TestGame.PlayerFile(p =>
            {
                p["PlayerInfo"]["VIPLevel"] = 5;
                p["PlayerInfo"]["GoldMoney"] = 5000;
                // MallInfoAck is replaced by an object that holds only the recharge total.
                p["Kept"]["MallInfoAck"] = new JObject { ["RechargeNum"] = 300 };
                p["Kept"]["DailyRechargeActiveInfoAck"]["DailyRechargeNum"] = 30;
                p["Kept"]["MonthVIPInfoAck"]["MonthVIPExpireDay"] = 20;
            }));
        }

        private void OpenActivities(string tab)
        {
            // Each ClickAndWait waits for its second text to appear in the dump before the test
            // goes on.
            TestGame.StartAndLogin(_server);
            TestGame.ClickAndWait("ActivityButton", "GameActivityUI/MesshallUICtrl");
            TestGame.ClickAndWait("GameActivityUI/" + tab + "TabItem", "SubActivityRoot/GameActivity");
        }

        private static void ShowsTip(string text)
        {
            // On failure the whole scene dump is the assertion message.
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains("TipsBoxUI/Text \"" + text + "\"")), Engine.Show());
        }

        [Fact]
        public void EveryActivityTabIsLabelledAndTheWagesAndTheFightPowerGiftAreTaken()
        {
            OpenActivities("BiaoJuProfit");
            string[] labels = { "Dining Hall", "First Recharge", "Recharge Rewards", "First Week", "Limited Summon", "Month Card", "Escort Wages",
                "Treasure Hunt", "Power Gifts", "Daily Recharge", "Spending Rewards", "Open Now", "Mystery Merchant", "VIP Plan", "Limited Discount" };
            // Every tab is checked by its label, not just the one opened.
            foreach (string label in labels)
            {
                Assert.Contains("TabItem/Label \"" + label + "\"", Engine.Show());
            }

            // Taking the wages shows the gain and then marks the row as taken.
            TestGame.ClickAndWait("ItemTemplate1/GetButton", "GetItemUI/ContentLabel \"Get\nGold x50\"");
            Assert.Contains("ItemTemplate1/GotSprite", Engine.Show());
            Engine.Click("GetItemUI/CloseButton");
            TestGame.ClickAndWait("GameActivityUI/FightPowerGiftTabItem", "RowTemplate0/ProgressLabel \"100/100\"");
            TestGame.ClickAndWait("RowTemplate0/GetButton", "GetItemUI/ContentLabel \"Get\nStamina Bun x1\nSilver x5000\"");
            Assert.Contains("GameActivityFightPowerGiftUIPrefab(Clone)/RowTemplate0/TakenSprite", Engine.Show());
            // The gift gives silver and an item, not gold, so this total reflects only the 50 gold
            // of wages.
            Assert.Equal(350, Quaterex.ProjectM.Core.GameClient.instance.playerContext.goldMoney);
        }
        [Fact]
        public void AFightPowerGiftIsDecidedOnTheTeamsShownPowerNotOnAKeptFigure()
        {
            // The kept fight power is 5000, but the row shows 265 of 1000, so the gift is judged
            // on the smaller shown figure.
            _server = new GameServer(TestGame.PlayerFile(p => p["PlayerInfo"]["FightPower"] = 5000));
            OpenActivities("FightPowerGift");
            Assert.Contains("RowTemplate1/ProgressLabel \"265/1000\"", Engine.Show());
            var ctx = Quaterex.ProjectM.Core.GameClient.instance.playerContext;
            // 1 serves as a not-yet-answered marker, so the wait ends on any other result code.
            int result = 1;
            ctx.EventOnFightPowerGiftAck += ack => result = ack.Result;
            // Gift 1 is asked for directly from the context, bypassing the button, so the server's
            // answer is tested rather than the client's button state.
            ctx.OnFightPowerGiftReq(1);
            Assert.True(TestGame.FramesUntil(() => result != 1));
            // The server answers -2 for the 265 of 1000 shown.
            Assert.Equal(-2, result);
        }

        [Fact]
        public void TheFirstRechargeShowsItsGiftsUntilARechargeAndTheRechargeBoxesCountTheSameTotal()
        {
            OpenActivities("FirstRecharge");
            Assert.Contains("BonusItemTemplate0/NameLabel \"Willow Sword\"", Engine.Show());
            Assert.Contains("BonusItemTemplate2/NameLabel \"Stamina Bun\"", Engine.Show());
            TestGame.ClickAndWait("GameActivityUI/AccumulatedRechargeTabItem", "RowTemplate0/ProgressLabel \"0/60\"");
            // With nothing recharged, box 0 shows 0 of 60 and its button is off.
            Assert.Contains("RowTemplate0/GetButton button=off", Engine.Show());

            // The default player's server is stopped before the rich player's server takes its
            // place.
            Dispose();
            UseRichPlayer();
            OpenActivities("AccumulatedRecharge");
            // After a recharge, the first-recharge tab is gone.
            Assert.DoesNotContain("FirstRechargeTabItem", Engine.Show());
            TestGame.ClickAndWait("RowTemplate0/GetButton", "GetItemUI/ContentLabel \"Get\nSilver x20000\"");
            Engine.Click("GetItemUI/CloseButton");
            // The short-term tab shows the same 300 total as the recharge boxes.
            TestGame.ClickAndWait("GameActivityUI/ShortTermRechargeTabItem", "labelShortTermRechargeNum \"300\"");
            // Today's 30 fills the 30 the second daily row needs.
            TestGame.ClickAndWait("GameActivityUI/DailyRechargeTabItem", "RowTemplate1/ProgressLabel \"30/30\"");
            TestGame.ClickAndWait("RowTemplate1/GetButton", "GetItemUI/ContentLabel \"Get\nSilver x30000\"");
        }

        [Fact]
        public void AGachaPullShowsItsCardRaisesTheScoreThatOpensAScoreBoxAndTenPullsNeedTheirGold()
        {
            OpenActivities("TimeLimitedGacha");
            // The card count is read before the pull to check that exactly one card is added.
            int cards = Quaterex.ProjectM.Core.GameClient.instance.playerContext.clientCardInfoList.Count;
            Assert.Contains("RankItemTemplate0/playerNameLabel \"Moon Blade\"", Engine.Show());
            Assert.Contains("ScoreBox1/BoxSprite sprite=Box_NotUnlock", Engine.Show());

            TestGame.ClickAndWait("OneGetButton", "OneGachaGetCtrl/CardNameLabel");
            // One pull gives 10 points, the amount score box 1 needs.
            Assert.Contains("ScoreLabel \"10\"", Engine.Show());
            Assert.Contains("RankItemTemplate1/playerNameLabel \"Quiet Fox\"", Engine.Show());
            Assert.Contains("RankItemTemplate2/playerNameLabel \"Tester\"", Engine.Show());
            // The pulled card joins the player's card list.
            Assert.Equal(cards + 1, Quaterex.ProjectM.Core.GameClient.instance.playerContext.clientCardInfoList.Count);
            Engine.Click("CutSceneCtrl/ConfirmButton");
            // The box is clicked again until its detail shows it is ready, since the cut scene may
            // still be closing.
            Assert.True(TestGame.ClickUntil("ScoreBox1", "TimeLimitedGachaScoreRewardUI/ContentLabel \"Score box 1: needs 10 points\nEnergy Tea x2\nReady to open\""));
            TestGame.ClickAndWait("TimeLimitedGachaScoreRewardUI/ConfirmButton", "GetItemUI/ContentLabel \"Get\nEnergy Tea x2\"");
            Assert.Contains("ScoreBox1/BoxSprite sprite=Box_Got", Engine.Show());
            Engine.Click("GetItemUI/CloseButton");

            // Ten pulls need more gold than the player has, so a recharge prompt appears instead.
            TestGame.ClickAndWait("TenGetButton", "LackMoneyMsgBoxUI/ContentLabel \"Not enough gold (300). Recharge now?\"");
            // Only the single pull's request reaches the server, so the ten-pull refusal is made
            // on the client.
            Assert.Single(_server.Received.OfType<TimeLimitedGachaReq>());
        }

        [Fact]
        public void TheVipPlanAndTheMonthCardAreRefusedWithoutTheirVipLevelAndCard()
        {
            OpenActivities("VIPProfit");
            // The default player's VIP level is too low for the plan.
            TestGame.ClickAndWait("BuyButton", "TipsBoxUI/Text \"VIP level too low\"");
            TestGame.ClickAndWait("GameActivityUI/MonthVIPTabItem", "labelMonthVIPSlogan \"30 RMB today, 300 gold");
            Engine.Click("buttonMonthVIPGetBonus");
            ShowsTip("Buy the month card first");
            // The recharge opened from a tab closes back to that tab.
            TestGame.ClickAndWait("buttonMonthVIPGoToBuy", "RechargeUI/CloseButton");
            TestGame.ClickAndWait("RechargeUI/CloseButton", "labelMonthVIPSlogan");
            // Neither refusal sends a request, so both are decided on the client.
            Assert.Empty(_server.Received.OfType<VIPProfitQualificateBuyReq>());
            Assert.Empty(_server.Received.OfType<MonthVIPBounusReq>());

            // A gift that can't be taken says why, in a message hidden until then and after its confirmation.
            TestGame.ClickAndWait("GameActivityUI/VIPProfitTabItem", "GiftTemplate0/NameLabel \"Day 1\"");
            Assert.DoesNotContain("GItemMsg", Engine.Show());
            Assert.True(TestGame.ClickUntil("GiftTemplate0/IconSprite", "GItemMsg/MsgLabel \"Buy the first stage first\""), Engine.Show());
            Engine.Click("GItemMsg/GItemMsgConfirmButton");
            Assert.True(TestGame.FramesUntil(() => !Engine.Show().Contains("GItemMsg")), Engine.Show());
        }

        [Fact]
        public void TheVipPlanIsBoughtAndItsFirstDaysGiftTakenAndTheMonthCardGivesItsBonus()
        {
            UseRichPlayer();
            OpenActivities("VIPProfit");
            // The rich player can buy, and the price label then leaves the dump.
            TestGame.ClickAndWait("BuyButton", "TipsBoxUI/Text \"Bought\"");
            Assert.DoesNotContain("BuyPriceLabel", Engine.Show());
            TestGame.ClickAndWait("GiftTemplate0/IconSprite", "GetItemUI/ContentLabel \"Get\nHero Soul x2\"");
            Engine.Click("GetItemUI/CloseButton");
            // Taking the first day's gift moves the first slot on to day 2.
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains("GiftTemplate0/NameLabel \"Day 2\"")), Engine.Show());

            // The available days match the 20 set in the player file.
            TestGame.ClickAndWait("GameActivityUI/MonthVIPTabItem", "labelMonthVIPAvailableDays \"20\"");
            TestGame.ClickAndWait("buttonMonthVIPGetBonus", "GetItemUI/ContentLabel \"Get\nGold x100\nStamina Bun x1\nEnergy Tea x1\nSilver x1000\"");
            // After the bonus is taken, the already-got button turns on.
            Assert.Contains("buttonMonthVIPAlreadyGotBonus button=on", Engine.Show());
        }

        [Fact]
        public void TheMerchantShowsHisArrivalCardAndStaysForEverOnlyForHisVipLevel()
        {
            OpenActivities("MysteryBussinessman");
            // The merchant's arrival window shows a card before his page can be used.
            Assert.Contains("MysteryBussinessmanIntoUICtrl/CardSprite03 sprite=Icon1003", Engine.Show());
            Engine.Click("MysteryBussinessmanIntoUICtrl/CloseButton");
            TestGame.ClickAndWait("ForeverButton", "TipsWindowUI/ContentLabel \"Summon the mystery merchant for ever?\"");
            Engine.Click("TipsWindowUI/ConfirmButton");
            // The default player is refused for lacking VIP level 5.
            ShowsTip("Summoning the merchant for ever needs VIP level 5");

            Dispose();
            UseRichPlayer();
            OpenActivities("MysteryBussinessman");
            Engine.Click("MysteryBussinessmanIntoUICtrl/CloseButton");
            TestGame.ClickAndWait("ForeverButton", "TipsWindowUI/ConfirmButton");
            Engine.Click("TipsWindowUI/ConfirmButton");
            // The rich player's gold drops from 5000 to 4000, so the forever summon costs 1000.
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains("MoneyNumberLabel \"4000\"")), Engine.Show());
            // Once he stays for ever, the forever button is gone.
            Assert.DoesNotContain("ForeverButton", Engine.Show());
            // His shop opens while he stays, and a refresh restocks what was bought.
            Assert.True(TestGame.ClickUntil("GameActivityMysteryBussinessmanUIPrefab(Clone)/EnterButton", "ShopItem0/NameLabel \"Stamina Bun\""), Engine.Show());
            // Buying the first item turns its exchange button off.
            Assert.True(TestGame.ClickUntil("ShopItem0/ExchangeButton", "ShopItem0/ExchangeButton button=off"), Engine.Show());
            TestGame.ClickAndWait("ShopListUI/RefreshButton", "ShopItem0/ExchangeButton button=on");
            // The refresh goes through the server once and turns the bought item's button back on.
            Assert.Single(_server.Received.OfType<MysteryBussinessmanRefreshReq>());
            TestGame.ClickAndWait("ShopListUI/ReturnButton", "GameActivityMysteryBussinessmanUIPrefab(Clone)/EnterButton");
        }

        [Fact]
        public void ADiscountPurchasePaysItsGoldWhichCountsTowardsTheSpendingReward()
        {
            OpenActivities("TimeLimitedDiscount");
            Assert.Contains("LabelCountDownTimerTitle \"Discount ends in\"", Engine.Show());
            // One item costs 50, and adding one more doubles the total to 100.
            TestGame.ClickAndWait("TimeLimitedDiscountItemSource(Clone)/PriceButton", "BuyItemUI/TotalCostGoldValueLabel \"50\"");
            TestGame.ClickAndWait("BuyItemUI/AddOneButton", "BuyItemUI/TotalCostGoldValueLabel \"100\"");
            Engine.Click("BuyItemUI/ConfirmButton");
            ShowsTip("Bought");
            // 200 gold is what is left after the 100 paid.
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains("LabelCurrentGoldCount \"200\"")), Engine.Show());

            // The 100 gold spent fills the spending row's 100.
            TestGame.ClickAndWait("GameActivityUI/CumulativeConsumeTabItem", "RowTemplate0/ProgressLabel \"100/100\"");
            TestGame.ClickAndWait("RowTemplate0/GetButton", "GetItemUI/ContentLabel \"Get\nEnergy Tea x2\"");
        }

        [Fact]
        public void TheTreasureHuntWalksItsBoardEatingFoodToTheRewardAndThenIsOver()
        {
            OpenActivities("TreasureHunt");
            // The hunt starts at square 1 with 4 food and names its final reward.
            TestGame.ClickAndWait("BeginButton", "TreasureHuntUI/ContentLabel \"Treasure hunt\nFinal reward: Willow Sword\nFood left: 4\n> 1 Village gate");
            TestGame.ClickAndWait("TreasureHuntUI/ConfirmButton", "TipsBoxUI/Text \"A kind cook gives you a Stamina Bun.\"");
            // Each step uses one food, and the square reached can give an item.
            Assert.Contains("Food left: 3\n  1 Village gate\n> 2 Bun stall", Engine.Show());
            // The cursor line "> n " marks the square reached, so each click waits for the next
            // square from 3 to 5.
            for (int step = 3; step <= 5; step++)
            {
                TestGame.ClickAndWait("TreasureHuntUI/ConfirmButton", "> " + step + " ");
            }
            ShowsTip("The treasure lies at the bottom of the old well!");
            // A click after the treasure is found ends the activity.
            TestGame.ClickAndWait("TreasureHuntUI/ConfirmButton", "TipsBoxUI/Text \"The activity is over\"");
        }
    }
}
