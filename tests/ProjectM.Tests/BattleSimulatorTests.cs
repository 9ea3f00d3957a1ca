/*
 * Runs the battle simulator directly, with no UI. Recorder, created through DispatchProxy,
 * implements a listener interface by logging each call's name and arguments in parallel lists.
 * Team builds a player team from card ids, and Run ticks a PveBattle until it ends or 60000 frames
 * pass, pushing each recorded input at its time. The tests compare recorded calls to check event
 * order, that a replay from the same seed and inputs matches, the effects of the honour bufs, the
 * refusal of bad inputs and the demo script's spawn timing.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using Xunit;

namespace ProjectM.Tests
{
    public class BattleSimulatorTests
    {
        public class Recorder : DispatchProxy
        {
            public List<string> Calls = new List<string>();
            public List<object[]> Args = new List<object[]>();

            /// <summary>
            /// Every interface call lands here; Args[i] holds the arguments of Calls[i].
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add(method.Name);
                Args.Add(args);
                return null;
            }
        }

        private static PlayerBattleTeamInfo Team(params int[] cardIds)
        {
            // Points the static loader at the test loader before any card is built; each call sets
            // it again.
            LogicDataHelper.ConfigDataLoader = ConfigDataLoaderTests.Loader;
            PlayerBattleTeamInfo team = new PlayerBattleTeamInfo();
            for (int i = 0; i < cardIds.Length; i++)
            {
                CardInfo card = new CardInfo((ushort)cardIds[i]) { Level = 1 };
                card.InitializeWithInstanceData();
                team.CardInfoList.Add(card);
                // Fills cells three to a row: card 0 goes to (0,0), card 1 to (1,0) and card 3 to
                // (0,1).
                team.ActorInitGridIndex.Add(new Vector2D(i % 3, i / 3));
            }
            return team;
        }

        private static PveBattle Run(int seed, List<PlayerInputCmd> inputs, out List<string> calls)
        {
            IPveBattleListener listener = DispatchProxy.Create<IPveBattleListener, Recorder>();
            // The seed is the third argument, so equal seeds and inputs make equal battles.
            PveBattle battle = new PveBattle(1, ConstDefine.BattleTickFrameTime, seed, 1, new PveBattleSimCtx(), listener, 101, Team(1001, 1002));
            // The 60000-frame cap ends the loop if the battle never ends.
            for (int frame = 0; frame < 60000 && !battle.IsBattleEnd; frame++)
            {
                // Pushes, before each tick, the inputs whose InputTime equals the current time,
                // copying only CmdType and SrcActor; the battle records the time itself, as the
                // later check of 100 shows.
                inputs.FindAll(c => c.InputTime == battle.CurrTime).ForEach(c => battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = c.CmdType, SrcActor = c.SrcActor }));
                battle.TickFrame();
            }
            // Cast through object to reach the Recorder behind the interface.
            calls = ((Recorder)(object)listener).Calls;
            return battle;
        }

        [Fact]
        public void PveBattleIsFoughtToAnEndAndReplaysFromSeedAndInputs()
        {
            List<string> calls;
            List<PlayerInputCmd> inputs = new List<PlayerInputCmd> { new PlayerInputCmd { CmdType = PlayerInputCmdType.UPDATE_AUTO_STUR, InputTime = 100 } };
            PveBattle battle = Run(7, inputs, out calls);

            Assert.True(battle.IsBattleEnd);
            // The first two calls must be the start and then an actor's entry, and the last must
            // be the end.
            Assert.Equal(new[] { "OnBattleStart", "OnFightActorEnter" }, calls.GetRange(0, 2).ToArray());
            Assert.Contains("OnPveWaveStart", calls);
            Assert.Contains("OnPveWaveStartDelayEnd", calls);
            Assert.Contains("OnFightActorOnHit", calls);
            Assert.Contains("OnFightActorDead", calls);
            Assert.Equal("OnBattleEnd", calls[calls.Count - 1]);
            Assert.Equal(7, battle.SimCtx.RandomSeed);
            Assert.Equal(100, battle.SimCtx.PlayerInputCmdList[0].InputTime);

            List<string> replayCalls;
            // Replays with the first run's recorded inputs; winner, end time and the whole call
            // sequence must match.
            PveBattle replay = Run(7, battle.SimCtx.PlayerInputCmdList, out replayCalls);
            Assert.Equal(battle.SimCtx.WinTeam, replay.SimCtx.WinTeam);
            Assert.Equal(battle.CurrTime, replay.CurrTime);
            Assert.Equal(calls, replayCalls);
        }

        [Fact]
        public void TheAdventuresHonourBufsGiveTheTeamHealthAttackAndHealing()
        {
            PlayerBattleTeamInfo team = Team(1001);
            for (int id = 1; id <= 3; id++)
            {
                // Adds the buf of each of the honour bufs 1 to 3 to the team.
                team.ExtraBufList.Add(ConfigDataLoaderTests.Loader.GetAdventrueHonourBufInfo(id).BufId);
            }
            // Index 0 holds the plain team's starting health and index 1 the honoured team's.
            int[] startHP = new int[2];
            System.Func<PlayerBattleTeamInfo, Recorder> fight = t =>
            {
                IPveBattleListener listener = DispatchProxy.Create<IPveBattleListener, Recorder>();
                PveBattle battle = new PveBattle(1, ConstDefine.BattleTickFrameTime, 7, 1, new PveBattleSimCtx(), listener, 101, t);
                for (int frame = 0; frame < 60000 && !battle.IsBattleEnd; frame++)
                {
                    battle.TickFrame();
                    // Health is read after the first tick, from team 0's first actor.
                    if (frame == 0)
                        startHP[t == team ? 1 : 0] = battle.GetTeamActorList(0)[0].CurrHP;
                }
                return (Recorder)(object)listener;
            };
            // The plain team is a fresh Team(1001), so t == team is false for it and its health
            // goes to index 0.
            Recorder plain = fight(Team(1001)), honoured = fight(team);
            // Gets argument arg of the first call named call.
            System.Func<Recorder, string, int, object> first = (r, call, arg) => r.Args[r.Calls.IndexOf(call)][arg];

            // Iron Wall gives health, Swift Blade attack, Healing Breeze heals over time; each comes on entering.
            Assert.Equal(plain.Calls.FindAll(c => c == "OnFightActorAttachBuf").Count + 3, honoured.Calls.FindAll(c => c == "OnFightActorAttachBuf").Count);
            // The honoured team starts with 10% more health in integer math: 1000 becomes 1100.
            Assert.Equal(startHP[0] * 110 / 100, startHP[1]);
            // Compares the fourth argument of the first hit in each fight.
            Assert.True((int)first(honoured, "OnFightActorOnHit", 3) > (int)first(plain, "OnFightActorOnHit", 3));
            Assert.Contains("OnFightActorOnHealByBuf", honoured.Calls);
        }

        [Fact]
        public void InputsNamingNoPlayerActorOrAnEnemyCellAreRefused()
        {
            IPveBattleListener listener = DispatchProxy.Create<IPveBattleListener, Recorder>();
            PveBattle battle = new PveBattle(1, ConstDefine.BattleTickFrameTime, 1, 1, new PveBattleSimCtx(), listener, 101, Team(1001));
            // The actor is read after one tick.
            battle.TickFrame();
            ushort actor = battle.GetTeamActorList(0)[0].ActorId;

            // Refused: actor 99 with cell (4,1), the real actor with cell (1,1), and a SKILL_MOVE
            // without a cell.
            Assert.False(battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = PlayerInputCmdType.MOVE, SrcActor = 99, DestGridIndex = new Vector2D(4, 1) }));
            Assert.False(battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = PlayerInputCmdType.MOVE, SrcActor = actor, DestGridIndex = new Vector2D(1, 1) }));
            Assert.False(battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = PlayerInputCmdType.SKILL_MOVE, SrcActor = actor }));
            // Only the move to (5,2) is accepted, and only it is recorded.
            Assert.True(battle.PushPlayerInputCmd(new PlayerInputCmd { CmdType = PlayerInputCmdType.MOVE, SrcActor = actor, DestGridIndex = new Vector2D(5, 2) }));
            Assert.Single(battle.SimCtx.PlayerInputCmdList);

            // After 300 ticks the actor must stand on the cell's location.
            for (int i = 0; i < 300; i++)
            {
                battle.TickFrame();
            }
            Assert.Equal(BattleFieldDefine.GridToLocation(new Vector2D(5, 2)), battle.GetFightActorByActorId(actor).CurrLocation);
        }

        [Fact]
        public void DemoScriptHoldsBackCardsUntilTheirSpawnTime()
        {
            IDemoPvpBattleListener listener = DispatchProxy.Create<IDemoPvpBattleListener, Recorder>();
            List<DemoPvpBattleScriptItem> script = new List<DemoPvpBattleScriptItem>
            {
                new DemoPvpBattleScriptItem { type = DemoPvpBattleScriptItem.Type.startStroyboard, time = 0, stroyBoardId = 101 },
                new DemoPvpBattleScriptItem { type = DemoPvpBattleScriptItem.Type.spawnFightActor, time = 1000, team = 0, cardId = 1002 },
            };
            // Team 0 is built from cards 1001 and 1002, but the script spawns 1002 only at time
            // 1000, so after the first tick one actor is out.
            DemoPvpBattle battle = new DemoPvpBattle(ConstDefine.BattleTickFrameTime, 0, new PvpBattleSimCtx(), listener, Team(1001, 1002), Team(1003), script);
            battle.TickFrame();
            Assert.Single(battle.GetTeamActorList(0));
            Assert.Contains("OnDemoPvpBattleStartStroyBoard", ((Recorder)(object)listener).Calls);
            // Ticks until the time passes 1000; then the second card has joined and the battle is
            // still running.
            while (battle.CurrTime <= 1000)
            {
                battle.TickFrame();
            }
            Assert.Equal(2, battle.GetTeamActorList(0).Count);
            Assert.False(battle.IsBattleEnd);
        }
    }
}
