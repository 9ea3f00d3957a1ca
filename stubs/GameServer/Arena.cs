// Stand-in for the game server: the arena (job 10) and the PvP records every PvP fight leaves. The kept
// ArenaInfoAck is the player's rank and challenges; the opponents are the ArenaNPCInfo rows ranked just
// above the player. A fight's winner is found by fighting it out in the game's own PvP battle, as the
// client will show it. PVPRecordListAck keeps the records; each record's fight is kept for its replay
// while the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private readonly Dictionary<ulong, ProPVPFightInfo> _fights = new Dictionary<ulong, ProPVPFightInfo>();
        private readonly Random _fightSeeds = new Random(7);

        private ArenaInfoAck Arena
        {
            get { return _state.Get<ArenaInfoAck>(); }
        }

        private static string NpcUserId(ConfArenaNPCInfo npc)
        {
            return "npc-" + npc.PrimaryKey;
        }

        /// <summary>The three opponents ranked nearest above the player.</summary>
        private List<ConfArenaNPCInfo> Opponents()
        {
            return Rows<ConfArenaNPCInfo>("ArenaNPCInfo").Where(n => n.PrimaryKey < Arena.CurrentRank)
                .OrderByDescending(n => n.PrimaryKey).Take(3).ToList();
        }

        private ArenaInfoAck ArenaInfo()
        {
            var ack = new ArenaInfoAck { ChallengeNumLeft = Arena.ChallengeNumLeft, ChallengeNumSupply = Arena.ChallengeNumSupply, CurrentRank = Arena.CurrentRank };
            foreach (ConfArenaNPCInfo npc in Opponents())
            {
                ack.PlayerList.Add(new ProArenaPlayerInfo
                {
                    UserId = NpcUserId(npc),
                    Name = npc.Name,
                    Level = npc.Level,
                    Rank = npc.PrimaryKey,
                    FightPower = npc.FightPower,
                    LeaderCardId = npc.CardIds.FirstOrDefault(),
                });
            }
            return ack;
        }

        /// <summary>A team of the given cards, all of one level, on the front grid cells.</summary>
        private static List<ProBattleSlotInfo> NpcTeam(IEnumerable<int> cardIds, int level)
        {
            var team = new List<ProBattleSlotInfo>();
            foreach (int cardId in cardIds)
            {
                team.Add(new ProBattleSlotInfo
                {
                    Index = (uint)team.Count,
                    Grid = new ProVector2D { X = team.Count % 3, Y = team.Count / 3 + 1 },
                    Card = new ProCardDetailInfo { Card = new ProCardInfo { InstanceId = (ulong)(team.Count + 1), CardId = cardId, Level = (uint)level } },
                });
            }
            return team;
        }

        /// <summary>The player's battle team against the other side, with a fresh seed.</summary>
        private ProPVPFightInfo NewFight(List<ProBattleSlotInfo> enemy)
        {
            var fight = new ProPVPFightInfo { RandomSeed = _fightSeeds.Next() };
            fight.Team0.AddRange(_state.Get<CardBattleTeamInfoAck>().Cards);
            fight.Team1.AddRange(enemy);
            return fight;
        }

        /// <summary>Keeps a record of a fight the player (team 0) fought, and its fight for the replay.</summary>
        private PVPFightNewRecordNtf Record(PVPFightType type, ProPVPFightInfo fight, string enemyName, int enemyLevel, bool won, int rankChange)
        {
            List<ProPVPRecordListBriefInfo> records = _state.Get<PVPRecordListAck>().RecordList;
            ulong id = records.Count == 0 ? 1 : records.Max(r => r.InstanceId) + 1;
            records.Add(new ProPVPRecordListBriefInfo
            {
                InstanceId = id,
                FightTime = DateTime.Now.Ticks,
                PVPFightType = (int)type,
                PlayerName0 = Info.Name,
                PlayerLevel0 = (uint)Info.Level,
                PlayerName1 = enemyName,
                PlayerLevel1 = (uint)enemyLevel,
                Result = won ? 0 : 1,
                SelfTeamId = 0,
                RecordParam = rankChange,
                Team0LeaderCardId = fight.Team0.Count == 0 ? 0 : fight.Team0[0].Card.Card.CardId,
                Team1LeaderCardId = fight.Team1.Count == 0 ? 0 : fight.Team1[0].Card.Card.CardId,
            });
            _fights[id] = fight;
            return new PVPFightNewRecordNtf { PVPFightType = (int)type };
        }

        private IEnumerable<object> Answer(ArenaInfoReq req)
        {
            yield return ArenaInfo();
        }

        /// <summary>
        /// -1 for an opponent not on the player's list, -2 with no challenges left. A win over a
        /// better-ranked opponent takes their rank and pays the level's ArenaFightStaticReward.
        /// </summary>
        private IEnumerable<object> Answer(ArenaPVPFightReq req)
        {
            ConfArenaNPCInfo npc = Opponents().Find(n => NpcUserId(n) == req.PlayerUserId);
            int result = npc == null ? -1 : Arena.ChallengeNumLeft <= 0 ? -2 : 0;
            ArenaPVPFightAck last = _state.Get<ArenaPVPFightAck>();
            var ack = new ArenaPVPFightAck
            {
                Result = result,
                ChallengeNumLeft = Arena.ChallengeNumLeft,
                OldRank = Arena.CurrentRank,
                NewRank = Arena.CurrentRank,
                OldHighestRank = last.OldHighestRank == 0 ? Arena.CurrentRank : Math.Min(last.OldHighestRank, last.NewRank),
            };
            if (result != 0)
            {
                yield return ack;
                yield break;
            }
            ack.FightInfo = NewFight(NpcTeam(npc.CardIds, npc.CardLevel));
            bool won = Team0Wins(ack.FightInfo);
            Arena.ChallengeNumLeft--;
            if (won && npc.PrimaryKey < Arena.CurrentRank)
            {
                Arena.CurrentRank = npc.PrimaryKey;
            }
            ack.ChallengeNumLeft = Arena.ChallengeNumLeft;
            ack.NewRank = Arena.CurrentRank;
            ack.DropInfo = new ProPVPFightDropInfo();
            var rewards = new List<object>();
            ConfArenaFightStaticReward reward = Rows<ConfArenaFightStaticReward>("ArenaFightStaticReward")
                .Where(r => r.PrimaryKey <= Info.Level).OrderByDescending(r => r.PrimaryKey).FirstOrDefault();
            if (won && reward != null)
            {
                ack.DropInfo.GameMoney = reward.GameMoney;
                rewards = Give(new[]
                {
                    new ProDropItemInfo { Type = (int)ItemType.GAMEMONEY, Num = (uint)reward.GameMoney },
                    new ProDropItemInfo { Type = (int)ItemType.ArenaCredit, Num = (uint)reward.ArenaCredit },
                });
            }
            last.OldHighestRank = ack.OldHighestRank;
            last.NewRank = ack.NewRank;
            yield return ack;
            foreach (object reply in rewards)
            {
                yield return reply;
            }
            yield return Record(PVPFightType.PFT_Arena, ack.FightInfo, npc.Name, npc.Level, won, ack.OldRank - ack.NewRank);
        }

        /// <summary>
        /// Buys a full set of challenges for gold at the VIP level's price; -1 past the VIP level's
        /// refreshes, -2 short of gold.
        /// </summary>
        private IEnumerable<object> Answer(ArenaChallengeNumRefreshReq req)
        {
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            int result = Arena.ChallengeNumSupply >= vip.ArenaChallengeRefreshCount ? -1
                : !PayGold(vip.ArenaChallengeRefreshCost[Arena.ChallengeNumSupply]) ? -2 : 0;
            if (result == 0)
            {
                Arena.ChallengeNumSupply++;
                Arena.ChallengeNumLeft = Const(ConfigableConstId.ArenaChallengeMax);
            }
            if (result == 0)
            {
                yield return Money();
            }
            yield return new ArenaChallengeNumRefreshAck { Result = result, ChallengeNumSupply = Arena.ChallengeNumSupply };
        }

        private IEnumerable<object> Answer(PVPRecordListReq req)
        {
            var ack = new PVPRecordListAck();
            ack.RecordList.AddRange(_state.Get<PVPRecordListAck>().RecordList.Where(r => r.PVPFightType == req.PVPFightType).Reverse());
            yield return ack;
        }

        /// <summary>-1 for a record the server has no fight of.</summary>
        private IEnumerable<object> Answer(PVPRecordReplayReq req)
        {
            ProPVPFightInfo fight;
            _fights.TryGetValue(req.InstanceId, out fight);
            yield return new PVPRecordReplayAck { Result = fight == null ? -1 : 0, FightInfo = fight };
        }
    }
}
