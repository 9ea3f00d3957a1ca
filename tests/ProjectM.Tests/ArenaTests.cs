/*
 * Plays the arena through its screens: each test starts a GameServer stub, logs in and opens the
 * PVP screen. Shows polls the active UI frame by frame until a text appears, and Fight chains a
 * row click, the wait for the battle result and the confirm. The tests check labels for rank,
 * challenges, credit and gold, and count the ArenaPVPFightReq and ShopExchangeReq messages the
 * server received.
 */
using System;
using System.Linq;
using GameServerStub;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class ArenaTests : IDisposable
    {
        private GameServer _server;

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// True as soon as the active UI contains the text within the given number of frames, 300
        /// by default.
        /// </summary>
        private static bool Shows(string text, int frames = 300)
        {
            return TestGame.FramesUntil(() => Engine.Show().Contains(text), frames);
        }

        /// <summary>Fights the opponent of that row until its result screen shows that, and closes it.</summary>
        private static void Fight(string row, string shows)
        {
            // Retries the click each frame until the row is shown, since Click is false while
            // nothing matches the path.
            Assert.True(TestGame.FramesUntil(() => Engine.Click(row)));
            // Waits up to 3000 frames for the battle to end on the result screen.
            Assert.True(Shows("PvpBattleUI/" + shows, 3000), Engine.Show());
            // Waits for the confirm button to be enabled, because a disabled button takes no
            // click.
            Assert.True(Shows("ButtonConfirm button=on"));
            Engine.Click("ButtonConfirm");
        }

        [Fact]
        public void ABeatenOpponentGivesUpTheirRankALostFightNotAndARecordReplays()
        {
            _server = new GameServer();
            TestGame.StartAndLogin(_server);
            Engine.Click("PVPButton");
            Assert.True(Shows("EnemyItemTemplate0/InfoLabel \"Rank 100  BanditLi Lv.8  power 300\""));
            Assert.Contains("RankLabel \"Rank 120\"", Engine.Show());
            Assert.DoesNotContain("ChallengeRefreshButton", Engine.Show());

            // Beating the rank-100 opponent moves the player from rank 120 to 100, the +20 the
            // record shows later.
            Fight("EnemyItemTemplate0", "LabelGoldCount \"1000\"");
            Assert.True(Shows("RankLabel \"Rank 100\""));
            Assert.Contains("CreditLabel \"Arena credit 40\"", Engine.Show());
            Assert.Contains("EnemyItemTemplate1/InfoLabel \"Rank 50  MasterGu", Engine.Show());
            // After two fights the challenge label reads 3/5, and the lost fight leaves the rank
            // at 100.
            Fight("EnemyItemTemplate1", "FailGroup");
            Assert.True(Shows("ChallengeCountLabel \"Challenges left 3/5\""));
            Assert.Contains("RankLabel \"Rank 100\"", Engine.Show());
            Assert.DoesNotContain("ChallengeRefreshButton", Engine.Show());

            Engine.Click("RecordButton");
            Assert.True(Shows("RecordItemTemplate1/InfoLabel"));
            Assert.Contains("vs MasterGu Lv.30  Lost  rank 0", Engine.Show());
            Assert.Contains("vs BanditLi Lv.8  Won  rank +20", Engine.Show());
            // Replays the first record; the count of two ArenaPVPFightReq at the end shows that
            // the replay sent no fight request.
            Fight("RecordItemTemplate0", "FailGroup");
            Assert.True(Shows("PvpArenaRelplayListUI/CloseButton"));
            Engine.Click("PvpArenaRelplayListUI/CloseButton");
            Assert.True(Shows("PvpArenaUI/RankLabel"));
            Assert.Equal(2, _server.Received.OfType<ArenaPVPFightReq>().Count());
        }

        [Fact]
        public void WithNoChallengesLeftNoneIsSentUntilGoldBuysMore()
        {
            // The player file sets the challenges left to 0.
            _server = new GameServer(TestGame.PlayerFile(p => p["Kept"]["ArenaInfoAck"]["ChallengeNumLeft"] = 0));
            TestGame.StartAndLogin(_server);
            Engine.Click("PVPButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Click("EnemyItemTemplate0")));
            Assert.True(Shows("No challenges left today"));
            // The client refuses the challenge itself, so no fight request reaches the server.
            Assert.Empty(_server.Received.OfType<ArenaPVPFightReq>());

            // Buying challenges with gold fills the count to 5/5 and hides the refresh button; the
            // gold spent is then checked on the main UI.
            Engine.Click("ChallengeRefreshButton");
            Assert.True(Shows("ChallengeCountLabel \"Challenges left 5/5\""));
            Assert.DoesNotContain("ChallengeRefreshButton", Engine.Show());
            Engine.Click("PvpArenaUI/MainUIButton");
            Assert.True(Shows("GoldMoneyLabel \"280\""));
        }

        [Fact]
        public void ArenaShopListsTheCreditGoods()
        {
            _server = new GameServer();
            TestGame.StartAndLogin(_server);
            Engine.Click("PVPButton");
            Assert.True(TestGame.FramesUntil(() => Engine.Click("ShopButton")));
            Assert.True(Shows("ShopItemTemplate1/InfoLabel \"Tiger Palm x1  200 credit\""));
            // Buying item 0 without enough credit only shows a tip and sends no ShopExchangeReq.
            Engine.Click("ShopItemTemplate0");
            Assert.True(Shows("Not enough arena credit"));
            Assert.Empty(_server.Received.OfType<ShopExchangeReq>());
        }
    }
}
