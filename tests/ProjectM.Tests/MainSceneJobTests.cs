using System;
using System.IO;
using System.Linq;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>The login and the main scene's own jobs, from the start, against the server stand-in.</summary>
    public class MainSceneJobTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own server unless
        /// it replaces this one with a server built on a changed player file.
        /// </summary>
        private GameServer _server = new GameServer();

        public void Dispose()
        {
            // Port stays 0 until StartAndLogin starts the server, and the tables test never starts
            // one, so Stop runs only on a started server.
            if (_server.Port != 0)
                _server.Stop();
        }

        /// <summary>
        /// Waits up to FramesUntil's 600 frames for the text in Show's dump. Show writes a label as
        /// its object's path followed by the quoted text, so a pattern like NameLabel "Tester"
        /// matches only that label. On failure the whole dump goes into the message.
        /// </summary>
        private static void Shows(string text)
        {
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Contains(text)), "missing " + text + " in\n" + Engine.Show());
        }

        [Fact]
        public void WrongPasswordIsRefusedAndARetryLogsIn()
        {
            TestGame.StartAndLogin(_server, "wrong");
            // Login's wait ends on either the main scene or the ReconnectMsg screen, so a refused
            // password stops here with the server's code shown.
            Shows("ReconnectMsgLabel \"Sign-in refused:-5\"");

            Assert.True(Engine.Click("ReconnectButton"));
            Assert.True(TestGame.FramesUntil(() => Engine.Click("AccountNameButton")));
            // The result is not asserted: Click returns false when the terms button is not
            // showing.
            Engine.Click("UserTermsAgreeButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Type("PasswardInput", "secret")));
            Assert.True(Engine.Click("LoginInputLoginButton"));
            Shows("MainSceneUI/NameLabel \"Tester\"");

            // Not asserted, because Login also treats the announcement as optional; the 30-frame
            // limit keeps the wait short when it never comes.
            TestGame.FramesUntil(() => Engine.Click("AnnouncementUI/ConfirmButton"), 30);
            Assert.True(Engine.Click("SettingsButton"));
            // Only the password was typed on the retry, so the account shown must be the one from
            // the refused attempt.
            Shows("Account hero1");
        }

        [Fact]
        public void TablesComeFromTheCheckedDownloadNotTheProgramFolder()
        {
            string shipped = Application.streamingAssetsPath;
            string changed = Path.Combine(Path.GetTempPath(), "ProjectM-app-" + Guid.NewGuid());
            try
            {
                // Boot, then a fresh persistentDataPath, then Init downloads and checks the data
                // set into that folder before the program folder changes.
                TestGame.Boot();
                Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ProjectM-" + Guid.NewGuid());
                TestGame.Init();
                // The program folder's card table changes after the checked copy was downloaded.
                Directory.CreateDirectory(Path.Combine(changed, "ConfigData"));
                // Copies the shipped text, json and ConfigData files into the new program folder
                // under the same relative paths, so only CardInfo.bin differs.
                foreach (string file in Directory.GetFiles(shipped, "*.*", SearchOption.AllDirectories).Where(f => f.EndsWith(".txt") || f.EndsWith(".json") || f.Contains("ConfigData")))
                    File.Copy(file, Path.Combine(changed, Path.GetRelativePath(shipped, file)));
                // An empty card table in the program folder: if the config were read from here,
                // card 1001 would have no name.
                File.WriteAllBytes(Path.Combine(changed, "ConfigData", "CardInfo.bin"), new byte[0]);
                Application.streamingAssetsPath = changed;

                // Boot does not reset persistentDataPath, so this second start sees the earlier
                // checked download beside the changed program folder.
                TestGame.Boot();
                TestGame.Init();
                Assert.Equal("Lin Feng", GameClient.instance.configLoader.GetCardInfo(1001)?.CharacterName);
            }
            finally
            {
                // streamingAssetsPath is static and shared by later tests, so it goes back even
                // when an assertion fails.
                Application.streamingAssetsPath = shipped;
            }
        }

        [Fact]
        public void AStartThatSkipsTheUpdateRunsOnTheDataAnEarlierCheckKept()
        {
            TestGame.StartAndLogin(_server);
            string kept = Application.persistentDataPath;
            var client = TestGame.Boot();
            // Points the new client back at the folder the first login's checked update filled.
            Application.persistentDataPath = kept;
            // Login expects a login screen with no account kept, so the saved account from the
            // first login is cleared.
            PlayerPrefs.DeleteKey("AccountName");
            // The kept data is a later set than the one shipped with the program.
            string list = Path.Combine(kept, "Download", "MD5List.txt");
            // The first line of MD5List.txt is "version <client version> <set>". Raising the set
            // from 1 to 2 makes the kept data newer than the shipped set, so VersionLabel "2" can
            // only come from the kept list.
            File.WriteAllText(list, File.ReadAllText(list).Replace("version 1.0.0 1", "version 1.0.0 2"));
            client.preferences.SkipUpdatePatchFiles = true;
            client.preferences.UsePrefIPPort = true;
            client.preferences.ServerPort = _server.Port;

            Shows("VersionLabel \"2\"");
            TestGame.Login();
            Shows("MainSceneUI/NameLabel \"Tester\"");
            Assert.Equal(Path.Combine(kept, "Download"), QuaterexDownloadManager.Instance.DataRoot);
        }

        [Fact]
        public void RenameShowsTheNewNameAndUsesTheScroll()
        {
            TestGame.StartAndLogin(_server);
            Assert.True(Engine.Click("PlayerInfoButton"));
            Assert.True(TestGame.FramesUntil(() => Engine.Click("NameChangeButton")));
            Shows("RandomReNameButton");

            Assert.True(Engine.Type("NameInput", "Tester"));
            Assert.True(Engine.Click("PlayerNameChange/ConfirmButton"));
            // "Tester" is the current name, so the server refuses it and the name input stays open
            // for a second try.
            Shows("\"That name is taken\"");

            Assert.True(Engine.Type("NameInput", "Wanderer"));
            Assert.True(Engine.Click("PlayerNameChange/ConfirmButton"));
            Shows("MainSceneUI/NameLabel \"Wanderer\"");
            // After the rename the player holds none of item 4003.
            Assert.Equal(0u, GameClient.instance.playerContext.GetItemCountById(4003));
        }

        [Fact]
        public void GoldBuysStrengthEnergyAndCoinsByTheTables()
        {
            // The player starts with an empty kept item list.
            _server = new GameServer(TestGame.PlayerFile(p => ((JArray)p["Kept"]["ItemUpdateNtf"]["ItemList"]).Clear()));
            TestGame.StartAndLogin(_server);
            PlayerContext player = GameClient.instance.playerContext;
            int strength = player.strength, energy = player.energy, coins = player.gameMoney;

            Assert.True(Engine.Click("ButtonAddStrength"));
            Shows("Spend 20 gold for 50 strength?");
            Assert.True(Engine.Click("TipsWindowUI/ConfirmButton"));
            Assert.True(TestGame.FramesUntil(() => player.strength == strength + 50));

            Assert.True(Engine.Click("ButtonAddEnergy"));
            Shows("Spend 20 gold for 50 energy?");
            Assert.True(Engine.Click("TipsWindowUI/ConfirmButton"));
            Assert.True(TestGame.FramesUntil(() => player.energy == energy + 50));

            Assert.True(Engine.Click("GameMoneyButton"));
            Assert.True(Engine.Click("ButtonZhaoCaiJinBaoConfirm"));
            Shows("GameMoneyLabel \"" + (coins + 6000) + "\"");
            // The starting gold of 300 pays 20 for strength, 20 for energy and 10 for coins: 300 -
            // 20 - 20 - 10 = 250.
            Shows("GoldMoneyLabel \"" + (300 - 20 - 20 - 10) + "\"");
            Assert.True(TestGame.FramesUntil(() => player.GameMoneySupplementCount == 1));
        }

        [Fact]
        public void ADailyTaskIsClaimedAndItsBonusBoxOpened()
        {
            TestGame.StartAndLogin(_server);
            int coins = GameClient.instance.playerContext.gameMoney;
            Assert.True(Engine.Click("DailyButton"));
            Shows("LabelTaskCurrProgress \"5/5\"");
            Shows("BonusBox0/SpriteBoxClosed");
            Assert.True(Engine.Click("ButtonAward"));
            Shows("Silver x2000");
            // Claiming the task adds 2000 silver, and opening box 0 adds 1000 more, giving the
            // coins + 3000 checked below.
            Shows("GameMoneyLabel \"" + (coins + 2000) + "\"");
            Assert.True(Engine.Click("GetItemUI/ConfirmButton"));

            Assert.True(TestGame.FramesUntil(() => Engine.Click("BonusBox0/SpriteBoxReady")));
            Shows("DailyTaskBonusBoxRewardUI/ContentLabel \"Finish 1 tasks to open");
            Assert.True(Engine.Click("DailyTaskBonusBoxRewardUI/ConfirmButton"));
            Shows("BonusBox0/SpriteBoxOpened");
            Shows("GameMoneyLabel \"" + (coins + 3000) + "\"");
            // Box 1 wants two finished tasks: it stays closed and its confirm only closes.
            Assert.True(Engine.Click("BonusBox1/SpriteBoxClosed"));
            // The confirm of a box that is not ready must close the window and send nothing.
            Assert.True(TestGame.FramesUntil(() => Engine.Click("DailyTaskBonusBoxRewardUI/ConfirmButton")));
            // Runs 20 frames without a condition so that any request from box 1's confirm would
            // reach the server before the count.
            TestGame.FramesUntil(() => false, 20);
            // Only box 0's opening sent a DailyTaskBonusBoxReq.
            Assert.Single(_server.Received.OfType<DailyTaskBonusBoxReq>());
        }

        [Fact]
        public void SignInCountsADayOnOneRequest()
        {
            TestGame.StartAndLogin(_server);
            Assert.True(Engine.Click("SignInyButton"));
            Shows("Signed in 2 days");
            Assert.True(Engine.Click("SignInUI/ConfirmButton"));
            Shows("Signed in 3 days");
            Shows("Signed in today");
            // The day count goes from 2 to 3 with a single PlayerSignInfoReq sent to the server.
            Assert.Single(_server.Received.OfType<PlayerSignInfoReq>());
        }

        [Fact]
        public void ChatShowsWhatTheServerSent()
        {
            TestGame.StartAndLogin(_server);
            Assert.True(Engine.Click("ChatButton"));
            Shows("Su Yue: The arena opens at level 10.");
        }

        [Fact]
        public void RechargeClosesBackToTheMainScene()
        {
            TestGame.StartAndLogin(_server);
            Assert.True(Engine.Click("GoldMoneyButton"));
            Assert.True(TestGame.FramesUntil(() => Engine.Click("RechargeUI/CloseButton")));
            Shows("MainSceneUI/NameLabel");
            // BonusBox0 belongs to the daily task screen, so its absence shows that closing
            // recharge did not come back to that screen.
            Assert.DoesNotContain("BonusBox0", Engine.Show());
        }

        [Fact]
        public void TooLittleGoldLeavesForRechargeAndItsCloseComesBackToAWorkingMainScene()
        {
            // Five gold is less than either purchase costs, 20 for energy and 10 for coins, and
            // with no items held each purchase reaches the lack-of-gold box.
            _server = new GameServer(TestGame.PlayerFile(p => { p["PlayerInfo"]["GoldMoney"] = 5; ((JArray)p["Kept"]["ItemUpdateNtf"]["ItemList"]).Clear(); }));
            TestGame.StartAndLogin(_server);
            // The energy box pauses the main scene on its way to recharge, as the coins box does.
            Assert.True(Engine.Click("ButtonAddEnergy"));
            TestGame.ClickAndWait("TipsWindowUI/ConfirmButton", "Not enough gold (5)");
            TestGame.ClickAndWait("LackMoneyMsgBoxUI/ConfirmButton", "RechargeUI/CloseButton");
            // While recharge is open, the main scene's task is paused rather than stopped.
            Assert.Equal(TaskState.Paused, UITaskManager.Instance.GetUITask(typeof(MainSceneUITask).Name).state);
            Assert.True(Engine.Click("RechargeUI/CloseButton"));
            TestGame.ClickAndWait("GameMoneyButton", "ButtonZhaoCaiJinBaoConfirm");
            // The coins box must open alone, with no battle result left on screen.
            Assert.DoesNotContain("KongfuRobBattleResult", Engine.Show());
            TestGame.ClickAndWait("ButtonZhaoCaiJinBaoConfirm", "Not enough gold (5)");
            TestGame.ClickAndWait("LackMoneyMsgBoxUI/ConfirmButton", "RechargeUI/CloseButton");
            Assert.True(Engine.Click("RechargeUI/CloseButton"));
            // After two trips through recharge the main scene still takes a click and opens the
            // chapter screen.
            TestGame.ClickAndWait("PVEButton", "Chapter 1: Bamboo Valley");
        }

        [Fact]
        public void TheMainSceneKeepsItsModelsForTheSameTeamAndReloadsThemForAChangedOne()
        {
            TestGame.StartAndLogin(_server);
            TestGame.ClickAndWait("PackageButton", "ItemListUI/MainUIButton");
            Assert.True(Engine.Click("ItemListUI/MainUIButton"));
            // Returning with an unchanged team shows no LoadingUI, because the models already
            // loaded are kept.
            Assert.Null(GameObject.Find("LoadingUI"));
            Shows("MainSceneUI/NameLabel \"Tester\"");

            // Two daily tasks that share an icon load it once.
            ClientConfigDataLoader config = GameClient.instance.configLoader;
            config.GetDailyTaskInfo(DailyTaskType.DAILY_TASK_TYPE_PVP).SpriteIcon = config.GetDailyTaskInfo(DailyTaskType.DAILY_TASK_TYPE_PVE).SpriteIcon;
            TestGame.ClickAndWait("FormationButton", "BattleTeamUI/Slot4 button=on \"Slot 5: (empty)\"");
            TestGame.ClickAndWait("Slot4", "CardListUI/ContentLabel \"Slot 5\"");
            TestGame.ClickAndWait("Card1003", "CardInfoDetailPrefab/IntoBattleButton");
            // Card 1003 fills slot 5, the last empty slot, so the team changes.
            TestGame.ClickAndWait("IntoBattleButton", "\"> Slot 5: Mei Lan Lv.1\"");
            Assert.True(Engine.Click("BattleTeamUI/CloseButton"));
            // The changed team makes closing the formation screen reload the models behind
            // LoadingUI.
            Assert.NotNull(GameObject.Find("LoadingUI"));
            // Waits until five Shadow(Clone) objects are active, which is one for each filled
            // slot.
            Assert.True(TestGame.FramesUntil(() => Engine.Show().Split('\n').Count(l => l.EndsWith("/Shadow(Clone)")) == 5), Engine.Show());
            Shows("MainSceneUI/NameLabel \"Tester\"");
        }

        [Fact]
        public void AHigherLevelVipPlayerReachesTheMainScene()
        {
            _server = new GameServer(TestGame.PlayerFile(p => { p["PlayerInfo"]["Level"] = 25; p["PlayerInfo"]["VIPLevel"] = 3; }));
            TestGame.StartAndLogin(_server);
            Shows("MainSceneUI/LevelLabel \"25\"");
            Shows("MainSceneUI/VIPLevelLabel \"3\"");
        }
    }
}
