// Stand-in for the game server: DaoChang (job 10). The kept DaoChangInfoAck is the activity as the server
// keeps it: its state (the server does not move it on with the clock), the player's sign-up, team and
// challenges, the super buff's end (none when player.json gives none). Its phases' times are set from
// today's date on each DaoChangInfoReq; a fight's winner is found by fighting it out as the client will
// show it, and each fight is kept as a PvP record, the enemy at the level player.json's DaoChangLevels gives.
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private DaoChangInfoAck DaoChang
        {
            get { return _state.Get<DaoChangInfoAck>(); }
        }

        /// <summary>
        /// The activity starts tomorrow in the prepare state, started today in the sign-up state, its
        /// sign-up days ago in the fight and rest states, its sign-up and fight days ago in the
        /// settlement state; nothing to recover.
        /// </summary>
        private IEnumerable<object> Answer(DaoChangInfoReq req)
        {
            ConfDaoChangActivityTimeInfo time = Data.GetDaoChangActivityTimeInfo();
            var state = (DaoChangActivityState)DaoChang.State;
            DateTime start = DateTime.Today.AddDays(state == DaoChangActivityState.Prepare ? 1 : state == DaoChangActivityState.Apply ? 0
                : -time.ApplicationPeriodDays - (state == DaoChangActivityState.Settlement ? time.FightPeriodDays : 0));
            DaoChang.CurrentActivityStartTime = start.Ticks;
            DaoChang.NextActivityStartTime = start.AddDays(time.ApplicationPeriodDays + time.FightPeriodDays + time.SettlementPeriodDays).Ticks;
            DaoChang.ChallengeCountRecoverTime = DateTime.MaxValue.Ticks;
            yield return DaoChang;
        }

        /// <summary>
        /// The client's codes: 0 signed up, 2 the team breaks the activity's limits, 3 sign-up closed.
        /// </summary>
        private IEnumerable<object> Answer(DaoChangApplicationReq req)
        {
            ConfDaoChangActivityInfo activity = Data.GetDaoChangActivityInfo(DaoChang.CurrentActivityId);
            List<ProfessionType> team = _state.Get<CardBattleTeamInfoAck>().Cards.Select(c => Data.GetCardInfo(c.Card.Card.CardId).ProfessionType).ToList();
            int result = DaoChang.State != (int)DaoChangActivityState.Apply || activity == null ? 3
                : activity.FightCardProfessionLimited.Count > 0 && team.Exists(p => !activity.FightCardProfessionLimited.Contains((int)p)) ? 2 : 0;
            if (result == 0)
            {
                DaoChang.ApplicationFinished = true;
            }
            yield return new DaoChangApplicationAck { Result = result };
        }

        /// <summary>
        /// A fight against a player of the team list: -1 outside the fight state or for someone not
        /// on the list, -2 with no fights left. A win is worth 2 points; the list comes back by score.
        /// The super buff is open while its end time is ahead.
        /// </summary>
        private IEnumerable<object> Answer(DaoChangPVPFightResultVerifyReq req)
        {
            List<ProDaoChangPlayerRankInfo> players = DaoChang.PlayerList;
            ProDaoChangPlayerRankInfo enemy = DaoChang.TeamUserIdList.Contains(req.UserId) ? players.Find(p => p.UserId == req.UserId) : null;
            ProDaoChangPlayerRankInfo self = players.Find(p => p.Name == Info.Name);
            int result = DaoChang.State != (int)DaoChangActivityState.Fight || enemy == null || self == null ? -1 : DaoChang.ReleaseChallengeCount <= 0 ? -2 : 0;
            var ack = new DaoChangPVPFightResultVerifyAck { Result = result, ChallengeNumLeft = DaoChang.ReleaseChallengeCount,
                SuperBuffEndTime = DaoChang.SuperBuffEndTime, SuperBuffOpen = DaoChang.SuperBuffEndTime > DateTime.Now.Ticks };
            if (result != 0)
            {
                yield return ack;
                yield break;
            }
            int level = _state.DaoChangLevels.TryGetValue(enemy.UserId, out level) ? level : 1;
            ack.FightInfo = NewFight(NpcTeam(enemy.CardIdList, level));
            ack.DropInfo = new ProPVPFightDropInfo();
            bool won = Team0Wins(ack.FightInfo);
            ProDaoChangPlayerRankInfo winner = won ? self : enemy, loser = won ? enemy : self;
            winner.WinCount++;
            winner.Score += 2;
            loser.FailCount++;
            players.Sort((a, b) => b.Score.CompareTo(a.Score));
            DaoChang.ReleaseChallengeCount--;
            DaoChang.ChallengeCount++;
            ack.ChallengeNumLeft = DaoChang.ReleaseChallengeCount;
            ack.PlayerList.AddRange(players);
            yield return ack;
            yield return Record(PVPFightType.MonthCheng, ack.FightInfo, enemy.Name, level, won, 0);
        }

        /// <summary>
        /// More fights for gold once none are left: -3 while fights remain, -1 past the day's
        /// purchases, -2 short of gold.
        /// </summary>
        private IEnumerable<object> Answer(DaoChangChallengeCountPurchaseReq req)
        {
            int result = DaoChang.ReleaseChallengeCount != 0 ? -3
                : DaoChang.ChallengeCountPurchaseCount >= Const(ConfigableConstId.DaoChangChallengeCountRefreshMax) ? -1
                : !PayGold(Const(ConfigableConstId.DaoChangChallengeCountRefreshExpense)) ? -2 : 0;
            if (result == 0)
            {
                DaoChang.ChallengeCountPurchaseCount++;
                DaoChang.ReleaseChallengeCount = Math.Min(Const(ConfigableConstId.DaoChangDefaultChallengeNum),
                    DaoChang.ReleaseChallengeCount + Const(ConfigableConstId.DAOCHANG_BUY_CHALLENGE_COUNT_REWARD));
            }
            if (result == 0)
            {
                yield return Money();
            }
            yield return new DaoChangChallengeCountPurchaseAck { Result = result, ChallengeCountPurchaseCount = DaoChang.ChallengeCountPurchaseCount };
        }
    }
}
