/*
 * Drives a PveBattle directly, with no screens, to check a monster's walking, the wave drops, the
 * buf and passive events and the boss wave's random ball. Battle builds the same three-card team
 * every time and hands the simulator a DispatchProxy listener, so each IPveBattleListener call
 * lands in Calls with its method name and arguments. The tests then count or inspect those
 * records. RunToEnd pushes the auto command once and ticks until the battle ends, with an optional
 * per-frame hook that lets a test push input mid-battle.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.LogicData;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The PVE simulator's walking, wave drops and the buf, passive and random-ball events the battle views show.
    /// </summary>
    public class PveBattleSimulatorTests
    {
        /// <summary>
        /// Stands in as the battle listener: Invoke records every interface call in order and
        /// returns null, so each listener method does nothing but leave a record.
        /// </summary>
        public class Calls : DispatchProxy
        {
            public List<KeyValuePair<string, object[]>> List = new List<KeyValuePair<string, object[]>>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                List.Add(new KeyValuePair<string, object[]>(method.Name, args));
                return null;
            }

            /// <summary>
            /// Matches method names exactly; a callback never made gives 0.
            /// </summary>
            public int Count(string name)
            {
                return List.FindAll(c => c.Key == name).Count;
            }
        }

        /// <summary>
        /// Cards 1001 to 1003 are placed on grid (0,0), (0,1) and (0,2), each at cardLevel and
        /// evolution 1. The seed goes to the simulator, so the same arguments replay the same
        /// battle. extraBufs is added to the team's extra buf list.
        /// </summary>
        private static PveBattle Battle(int levelId, out Calls calls, int seed = 3, ushort cardLevel = 30, params int[] extraBufs)
        {
            LogicDataHelper.ConfigDataLoader = ConfigDataLoaderTests.Loader;
            // The default timing, whatever an earlier test's client loaded.
            BattleBase.ProcessDataLoader = null;
            PlayerBattleTeamInfo team = new PlayerBattleTeamInfo();
            int[] cards = { 1001, 1002, 1003 };
            for (int i = 0; i < cards.Length; i++)
            {
                CardInfo card = new CardInfo((ushort)cards[i]) { Level = cardLevel, EvolutionLevel = 1 };
                card.InitializeWithInstanceData();
                team.CardInfoList.Add(card);
                team.ActorInitGridIndex.Add(new Vector2D(0, i));
            }
            team.ExtraBufList.AddRange(extraBufs);
            IPveBattleListener listener = DispatchProxy.Create<IPveBattleListener, Calls>();
            // The proxy object is the Calls instance; its static type is the interface, so the
            // cast goes through object.
            calls = (Calls)(object)listener;
            return new PveBattle(1, ConstDefine.BattleTickFrameTime, seed, 1, new PveBattleSimCtx(), listener, levelId, team);
        }

        private static void RunToEnd(PveBattle battle, System.Action eachFrame = null)
        {
            // The auto command is pushed before the first tick. The 60000-frame cap turns a battle
            // that never ends into a failed assert instead of a hang.
            battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = PlayerInputCmdType.UPDATE_AUTO_STUR });
            for (int frame = 0; frame < 60000 && !battle.IsBattleEnd; frame++)
            {
                if (eachFrame != null)
                {
                    eachFrame();
                }
                battle.TickFrame();
            }
            Assert.True(battle.IsBattleEnd);
        }

        [Fact]
        public void AMonsterJustOutOfReachWalksIntoReach()
        {
            Calls calls;
            PveBattle battle = Battle(101, out calls, 3, 1);
            FightActor monster = null;
            // Ticks until the monster in grid row 1 exists and stands on its base grid, for at
            // most 2000 frames; if it never appears, monster stays null and the next use throws.
            for (int i = 0; i < 2000 && (monster == null || !monster.IsOnBaseGrid()); i++)
            {
                battle.TickFrame();
                monster = battle.GetTeamActorList(1).Find(m => m.BaseGridIndex.Value.Y == 1);
            }
            // Team 0 holds the cards; index 1 is the card placed in row 1, the same row as the
            // monster.
            FightActor card = battle.GetTeamActorList(0)[1];
            // 2500.4 units away: beyond the melee reach of 2500 by less than one unit.
            monster.CurrLocation = new Vector2D(card.CurrLocation.X - 2500, card.CurrLocation.Y - 45);

            // Two ticks give the monster a chance to close the last unit of distance.
            battle.TickFrame();
            battle.TickFrame();

            long dx = card.CurrLocation.X - monster.CurrLocation.X, dy = card.CurrLocation.Y - monster.CurrLocation.Y;
            // Squared distances in long avoid a square root. The start offset is dx 2500, dy 45:
            // 6,250,000 + 2,025 = 6,252,025 > 6,250,000, so this passes only if the monster moved.
            Assert.True(dx * dx + dy * dy <= 2500L * 2500L, monster.CurrLocation.X + "," + monster.CurrLocation.Y);
        }

        [Fact]
        public void EachWaveDropsItsItemsOnceWhenItsLastMonsterFalls()
        {
            Calls calls;
            PveBattle battle = Battle(103, out calls);
            RunToEnd(battle);

            Assert.Equal(2, calls.Count("OnWaveEndDropItem"));
            // The second argument of the two drop calls is false on the first and true on the
            // second, in call order.
            Assert.Equal(new[] { false, true }, calls.List.FindAll(c => c.Key == "OnWaveEndDropItem").ConvertAll(c => (bool)c.Value[1]));
        }

        [Fact]
        public void PassivesTeamBufsAndSkillBufsRaiseTheirEventsAndLastTheirTime()
        {
            Calls calls;
            // Seed 2, cards at level 5 and the extra team bufs 6 and 3.
            PveBattle battle = Battle(103, out calls, 2, 5, 6, 3);
            RunToEnd(battle);

            // Each card's unlocked passive (evolution 1: the first), the team's two bufs and the one the first brings.
            Assert.Equal(3, calls.Count("OnFightActorPassiveSkillActive"));
            // A null second argument marks bufs not brought by a skill; the non-null ones are
            // checked below.
            Assert.Equal(6, calls.List.FindAll(c => c.Key == "OnFightActorAttachBuf" && c.Value[1] == null).Count);
            Assert.Equal(3, calls.Count("OnFightActorAttachBufByBuf"));
            Assert.True(calls.Count("OnBufAddSkillBallOnKill") >= 1);
            // The active skills' bufs: poison strikes, tea heals, and both wear off.
            Assert.Contains(calls.List, c => c.Key == "OnFightActorAttachBuf" && c.Value[1] != null);
            Assert.True(calls.Count("OnFightActorOnHitByBuf") > 0);
            Assert.True(calls.Count("OnFightActorOnHealByBuf") > 0);
            Assert.True(calls.Count("OnFightActorDetachBufByTime") > 0);
        }

        [Fact]
        public void TheBossWavesRandomBallIsTakenByATouchOrFades()
        {
            Calls calls;
            PveBattle battle = Battle(103, out calls, 3, 5);
            int taken = -1;
            RunToEnd(battle, () =>
            {
                // The hook fires once, at the ball's second colour change: setting taken to a
                // non-negative count also stops it from firing again.
                if (taken < 0 && calls.Count("OnRandomBallChangeColor") == 2)
                {
                    taken = battle.PlayerTeamSkillBalls.Count;
                    // A true return means the simulator accepted the touch on the ball.
                    Assert.True(battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = PlayerInputCmdType.SKILLBALL_BOSS_MOVE }));
                }
            });
            Assert.Equal(1, calls.Count("OnRandomBallStart"));
            Assert.Equal(1, calls.Count("OnRandomBallEnd"));
            Assert.Equal(0, calls.Count("OnRandomBallDisappear"));
            // With the ball taken and the battle over, the same touch is refused.
            Assert.False(battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = PlayerInputCmdType.SKILLBALL_BOSS_MOVE }));

            // Same level, seed and card level, never touched: calls now points at the new battle's
            // records, so these counts are its own.
            PveBattle untouched = Battle(103, out calls, 3, 5);
            RunToEnd(untouched);
            Assert.Equal(1, calls.Count("OnRandomBallDisappear"));
            Assert.True(calls.Count("OnRandomBallChangeColor") > 2);
        }
    }
}
