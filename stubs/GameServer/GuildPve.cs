// Stand-in for the game server: the guild instances (job 13). The kept GuildInstanceInfoAck is the guild's
// instances: status (0 guild level too low, 1 to open, 2 opened), challenges, progress per level and the
// pass rewards once every level is cleared. A won fight clears its level (the client reports who won; a
// fight's progress figures are its level's) and its damage is the level's monster HP.
// GuildInstanceDamageRankListAck keeps each member's damage; each level's first kill is kept while the
// server runs.
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private const int FullProgress = 10000;
        private const int GuildInstanceChallenges = 3;

        /// <summary>The fight started and not yet ended: instance id and level id.</summary>
        private KeyValuePair<int, int>? _guildFight;
        /// <summary>The drops the last guild fight's result offers to choose from.</summary>
        private readonly List<ProDropItemInfo> _dropChoice = new List<ProDropItemInfo>();
        private readonly Dictionary<int, GuildInstanceLevelRankListAck> _levelRanks = new Dictionary<int, GuildInstanceLevelRankListAck>();

        private ProGuildInstanceInfo GuildInstance(int instanceId)
        {
            return InGuild ? _state.Get<GuildInstanceInfoAck>().Chapters.Find(c => c.InstanceId == instanceId) : null;
        }

        private static List<int> GuildLevels(int instanceId)
        {
            ConfPveInstanceInfo conf = Data.GetPveInstanceInfo(instanceId);
            ConfGuildInstanceLevelListInfo levels = conf == null ? null : Data.GetGuildInstanceLevelListInfo(conf.GuildInstanceLevelListId);
            return levels == null ? new List<int>() : levels.SortLevelList;
        }

        /// <summary>The HP of every monster of the level's waves at the level's monster level.</summary>
        private static int LevelMonsterHP(ConfPveLevelInfo level)
        {
            int hp = 0;
            foreach (int waveId in Data.GetBattleInfo(level.BattleId).WaveIdList)
            {
                foreach (int waveMonsterId in Data.GetBattleWaveInfo(waveId).WaveMonsterIdList)
                {
                    ConfMonsterInfo monster = Data.GetMonsterInfo(Data.GetBattleWaveMonsterInfo(waveMonsterId).MonsterId);
                    ConfPropertiesGrowsTemplate grows = Data.GetPropertiesGrowsTemplate(monster.PropertiesGrowsTemplateId);
                    hp += monster.InitPropertiesHP + (grows == null ? 0 : grows.PropertiesHPGrows * (level.MonsterLevel - 1));
                }
            }
            return hp;
        }

        /// <summary>
        /// The CEO or a VP opens an instance for the guild's tokens, which starts it over: -1 too few
        /// tokens, -2 the guild's level too low, -3 no such instance or no right to open it.
        /// </summary>
        private IEnumerable<object> Answer(GuildInstanceOpenReq req)
        {
            ProGuildInstanceInfo instance = GuildInstance(req.InstanceId);
            ConfPveInstanceInfo conf = Data.GetPveInstanceInfo(req.InstanceId);
            int result = instance == null || Me.TitleId == (int)GuildTitle.Staff ? -3
                : Guilds.DetailInfo.Level < conf.UnlockInstanceGuildLevel ? -2
                : Guilds.DetailInfo.TotalGIToken < conf.UnlockInstanceNeedGIToken ? -1 : 0;
            if (result == 0)
            {
                Guilds.DetailInfo.TotalGIToken -= conf.UnlockInstanceNeedGIToken;
                instance.Status = 2;
                instance.ProgressPercent = 0;
                instance.ChallengeCountLeft = GuildInstanceChallenges;
                instance.QuickyPassTime = DateTime.Now.AddDays(2).Ticks;
                instance.InstancePassTime = DateTime.MaxValue.Ticks;
                instance.PassRewardList.Clear();
                instance.LevelInfo.Clear();
                instance.LevelInfo.AddRange(GuildLevels(req.InstanceId).Select(id => new ProGuildInstanceLevelInfo { LevelId = id }));
                _state.Get<GuildEventAck>().EventList.Add(new ProGuildEventInfo
                {
                    EventType = (int)GuildEvent.GuildEvent_InstanceOpen,
                    OperatorName = Info.Name,
                    OperatorTitle = Me.TitleId,
                    InsId = req.InstanceId,
                    Time = DateTime.Now.Ticks,
                });
            }
            yield return new GuildInstanceOpenAck { Result = result, InstanceId = req.InstanceId };
        }

        /// <summary>
        /// -2 no challenges left, -3 the level already cleared, -4 the instance not opened or the
        /// level not yet reached.
        /// </summary>
        private IEnumerable<object> Answer(PVEGuildInstanceFightStartReq req)
        {
            ProGuildInstanceInfo instance = GuildInstance(req.GuildInstanceId);
            int index = instance == null ? -1 : instance.LevelInfo.FindIndex(l => l.LevelId == req.LevelId);
            int result = instance == null || instance.Status != 2 || index < 0 || (index > 0 && instance.LevelInfo[index - 1].ProgressPercent < FullProgress) ? -4
                : instance.LevelInfo[index].ProgressPercent >= FullProgress ? -3
                : instance.ChallengeCountLeft <= 0 ? -2 : 0;
            var ack = new PVEGuildInstanceFightStartAck { Result = result };
            if (result == 0)
            {
                instance.ChallengeCountLeft--;
                _guildFight = new KeyValuePair<int, int>(req.GuildInstanceId, req.LevelId);
                ack.FightStatus = string.Empty;
                ack.ChallengerLeftTime = Const(ConfigableConstId.GUILD_BATTLE_SECONDS);
            }
            yield return ack;
        }

        /// <summary>
        /// Ends the fight started last. A win clears the level: the damage is the level's monster
        /// HP, the first kill and the level's drops are the player's, and the last level passes the
        /// instance, whose three pass rewards to choose from are its levels' drops. A fight not started, or ended already, gets the client's
        /// "committed" code.
        /// </summary>
        private IEnumerable<object> Answer(PVEGuildInstanceFightResultVerifyReq req)
        {
            bool started = _guildFight.HasValue && _guildFight.Value.Key == req.GuildInstanceId && _guildFight.Value.Value == req.LevelId;
            var ack = new PVEGuildInstanceFightResultVerifyAck { Result = started ? 0 : (int)ResultStatusCode.RST_PVE_GUILD_INSTANCE_FIGHT_RESULT_COMMITTED, GuildInstanceLevelId = req.LevelId };
            if (!started)
            {
                yield return ack;
                yield break;
            }
            _guildFight = null;
            ProGuildInstanceInfo instance = GuildInstance(req.GuildInstanceId);
            ProGuildInstanceLevelInfo level = instance.LevelInfo.Find(l => l.LevelId == req.LevelId);
            ConfPveLevelInfo conf = Data.GetPveLevelInfo(req.LevelId);
            _dropChoice.Clear();
            var replies = new List<object>();
            if (req.SimCtx != null && req.SimCtx.Result == ProSimBattleResultType.Team0Win)
            {
                ack.DamageValue = LevelMonsterHP(conf);
                ack.ProcessAdd = FullProgress - level.ProgressPercent;
                level.ProgressPercent = FullProgress;
                level.CurrentRun = Data.GetBattleInfo(conf.BattleId).WaveIdList.Count;
                instance.ProgressPercent = instance.LevelInfo.Sum(l => l.ProgressPercent) / instance.LevelInfo.Count;
                ack.GameMoney = conf.MonsterLevel * 100;
                ack.ItemDrop.AddRange(conf.ItemDropList.Select(d => new ProDropItemInfo { Type = (int)d.Type, Id = d.Id, Num = 1 }));
                _dropChoice.AddRange(conf.BossItemDropList.Select(d => new ProDropItemInfo { Type = (int)d.Type, Id = d.Id, Num = 1 }));
                _dropChoice.AddRange(conf.ItemDropList.Select(d => new ProDropItemInfo { Type = (int)d.Type, Id = d.Id, Num = 2 }));
                ack.ChooseDropInfo.AddRange(_dropChoice);
                GuildInstanceLevelRankListAck rank = LevelRank(req.LevelId);
                if (string.IsNullOrEmpty(rank.FirstPassPlayerName))
                {
                    ProBattleSlotInfo leader = _state.Get<CardBattleTeamInfoAck>().Cards.FirstOrDefault();
                    rank.FirstPassPlayerName = Info.Name;
                    rank.FirstPassPlayerLevel = Info.Level;
                    rank.FirstPassPlayerCardId = leader == null ? 0 : leader.Card.Card.CardId;
                    rank.FirstPassGuildName = Guilds.BriefList.Where(g => g.GuildId == Guilds.GuildId).Select(g => g.GuildName).FirstOrDefault();
                    rank.FirstPassTime = DateTime.Now.Ticks;
                    rank.LevelRankList.Add(new ProGuildInstanceLevelRankInfo { Rank = 1, Name = Info.Name, GuildName = rank.FirstPassGuildName, DamageValue = ack.DamageValue.ToString() });
                    ack.FirstPassReward = conf.MonsterLevel * 50;
                }
                if (instance.ProgressPercent >= FullProgress)
                {
                    instance.InstancePassTime = DateTime.Now.Ticks;
                    ack.PassReward = conf.MonsterLevel * 100;
                    List<ConfPveLevelInfo> levels = instance.LevelInfo.Select(l => Data.GetPveLevelInfo(l.LevelId)).ToList();
                    instance.PassRewardList.AddRange(levels.SelectMany(l => l.BossItemDropList).Select(d => new ProDropItemInfo { Type = (int)d.Type, Id = d.Id, Num = 1 })
                        .Concat(levels.SelectMany(l => l.ItemDropList).Select(d => new ProDropItemInfo { Type = (int)d.Type, Id = d.Id, Num = 5 })).Take(3));
                }
                replies = Give(ack.ItemDrop.Concat(new[] { new ProDropItemInfo { Type = (int)ItemType.GAMEMONEY, Num = (uint)(ack.GameMoney + ack.FirstPassReward + ack.PassReward) } }));
            }
            ack.LevelCurrentRun = level.CurrentRun;
            ack.ProcessCurrent = level.ProgressPercent;
            List<ProGuildInstanceDamageRankInfo> damages = _state.Get<GuildInstanceDamageRankListAck>().DamageRankList;
            ProGuildInstanceDamageRankInfo mine = damages.Find(d => d.Name == Info.Name);
            if (mine == null)
            {
                damages.Add(mine = new ProGuildInstanceDamageRankInfo { Name = Info.Name, TitleId = Me.TitleId, DamageValue = "0" });
            }
            mine.DamageValue = (int.Parse(mine.DamageValue) + ack.DamageValue).ToString();
            yield return ack;
            foreach (object reply in replies)
            {
                yield return reply;
            }
        }

        private GuildInstanceLevelRankListAck LevelRank(int levelId)
        {
            GuildInstanceLevelRankListAck rank;
            if (!_levelRanks.TryGetValue(levelId, out rank))
            {
                _levelRanks[levelId] = rank = new GuildInstanceLevelRankListAck();
            }
            return rank;
        }

        /// <summary>The card turned over on a fight's result: the offered drop at that index, once.</summary>
        private IEnumerable<object> Answer(PVPFightChooseDropItemReq req)
        {
            if (req.Index < 0 || req.Index >= _dropChoice.Count)
            {
                yield break;
            }
            ProDropItemInfo chosen = _dropChoice[req.Index];
            _dropChoice.Clear();
            foreach (object reply in Give(new[] { chosen }))
            {
                yield return reply;
            }
        }

        /// <summary>One of a passed instance's rewards: -1 none left to choose, -2 no such instance or index.</summary>
        private IEnumerable<object> Answer(GuildInstancePassRewardChooseReq req)
        {
            ProGuildInstanceInfo instance = GuildInstance(req.InstanceId);
            int result = instance == null || req.Index < 0 ? -2 : instance.PassRewardList.Count == 0 ? -1 : req.Index >= instance.PassRewardList.Count ? -2 : 0;
            var replies = new List<object>();
            if (result == 0)
            {
                replies = Give(new[] { instance.PassRewardList[req.Index] });
                instance.PassRewardList.Clear();
            }
            yield return new GuildInstancePassRewardChooseAck { Result = result };
            foreach (object reply in replies)
            {
                yield return reply;
            }
        }

        /// <summary>The guild's members by the damage they did in the guild's instances.</summary>
        private IEnumerable<object> Answer(GuildInstanceDamageRankListReq req)
        {
            var ack = new GuildInstanceDamageRankListAck();
            int rank = 1;
            foreach (ProGuildInstanceDamageRankInfo damage in _state.Get<GuildInstanceDamageRankListAck>().DamageRankList.OrderByDescending(d => int.Parse(d.DamageValue)))
            {
                ack.DamageRankList.Add(new ProGuildInstanceDamageRankInfo { Rank = rank++, Name = damage.Name, TitleId = damage.TitleId, DamageValue = damage.DamageValue });
            }
            yield return ack;
        }

        private IEnumerable<object> Answer(GuildInstanceLevelRankListReq req)
        {
            yield return LevelRank(req.LevelId);
        }
    }
}
