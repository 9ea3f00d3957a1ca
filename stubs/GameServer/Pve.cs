// Stand-in for the game server: the PVE chapters (InstanceInfoAck is the player's progress): a level's
// fight and its result, the star boxes, sweeps and the refresh of a level's challenges.
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>The level whose fight the player started and has not yet reported.</summary>
        private int _pveStartedLevel;

        /// <summary>
        /// The kept levels of a chapter's difficulty (1 easy, 2 hard, 3 hell) and their table list;
        /// null for an instance or difficulty the player or the tables lack.
        /// </summary>
        private List<ProPveInstanceLevelInfo> PveLevels(int instanceId, uint difficulty, out ProPveInstanceInfo chapter, out ConfPveLevelListInfo list)
        {
            chapter = _state.Get<InstanceInfoAck>().Chapters.Find(c => c.InstanceId == instanceId);
            ConfPveInstanceInfo conf = Data.GetPveInstanceInfo(instanceId);
            list = null;
            if (chapter == null || conf == null || difficulty < 1 || difficulty > conf.InstanceDifficultList.Count)
            {
                return null;
            }
            list = Data.GetPveLevelListInfo(conf.InstanceDifficultList[(int)difficulty - 1]);
            return difficulty == 1 ? chapter.EasyLevelInfo : difficulty == 2 ? chapter.HardLevelInfo : chapter.HellLevelInfo;
        }

        /// <summary>The kept level of that chapter, difficulty and level id, or null.</summary>
        private ProPveInstanceLevelInfo PveLevel(int instanceId, uint difficulty, int levelId, out List<ProPveInstanceLevelInfo> levels, out int index)
        {
            ProPveInstanceInfo chapter;
            ConfPveLevelListInfo list;
            levels = PveLevels(instanceId, difficulty, out chapter, out list);
            index = list == null ? -1 : list.SortLevelList.IndexOf(levelId);
            return levels == null || index < 0 || index >= levels.Count ? null : levels[index];
        }

        /// <summary>What a won fight or a sweep of the level gives: each of its drops, one of each.</summary>
        private static List<ProDropItemInfo> PveLevelDrops(int levelId)
        {
            ConfPveLevelInfo level = Data.GetPveLevelInfo(levelId);
            var drops = new List<ProDropItemInfo>();
            level.ItemDropList.ForEach(d => drops.Add(new ProDropItemInfo { Type = (int)d.Type, Id = d.Id, Num = 1 }));
            level.BossItemDropList.ForEach(d => drops.Add(new ProDropItemInfo { Type = (int)d.Type, Id = d.Id, Num = 1 }));
            return drops;
        }

        private IEnumerable<object> Answer(PVECommonFightStartReq req)
        {
            _pveStartedLevel = req.LevelId;
            yield return new PVECommonFightStartAck();
        }

        /// <summary>
        /// The result of the started level: a won fight earns three stars, completes the level, opens
        /// the next one and gives the level's drops; a lost one earns nothing. -1 for a level that
        /// is not the one started or that is locked.
        /// </summary>
        private IEnumerable<object> Answer(PVECommonFightResultVerifyReq req)
        {
            List<ProPveInstanceLevelInfo> levels;
            int index;
            ProPveInstanceLevelInfo level = PveLevel(req.PveInstanceId, req.InstanceDifficulty, req.PveLevelId, out levels, out index);
            if (level == null || level.IsLock || req.PveLevelId != _pveStartedLevel || req.SimCtx == null)
            {
                return new object[] { new PVECommonFightResultVerifyAck { Result = -1 } };
            }
            _pveStartedLevel = 0;
            var ack = new PVECommonFightResultVerifyAck { DropInfo = new ProPveFightDropInfo() };
            var replies = new List<object> { ack };
            if (req.SimCtx.Result != ProSimBattleResultType.Team0Win)
            {
                return replies;
            }
            ack.StarNum = 3;
            level.IsCompleted = true;
            level.StarNum = Math.Max(level.StarNum, ack.StarNum);
            level.CompletedCountToday++;
            UnlockAfter(req.PveInstanceId, req.InstanceDifficulty, levels, index);
            ack.DropInfo.ItemDrop.AddRange(PveLevelDrops(req.PveLevelId));
            replies.AddRange(Give(ack.DropInfo.ItemDrop));
            return replies;
        }

        /// <summary>
        /// Opens the level after the one won; the last easy level opens the next chapter, and all
        /// easy stars open the first hard level.
        /// </summary>
        private void UnlockAfter(int instanceId, uint difficulty, List<ProPveInstanceLevelInfo> levels, int index)
        {
            if (index + 1 < levels.Count)
            {
                levels[index + 1].IsLock = false;
            }
            else if (difficulty == 1)
            {
                foreach (KeyValuePair<int, ConfPveInstanceInfo> next in Data.GetPveInstanceInfoMap())
                {
                    ProPveInstanceInfo chapter = _state.Get<InstanceInfoAck>().Chapters.Find(c => c.InstanceId == next.Key);
                    if (next.Value.UnlockInstanceId == instanceId && chapter != null && chapter.EasyLevelInfo.Count > 0)
                    {
                        chapter.IsLock = false;
                        chapter.EasyLevelInfo[0].IsLock = false;
                    }
                }
            }
            ProPveInstanceInfo self = _state.Get<InstanceInfoAck>().Chapters.Find(c => c.InstanceId == instanceId);
            if (difficulty == 1 && self.HardLevelInfo.Count > 0 && levels.TrueForAll(l => l.StarNum == 3))
            {
                self.HardLevelInfo[0].IsLock = false;
            }
        }

        /// <summary>A star box whose stars the difficulty has reached, once; -1 otherwise.</summary>
        private IEnumerable<object> Answer(InstanceChestRewardReq req)
        {
            ProPveInstanceInfo chapter;
            ConfPveLevelListInfo list;
            List<ProPveInstanceLevelInfo> levels = PveLevels(req.InstanceId, req.InstanceDifficulty, out chapter, out list);
            if (levels == null || req.StarBonusIndex >= list.Reward.Count)
            {
                return new object[] { new InstanceChestRewardAck { Result = -1 } };
            }
            uint bit = 1u << (int)req.StarBonusIndex;
            uint taken = req.InstanceDifficulty == 1 ? chapter.EasyLevelStarBonusTaken : req.InstanceDifficulty == 2 ? chapter.HardLevelStarBonusTaken : chapter.HellLevelStarBonusTaken;
            long stars = 0;
            levels.ForEach(l => stars += l.StarNum);
            PveLevelListInfoReward reward = list.Reward[(int)req.StarBonusIndex];
            ConfStaticBox box = Data.GetStaticBoxInfo(reward.BoxId);
            if ((taken & bit) != 0 || stars < reward.StarNum || box == null)
            {
                return new object[] { new InstanceChestRewardAck { Result = -1 } };
            }
            taken |= bit;
            if (req.InstanceDifficulty == 1)
            {
                chapter.EasyLevelStarBonusTaken = taken;
            }
            else if (req.InstanceDifficulty == 2)
            {
                chapter.HardLevelStarBonusTaken = taken;
            }
            else
            {
                chapter.HellLevelStarBonusTaken = taken;
            }
            var replies = new List<object> { new InstanceChestRewardAck() };
            replies.AddRange(Give(box.Content.ConvertAll(c => new ProDropItemInfo { Type = (int)c.Type, Id = c.Id, Num = c.Num })));
            return replies;
        }

        /// <summary>Sweeps a level of three stars as often as its challenges left allow; -1 otherwise.</summary>
        private IEnumerable<object> Answer(InstanceSweepReq req)
        {
            List<ProPveInstanceLevelInfo> levels;
            int index;
            ProPveInstanceLevelInfo level = PveLevel(req.InstanceId, req.InstanceDifficulty, req.LevelId, out levels, out index);
            if (level == null || level.StarNum < 3 || req.SweepCount == 0
                || level.CompletedCountToday + req.SweepCount > Data.GetPveLevelInfo(req.LevelId).MaxChallengeCount)
            {
                return new object[] { new InstanceSeepAck { Result = -1 } };
            }
            level.CompletedCountToday += req.SweepCount;
            var replies = new List<object> { new InstanceSeepAck { CompletedCountToday = level.CompletedCountToday } };
            for (int i = 0; i < req.SweepCount; i++)
            {
                replies.AddRange(Give(PveLevelDrops(req.LevelId)));
            }
            return replies;
        }

        /// <summary>
        /// Gives a level its day's challenges again for the gold the VIP level asks; -1 when the
        /// refreshes are used or the gold is short.
        /// </summary>
        private IEnumerable<object> Answer(InstanceChallengeRefreshReq req)
        {
            List<ProPveInstanceLevelInfo> levels;
            int index;
            ProPveInstanceLevelInfo level = PveLevel(req.InstanceId, req.InstanceDifficulty, req.LevelId, out levels, out index);
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            if (level == null || vip == null || level.RefreshCountToday >= vip.InstanceChallengeRefreshCount
                || !PayGold(vip.InstanceChallengeRefreshCost[Math.Min((int)level.RefreshCountToday, vip.InstanceChallengeRefreshCost.Count - 1)]))
            {
                return new object[] { new InstanceChallengeRefreshAck { Result = -1 } };
            }
            level.RefreshCountToday++;
            level.CompletedCountToday = 0;
            return new object[] { Money(), new InstanceChallengeRefreshAck { ChallengeNumSupply = level.RefreshCountToday } };
        }
    }
}
