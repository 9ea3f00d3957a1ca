/*
 * Runs the platform SDK path with a fresh install pointed at three local stubs: the game server,
 * the login agent and billing. StartOnLoginScreen fills GamePreferences before the login screen
 * shows. Native then plays the platform's side by sending a named message to the SDK manager's
 * GameObject. Tests follow the login, tourist, account-switch, recharge and share flows. They
 * assert on the screen and on each stub's Received list.
 */
using System;
using System.IO;
using System.Linq;
using BillingStub;
using GameServerStub;
using LoginAgentStub;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.SDK;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The platform SDK's jobs from the start with a provider named in the settings: its login through the
    /// login agent, the tourist login, the recharge through the platform and the share. The tests stand in
    /// for the platform's native side the way the host example does: a native callback to the provider's object.
    /// </summary>
    public class PlatformSDKTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();
        private readonly LoginAgent _agent = new LoginAgent();
        private readonly Billing _billing = new Billing();

        public PlatformSDKTests()
        {
            // Port 0 gives each stub a free port. The preferences later read them back through
            // Port.
            _server.Start(0);
            _agent.Start(0);
            _billing.Start(0);
        }

        public void Dispose()
        {
            _server.Stop();
            _agent.Stop();
            _billing.Stop();
        }

        /// <summary>A fresh install whose settings name the provider and the stand-ins, standing on the login screen.</summary>
        private void StartOnLoginScreen(string provider)
        {
            GameClient client = TestGame.Boot();
            // A fresh persistent path and deleted prefs keys leave no remembered account or
            // tourist id from an earlier test.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ProjectM-" + Guid.NewGuid());
            PlayerPrefs.DeleteKey("AccountName");
            PlayerPrefs.DeleteKey("TouristId");
            GamePreferences p = client.preferences;
            // UsePrefIPPort makes the client use ServerPort, so it connects to the stub server.
            p.UsePrefIPPort = true;
            p.ServerPort = _server.Port;
            p.WorkWithPlatformSDK = true;
            p.SDKProvider = provider;
            p.LoginAgentURL = "http://127.0.0.1:" + _agent.Port + "/login/";
            p.iOSAppstoreBillingUrl = "http://127.0.0.1:" + _billing.Port + "/billing/";
            p.MyCardAuthUrl = "http://127.0.0.1:" + _billing.Port + "/MyCard/Auth.aspx";
            // The update notice must be confirmed before the login screen shows EnterGameButton,
            // and the user terms are then agreed.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("UpdateMsgConfirmButton")));
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains("EnterGameButton")), Engine.Show());
            Engine.Click("UserTermsAgreeButton");
        }

        private static void Native(string method, string message)
        {
            // Unity's SendMessage calls the method with this name on the object's components, the
            // way the platform's native callback would.
            GameObject.Find(SDKManager.GameObjectName).SendMessage(method, message);
        }

        private static bool Shows(string text)
        {
            return TestGame.FramesUntil(() => Engine.Show().Contains(text));
        }

        private void LoginThroughPPS(string login)
        {
            StartOnLoginScreen("AndroidPPSProvider");
            // The init callback comes first. The login callback follows the Enter Game click and
            // the optional server announcement.
            Native("OnInitEndPPS", "1:inited");
            Assert.True(Engine.Click("EnterGameButton"));
            // The announcement may not appear, so the click result is ignored after at most 10
            // frames.
            TestGame.FramesUntil(() => Engine.Click("ServerAnnoucementConfirmButton"), 10);
            Native("OnSDKLoginEndPPS", login);
        }

        private void EnterMainScene()
        {
            Assert.True(Shows("MainSceneUI/NameLabel"), Engine.Show());
            TestGame.FramesUntil(() => Engine.Click("AnnouncementUI/ConfirmButton"), 30);
        }

        [Fact]
        public void ThePlatformsLoginSignsInThroughTheLoginAgent()
        {
            LoginThroughPPS("1:42:ppstoken");

            EnterMainScene();
            // The agent saw the user id 42 from the login message. The game token's fifth field
            // names the provider as PPS.
            Assert.Contains("/login/PPS?userId=42", _agent.Received);
            Assert.Equal("1|hero1|hero1|secret|PPS|0|0", _server.Received.OfType<LoginByAuthTokenReq>().Single().AuthToken);
        }

        [Fact]
        public void ALoginTheAgentRefusesShowsTheTipAndReachesNoServer()
        {
            // The login agent refuses user id 999, so only the tip appears and no login request
            // reaches the game server.
            LoginThroughPPS("1:999:stranger");

            Assert.True(Shows("TipsBoxUI/Text \"" + GameClient.instance.preferences.StrSDKLoginAgentFail + "\""), Engine.Show());
            Assert.Empty(_server.Received.OfType<LoginByAuthTokenReq>());
        }

        [Fact]
        public void APlatformAccountSwitchLeavesTheMainSceneForTheLoginScreen()
        {
            LoginThroughPPS("1:42:ppstoken");
            EnterMainScene();

            Native("OnSDKSwitchAccountPPS", "0:switch");

            Assert.True(Shows("LoginUI/WaitForLoginRoot/EnterGameButton"), Engine.Show());
            // The account switch ends the main scene's UI task. The extra frames let the switch
            // finish before Dispose.
            Assert.Null(Quaterex.ProjectM.Tasks.UITaskManager.Instance.GetUITask("MainSceneUITask"));
            Engine.RunFrames(30);
        }

        [Fact]
        public void TheTouristLoginSignsInWithItsOwnCode()
        {
            StartOnLoginScreen("AndroidPPSProvider");

            Assert.True(Engine.Click("TouristLoginButton"));
            TestGame.FramesUntil(() => Engine.Click("ServerAnnoucementConfirmButton"), 10);

            EnterMainScene();
            Assert.True(GameClient.instance.IsTouristLogin);
            // The tourist login sends the TouristId stored in PlayerPrefs as its code.
            Assert.Contains(_agent.Received, r => r.StartsWith("/login/PPS?code=" + PlayerPrefs.GetString("TouristId")));
        }

        private void Recharge(string offer, Action<string> onOrder = null)
        {
            EnterMainScene();
            // Subscribed before the offer is clicked so the order serial is caught. onOrder is
            // optional.
            GameClient.instance.playerContext.EventOnMallRechargeOrderSerialAck += ack => { if (onOrder != null) onOrder(ack.OrderSerial); };
            Assert.True(Engine.Click("GoldMoneyButton"));
            Assert.True(TestGame.FramesUntil(() => Engine.Click(offer + "/OfferButton")), Engine.Show());
            // Waits for the client's paying or payment text, which appears once the platform has
            // been handed the order.
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains("Paying") || Engine.Show().Contains("payment")), Engine.Show());
        }

        [Fact]
        public void ARechargeThePlatformReportsDoneIsAnsweredUnpaidAndCreditsNoGold()
        {
            LoginThroughPPS("1:42:ppstoken");
            Recharge("Offer1");

            Native("OnSDKRechargeEndPPS", "1");

            Assert.True(Shows("The payment has not arrived yet; no gold was credited"), Engine.Show());
            // Offer1 maps to RechargeId 1. The gold stays at the starting 300 because no order was
            // marked paid.
            Assert.Equal(1, _server.Received.OfType<MallRechargeReq>().Single().RechargeId);
            Assert.Equal(300, GameClient.instance.playerContext.goldMoney);
        }

        [Fact]
        public void OnlyAnOrderPaidForTheRechargeCreditsItsGoldTotalAndVIPLevel()
        {
            LoginThroughPPS("1:42:ppstoken");
            // Marks the order paid for recharge 2 as soon as its serial arrives, before the
            // platform reports the payment done.
            Recharge("Offer2", serial => _server.SetOrderPaid(serial, 2));

            Native("OnSDKRechargeEndPPS", "1");

            Assert.True(Shows("Recharged 300 gold"), Engine.Show());
            PlayerContext player = GameClient.instance.playerContext;
            // 300 starting gold plus 300 recharged gives 600. The 300 recharge total lifts the
            // player to VIP level 1 and uses up recharge 2's first-time status.
            Assert.Equal(600, player.goldMoney);
            Assert.Equal(300, player.MallRechargeNumTotal);
            Assert.Equal(1, player.VIPLevel);
            Assert.False(player.IsRechargeInfoFirstRecharge(LogicDataHelper.ConfigDataLoader.GetMallRechargeInfo(2)));
        }

        [Fact]
        public void AnAppStorePaymentsReceiptGoesToBillingWhichAnswersUnpaid()
        {
            StartOnLoginScreen("IOSTaiwanSDKProvider");
            // This provider's callbacks carry query-string fields rather than the colon-separated
            // form.
            Native("OnSDKLoginEnd", "result=0&userId=p8hero");
            Recharge("Offer1");

            Native("OnSDKPaymentEnd", "result=0&receipt=R1&productId=dj.item.iositunes.1&transactionId=T1");

            Assert.True(Shows("The payment has not arrived"), Engine.Show());
            // Billing receives the receipt's transaction id together with the game user hero1.
            Assert.True(TestGame.FramesUntil(() => _billing.Received.Any(r => r.Contains("transactionId=T1&UserId=hero1"))));
            Assert.Equal(300, GameClient.instance.playerContext.goldMoney);
        }

        [Fact]
        public void MyCardsRechargeAsksBillingToAuthoriseAndACancelIsShown()
        {
            StartOnLoginScreen("AndroidTaiwanMyCardSDKProvider");
            Assert.True(Engine.Click("TouristLoginButton"));
            TestGame.FramesUntil(() => Engine.Click("ServerAnnoucementConfirmButton"), 10);
            Recharge("Offer2");
            // Offer2's authorise request to billing carries Amount=150.
            Assert.True(TestGame.FramesUntil(() => _billing.Received.Any(r => r.StartsWith("/MyCard/Auth.aspx") && r.Contains("Amount=150"))));

            Native("PayCancel", "cancel");

            Assert.True(Shows("The payment was cancelled; no gold was credited"), Engine.Show());
            // The cancel comes before any recharge request, so the game server receives none.
            Assert.Empty(_server.Received.OfType<MallRechargeReq>());
        }

        [Fact]
        public void WithoutAProviderARechargeFailsBeforeTheServerIsAsked()
        {
            // StartAndLogin uses no platform SDK, so the recharge fails in the client.
            TestGame.StartAndLogin(_server);
            Recharge("Offer1");

            Assert.True(Shows("The platform could not take the payment; please try again later"), Engine.Show());
            Assert.Empty(_server.Received.OfType<MallRechargeReq>());
        }

        private static void Share()
        {
            Assert.True(Engine.Click("FaceBookShareButton"));
            // The share dialog's confirm is clicked once it exists. The outcome then comes from
            // the native callback or from the missing provider.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("FaceBookShare/ConfirmButton")), Engine.Show());
        }

        [Fact]
        public void AShareThePlatformReportsDoneEarnsTheReward()
        {
            StartOnLoginScreen("IOSTaiwanSDKProvider");
            Native("OnSDKLoginEnd", "result=0&userId=p8hero");
            EnterMainScene();
            Share();

            Native("OnFacebookShareEnd", "result=0");

            Assert.True(Shows("GetItemUI/ContentLabel"), Engine.Show());
            Assert.Single(_server.Received.OfType<FaceBookShareReq>());
            // 25000 starting silver plus the share reward's 200 gives 25200.
            Assert.Equal(25200, GameClient.instance.playerContext.gameMoney);
        }

        [Fact]
        public void WithoutAProviderAShareFailsWithTheTip()
        {
            TestGame.StartAndLogin(_server);
            Share();

            Assert.True(Shows("TipsBoxUI/Text \"Sharing failed\""), Engine.Show());
            Assert.Empty(_server.Received.OfType<FaceBookShareReq>());
        }
    }
}
