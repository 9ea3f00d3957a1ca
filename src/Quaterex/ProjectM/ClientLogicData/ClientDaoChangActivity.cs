/*
 * Holds the client's view of the DaoChang activity: the current and next activity configs, the
 * phase, ranking lists, team data and challenge counters, all filled in by outside code through
 * the setters. The timing methods add the configured application, fight and settlement day counts
 * to CurrentActivityStartTime, and use DaoChangInfoAckTime as the server clock for daily fight
 * hours. Reward methods resolve configured items through PlayerContext into display records, and
 * per-grade rank rewards are cached per activity id. Self and opponent lookups search PlayerList,
 * whose order is treated as the ranking, and opponents are picked round-robin from TeamUserIdList
 * by ChallengeCount.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.ClientLogicData
{
    using ConfDaoChangRewardGradeInfo = List<KeyValuePair<int, List<ClientDaoChangActivity.DaoChangRewardItemInfo>>>;

    public class ClientDaoChangActivity
    {
        /// <summary>
        /// Starts in the Finish state with no activity configs and empty lists. Start times begin
        /// at DateTime.MinValue, and the super buff end and challenge recovery times begin at
        /// DateTime.MaxValue.
        /// </summary>
        public ClientDaoChangActivity()
        {
            CurrentActivityInfo = null;
            NextActivityInfo = null;
            State = DaoChangActivityState.Finish;
            NextActivityStartTime = DateTime.MinValue;
            CurrentActivityStartTime = DateTime.MinValue;
            ApplicationFinished = false;
            PlayerList = new List<ProDaoChangPlayerRankInfo>();
            SuperBuffEndTime = DateTime.MaxValue;
            ReleaseChallengeCount = 0;
            ChallengeCountPurchaseCount = 0;
            ChallengeCountRecoverTime = DateTime.MaxValue;
            DiamondRankList = new List<ProDaoChangPlayerRankInfo>();
            SilverRankList = new List<ProDaoChangPlayerRankInfo>();
            GoldRankList = new List<ProDaoChangPlayerRankInfo>();
            GroupId = 0;
            GradeId = 0;
            TeamIndex = 0;
            TeamUserIdList = new List<string>();
        }

        /// <summary>
        /// Picks the end of the current phase by State. Start ends at CurrentActivityStartTime,
        /// Apply ends after ApplicationPeriodDays, and Settlement ends after the application, fight
        /// and settlement days added together. Fight and Rest use an hour of the ack day, which is
        /// built as text and then parsed. Any other state returns DateTime.MinValue.
        /// </summary>
        public DateTime GetCurrentStateEndTime()
        {
            DateTime serverTime = DaoChangInfoAckTime;
            DateTime endTime = DateTime.MinValue;
            switch (State)
            {
                case DaoChangActivityState.Start:
                    endTime = CurrentActivityStartTime;
                    break;
                case DaoChangActivityState.Apply:
                    endTime = CurrentActivityStartTime.AddDays(_activityTimeConfig.ApplicationPeriodDays);
                    break;
                case DaoChangActivityState.Fight:
                    // Fight ends at FightEndTime o'clock on the ack day, with no roll to the next
                    // day.
                    endTime = DateTime.Parse(string.Format("{0}/{1}/{2} {3}:00:00", serverTime.Year.ToString(), serverTime.Month.ToString(),
                        serverTime.Day.ToString(), _activityTimeConfig.FightEndTime.ToString()));
                    break;
                case DaoChangActivityState.Rest:
                    endTime = DateTime.Parse(string.Format("{0}/{1}/{2} {3}:00:00", serverTime.Year.ToString(), serverTime.Month.ToString(),
                        serverTime.Day.ToString(), _activityTimeConfig.FightStartTime.ToString()));
                    // Rest counts down to the next fight start hour. For example, with the ack
                    // time at 22:00 and FightStartTime 20, today's 20:00 has already passed, so
                    // the end moves to 20:00 the next day.
                    if (endTime < serverTime)
                        endTime = endTime.AddDays(1);
                    break;
                case DaoChangActivityState.Settlement:
                    endTime = CurrentActivityStartTime.AddDays(_activityTimeConfig.ApplicationPeriodDays)
                        .AddDays(_activityTimeConfig.FightPeriodDays)
                        .AddDays(_activityTimeConfig.SettlementPeriodDays);
                    break;
                default:
                    break;
            }

            return endTime;
        }

        /// <summary>
        /// Settlement begins once both the application and fight periods have elapsed. With 2 and 5
        /// configured days, that is seven days after CurrentActivityStartTime.
        /// </summary>
        public DateTime GetCurrentActivitySettlementStartTime()
        {
            return CurrentActivityStartTime.AddDays(_activityTimeConfig.ApplicationPeriodDays)
                .AddDays(_activityTimeConfig.FightPeriodDays);
        }

        /// <summary>
        /// Builds display records for CurrentActivityInfo.RewardInfo with ItemNum left at 0. An
        /// item that PlayerContext cannot resolve becomes an Unknown placeholder, so the result has
        /// one entry per configured reward, in the same order.
        /// </summary>
        public List<DaoChangRewardItemInfo> GetCurrentActivityReward()
        {
            List<DaoChangRewardItemInfo> list = new List<DaoChangRewardItemInfo>();

            foreach (DaoChangActivityInfoRewardInfo info in CurrentActivityInfo.RewardInfo)
            {
                string iconPath;
                string itemName;
                bool isFragment = false;
                if(PlayerContext.GetDetailFromItemIdAndType(info.Type, info.Id, out iconPath, out itemName, ref isFragment))
                {
                    list.Add(new DaoChangRewardItemInfo
                    {
                        ItemId = info.Id,
                        ItemName = itemName,
                        ItemNum = 0,
                        ItemType = info.Type,
                        IconPath = iconPath,
                        IsFragment = isFragment
                    });
                }
                else
                {
                    list.Add(new DaoChangRewardItemInfo
                    {
                        ItemId = 0,
                        ItemName = string.Empty,
                        ItemNum = 0,
                        ItemType = ItemType.Unknown,
                        IconPath = string.Empty,
                        IsFragment = false
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// A team with score 0 gets an empty list. Otherwise the grade's rank table is searched for
        /// the key equal to the team's 1-based rank. When no entry matches, Find yields a default
        /// pair and the method returns null.
        /// </summary>
        public List<DaoChangRewardItemInfo> GetCurrentActivityRewardWithFightResult()
        {
            ProDaoChangPlayerRankInfo info = GetSelfTeamItemInfo();
            if (info.Score == 0)
            {
                return new List<DaoChangRewardItemInfo>();
            }

            var rewardList = GetCurrentActivityGradeRewardDetailInfo(GradeId);
            return rewardList.Find(elem => (elem.Key == GetSelfTeamRank())).Value;
        }

        /// <summary>
        /// Returns, for one grade, a list of (rank, items) pairs with ranks numbered from 1.
        /// Results are cached by grade id. The whole cache is cleared when
        /// CurrentActivityInfo.ActiveId changes, so it only holds entries for one activity at a
        /// time.
        /// </summary>
        public ConfDaoChangRewardGradeInfo GetCurrentActivityGradeRewardDetailInfo(int gradeId)
        {
            ConfDaoChangRewardGradeInfo retVal;
            if(_currentActivityIdForRewardCache == CurrentActivityInfo.ActiveId && _gradeRewardCache.TryGetValue(gradeId, out retVal))
                return retVal;
            
            retVal = new ConfDaoChangRewardGradeInfo();
            if (_currentActivityIdForRewardCache != CurrentActivityInfo.ActiveId)
            {
                _currentActivityIdForRewardCache = CurrentActivityInfo.ActiveId;
                _gradeRewardCache.Clear();
            }

            // The shared activity rewards are built once per call and reused for every rank; only
            // their counts change from rank to rank.
            var finalRewardInfo = GetCurrentActivityFinalReward();
            var group = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfo(gradeId);
            for (int rank = 0; rank < group.RankRewardDataList.Count; rank++)
            {
                var rankEndReward = new List<DaoChangRewardItemInfo>();
                // Each position in the group's RankRewardDataList names a reward detail record.
                // Its Content holds the rank-specific items, and its RefContent holds the counts
                // for the shared rewards.
                var reward = LogicDataHelper.ConfigDataLoader.GetDaoChangRewardDetailData(group.RankRewardDataList[rank]);
                foreach (DaoChangRewardDetailDataContent contentInfo in reward.Content)
                {
                    string iconPath;
                    string itemName;
                    bool isFragment = false;
                    if(PlayerContext.GetDetailFromItemIdAndType(contentInfo.Type, contentInfo.Id, out iconPath, out itemName, ref isFragment))
                    {
                        rankEndReward.Add(new DaoChangRewardItemInfo
                        {
                            ItemId = contentInfo.Id,
                            ItemName = itemName,
                            ItemNum = (int)contentInfo.Num,
                            ItemType = contentInfo.Type,
                            IconPath = iconPath,
                            IsFragment = isFragment
                        });
                    }
                    else
                    {
                        // An unresolved item gets count 0 here, which drops it in the nonzero
                        // filter below.
                        rankEndReward.Add(new DaoChangRewardItemInfo
                        {
                            ItemId = 0,
                            ItemName = string.Empty,
                            ItemNum = 0,
                            ItemType = ItemType.Unknown,
                            IconPath = string.Empty,
                            IsFragment = false
                        });
                    }
                }

                // RefContent is read by the same index as the shared reward list, which holds one
                // entry per RefRewardInfo item, so RefContent needs at least that many entries.
                for (int index = 0; index < finalRewardInfo.Count; index++)
                {
                    var rewardInfo = finalRewardInfo[index];
                    rewardInfo.ItemNum = (int)reward.RefContent[index];
                }

                var finalRankList = new List<DaoChangRewardItemInfo>();
                // Copies are taken because the shared records are overwritten with the next rank's
                // counts on the next pass. Shared rewards with count 0 for this rank are left out.
                foreach (var rewardInfo in finalRewardInfo)
                {
                    if (rewardInfo.ItemNum != 0)
                    {
                        finalRankList.Add(new DaoChangRewardItemInfo
                        {
                            IconPath = rewardInfo.IconPath,
                            IsFragment = rewardInfo.IsFragment,
                            ItemId = rewardInfo.ItemId,
                            ItemNum = rewardInfo.ItemNum,
                            ItemName = rewardInfo.ItemName,
                            ItemType = rewardInfo.ItemType
                        });
                    }
                }

                // Rank-specific items follow the shared ones, again keeping only nonzero counts.
                // For example, shared rewards A and B with RefContent {100, 0}, plus one Content
                // item C with count 2, give [A×100, C×2].
                finalRankList.AddRange(rankEndReward.FindAll(elem => (elem.ItemNum != 0)));
                retVal.Add(new KeyValuePair<int, List<DaoChangRewardItemInfo>>(rank + 1, finalRankList));
            }

            _gradeRewardCache.Add(gradeId, retVal);
            return retVal;
        }

        /// <summary>
        /// Formats the fight window as start and end dates joined by the localized
        /// GameActivityUI_To string. The fight starts after ApplicationPeriodDays and ends
        /// FightPeriodDays later. Date parts are not zero-padded, so month 3 prints as 3.
        /// </summary>
        public string GetFightAndRestStateLastTime()
        {
            var fightStartTime = CurrentActivityStartTime.AddDays(_activityTimeConfig.ApplicationPeriodDays);
            var fightEndTime = fightStartTime.AddDays(_activityTimeConfig.FightPeriodDays);
            var fightStartTimeStr = string.Format("{0}-{1}-{2}", fightStartTime.Year.ToString(), fightStartTime.Month.ToString(), fightStartTime.Day.ToString());
            var fightEndTimeStr = string.Format("{0}-{1}-{2}", fightEndTime.Year.ToString(), fightEndTime.Month.ToString(), fightEndTime.Day.ToString());
            return fightStartTimeStr + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_To").Value + fightEndTimeStr;
        }

        /// <summary>
        /// Uses the same format for the application window, which runs from
        /// CurrentActivityStartTime for ApplicationPeriodDays.
        /// </summary>
        public string GetApplyStateLastTime()
        {
            var applyStartTime = CurrentActivityStartTime;
            var applyEndTime = applyStartTime.AddDays(_activityTimeConfig.ApplicationPeriodDays);
            var applyStartTimeStr = string.Format("{0}-{1}-{2}", applyStartTime.Year.ToString(), applyStartTime.Month.ToString(), applyStartTime.Day.ToString());
            var applyEndTimeStr = string.Format("{0}-{1}-{2}", applyEndTime.Year.ToString(), applyEndTime.Month.ToString(), applyEndTime.Day.ToString());
            return applyStartTimeStr + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_To").Value + applyEndTimeStr;
        }

        /// <summary>
        /// Returns the icons of every card in the player's clientCardInfoList, in list order.
        /// </summary>
        public List<string> GetSelfCardIconPathes()
        {
            List<string> retVal = new List<string>();
            foreach(var card in GameClient.instance.playerContext.clientCardInfoList)
            {
                retVal.Add(card.confCardPictureInfo.IconRes);
            }
            return retVal;
        }

        /// <summary>
        /// Returns icons for the card ids stored in the player's own rank entry. A card or picture
        /// missing from config yields null in that slot, so positions still match CardIdList.
        /// </summary>
        public List<string> GetSelfBattleTeamCardIconPathes()
        {
            List<string> retVal = new List<string>();
            ProDaoChangPlayerRankInfo info = GetSelfTeamItemInfo();
            foreach (var cardId in info.CardIdList)
            {
                var cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(cardId);
                if (cardInfo == null)
                {
                    retVal.Add(null);
                    continue;
                }

                var picInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId);
                if (picInfo == null)
                {
                    retVal.Add(null);
                    continue;
                }

                retVal.Add(picInfo.IconRes);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the local battle team list rather than the card ids in the rank entry.
        /// </summary>
        public List<string> GetSelfCurrentTeamCardIconPathes()
        {
            List<string> retVal = new List<string>();
            foreach (var card in GameClient.instance.playerContext.battleTeamCardList)
            {
                retVal.Add(card.confCardPictureInfo.IconRes);
            }
            return retVal;
        }

        /// <summary>
        /// Checks a team against the current activity's card limits, using the local battle team
        /// when no list is passed. The first ConstDefine.BattleTeamFightingCount cards are fighters
        /// and are checked against the Fight limits; the rest are checked against the Reinforcement
        /// limits. It returns false at the first card that breaks a limit.
        /// </summary>
        public bool CheckApplicationCondition(List<ConfCardInfo> cardList = null)
        {
            if (cardList == null)
            {
                cardList = new List<ConfCardInfo>();
                GameClient.instance.playerContext.battleTeamCardList.ForEach(elem => cardList.Add(elem.ConfCardInfo));
            }

            bool retVal = true;
            var professionSet = new HashSet<ProfessionType>();
            var playerContext = GameClient.instance.playerContext;
            for (int i = 0; i < cardList.Count; i++)
            {
                var card = cardList[i];
                if (i < ConstDefine.BattleTeamFightingCount)
                {
                    // An empty sub-star or profession list means no limit. A sex limit of 0, or a
                    // card sex of 0, always passes.
                    retVal = CurrentActivityInfo.FightCardSubStarLimited.Count == 0 || CurrentActivityInfo.FightCardSubStarLimited.Exists(elem => elem == card.SubStar);
                    if (!retVal)
                        return false;

                    retVal = CurrentActivityInfo.FightCardProfessionLimited.Count == 0 || CurrentActivityInfo.FightCardProfessionLimited.Exists(elem => elem == (int)card.ProfessionType);
                    if (!retVal)
                        return false;

                    retVal = CurrentActivityInfo.FightCardSexLimited == 0 || card.CharacterSex == 0 || CurrentActivityInfo.FightCardSexLimited == card.CharacterSex;
                    if (!retVal)
                        return false;

                    professionSet.Add(card.ProfessionType);
                }
                else
                {
                    retVal = CurrentActivityInfo.ReinforcementCardSubStarLimited.Count == 0 || CurrentActivityInfo.ReinforcementCardSubStarLimited.Exists(elem => elem == card.SubStar);
                    if (!retVal)
                        return false;

                    retVal = CurrentActivityInfo.ReinforcementCardProfessionLimited.Count == 0 || CurrentActivityInfo.ReinforcementCardProfessionLimited.Exists(elem => elem == (int)card.ProfessionType);
                    if (!retVal)
                        return false; 
                    retVal = CurrentActivityInfo.ReinforcementCardSexLimited == 0 || card.CharacterSex == 0 || CurrentActivityInfo.ReinforcementCardSexLimited == card.CharacterSex;
                    if (!retVal)
                        return false;

                    professionSet.Add(card.ProfessionType);
                }
            }

            // The distinct-profession count covers fighters and reinforcements together. When the
            // limit is nonzero, the count must equal it exactly: with limit 3, professions A, A,
            // B, C pass and A, A, B fail. An empty team passes only when the limit is 0.
            return CurrentActivityInfo.FightCardProfessionNumLimited == 0 || CurrentActivityInfo.FightCardProfessionNumLimited == professionSet.Count;
        }

        /// <summary>
        /// The opponent is chosen round-robin: with 4 ids in TeamUserIdList and ChallengeCount 5,
        /// index 5 % 4 = 1 is used. It returns null if that id is not in PlayerList, and an empty
        /// TeamUserIdList makes the modulo throw.
        /// </summary>
        public ProDaoChangPlayerRankInfo GetNextEnemyInfo()
        {
            var enemyUserId = TeamUserIdList[ChallengeCount % TeamUserIdList.Count];
            var retInfo = PlayerList.Find( elem => (elem.UserId == enemyUserId));

            return retInfo;
        }

        /// <summary>
        /// Maps a player's card ids to icon paths, with null for an unknown card id so the slots
        /// stay aligned.
        /// </summary>
        public List<string> GetPlayerBattleTeamIconPathes(ProDaoChangPlayerRankInfo playerInfo)
        {
            List<int> cardList = playerInfo.CardIdList;
            List<string> resultList = new List<string>();
            foreach (var cardId in cardList)
            {
                var cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(cardId);
                if (cardInfo != null)
                {
                    var picInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId);
                    resultList.Add(picInfo.IconRes);
                }
                else
                {
                    resultList.Add(null);
                }
            }
            return resultList;
        }

        public List<string> GetNextEnemyBattleTeamIconPathes()
        {
            return GetPlayerBattleTeamIconPathes(GetNextEnemyInfo());
        }

        /// <summary>
        /// The player's own entry is matched by Name against playerContext.bjName, not by UserId.
        /// </summary>
        public ProDaoChangPlayerRankInfo GetSelfTeamItemInfo()
        {
            return PlayerList.Find( elem => (elem.Name == GameClient.instance.playerContext.bjName));
        }

        /// <summary>
        /// Returns 1 for promotion, -1 for demotion and 0 for staying in the grade. Ranks up to
        /// RiseRankPlayerNum rise, and ranks above team size minus ReduceRankPlayerNum fall. For
        /// example, with a team size of 10 and ReduceRankPlayerNum 3, ranks 8 to 10 fall.
        /// </summary>
        public int GetSelfTeamRankChangeState()
        {
            int curRank = GetSelfTeamRank();
            var curGradeInfo = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfo(GradeId);
            int playerNum = ClientConstDefine.DaoChangTeamPlayerNum;
            int retVal = 0;
            if (curRank <= curGradeInfo.RiseRankPlayerNum)
            {
                retVal = 1;
            }
            else if(curRank > (playerNum - curGradeInfo.ReduceRankPlayerNum))
            {
                retVal = -1;
            }
            else
            {
                retVal = 0;
            }

            ProDaoChangPlayerRankInfo info = GetSelfTeamItemInfo();
            // A team without score keeps a demotion but loses a promotion.
            if (info.Score == 0)
            {
                retVal = retVal == 1 ? 0 : retVal;
            }

            return retVal;
        }

        /// <summary>
        /// PlayerList order is taken as the ranking. The result is 1-based, and 0 when the player's
        /// name is not found.
        /// </summary>
        public int GetSelfTeamRank()
        {
            int retVal = PlayerList.FindIndex(elem => (elem.Name == GameClient.instance.playerContext.bjName));
            return retVal + 1;
        }

        /// <summary>
        /// Makes the same round-robin pick as GetNextEnemyInfo and returns it as a 1-based rank, or
        /// 0 if the id is absent.
        /// </summary>
        public int GetNextEnemyTeamRank()
        {
            var enemyUserId = TeamUserIdList[ChallengeCount % TeamUserIdList.Count];
            int retVal = PlayerList.FindIndex(elem => (elem.UserId == enemyUserId));
            return retVal + 1;
        }

        /// <summary>
        /// Hour and minute are zero-padded to two digits while year, month and day are not. For
        /// example, hour 9 and minute 5 print as 09:05, while month 7 prints as 7.
        /// </summary>
        public string GetNextActivityStartTimeInfo()
        {
            return string.Format("{0}-{1}-{2} {3:00}:{4:00}",
                NextActivityStartTime.Year,
                NextActivityStartTime.Month,
                NextActivityStartTime.Day,
                NextActivityStartTime.Hour,
                NextActivityStartTime.Minute);
        }

        /// <summary>
        /// Reports the super buff effect only once. A set NeedShowSuperBuffEffect is cleared on
        /// read, so a second call returns false until outside code sets it again.
        /// </summary>
        public bool HasSuperBuffState()
        {
            if (NeedShowSuperBuffEffect)
            {
                NeedShowSuperBuffEffect = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds records for RefRewardInfo with count 0. An unresolved item gets an Unknown
        /// placeholder, so the list stays index-aligned with each reward detail's RefContent.
        /// </summary>
        private List<DaoChangRewardItemInfo> GetCurrentActivityFinalReward()
        {
            var list = new List<DaoChangRewardItemInfo>();

            foreach (DaoChangActivityInfoRefRewardInfo info in CurrentActivityInfo.RefRewardInfo)
            {
                string iconPath;
                string itemName;
                bool isFragment = false;
                if(PlayerContext.GetDetailFromItemIdAndType(info.Type, info.Id, out iconPath, out itemName, ref isFragment))
                {
                    list.Add(new DaoChangRewardItemInfo
                    {
                        ItemId = info.Id,
                        ItemName = itemName,
                        ItemNum = 0,
                        ItemType = info.Type,
                        IconPath = iconPath,
                        IsFragment = isFragment
                    });
                }
                else
                {
                    list.Add(new DaoChangRewardItemInfo
                    {
                        ItemId = 0,
                        ItemName = string.Empty,
                        ItemNum = 0,
                        ItemType = ItemType.Unknown,
                        IconPath = string.Empty,
                        IsFragment = false
                    });
                }
            }

            return list;
        }

        public ConfDaoChangActivityInfo CurrentActivityInfo { get; set; }

        public ConfDaoChangActivityInfo NextActivityInfo { get; set; }

        /// <summary>
        /// Looked up from config on every access, using the current GradeId.
        /// </summary>
        public ConfDaoChangActivityGroupInfo CurrentActivityGroupInfo { get { return LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfo(GradeId); } }

        public DaoChangActivityState State { get; set; }

        public DateTime NextActivityStartTime { get; set; }

        public DateTime CurrentActivityStartTime { get; set; }

        public bool ApplicationFinished { get; set; }

        public List<ProDaoChangPlayerRankInfo> PlayerList { get; set; }

        public DateTime SuperBuffEndTime { get; set; }

        public bool NeedShowSuperBuffEffect { get; set; }

        public int ReleaseChallengeCount { get; set; }

        /// <summary>
        /// Loaded lazily from the DaoChangDefaultChallengeNum constant. The value 0 marks "not
        /// loaded", so a configured 0 is fetched again on every read.
        /// </summary>
        public int MaxChallengeCount {
            get
            {
                if (_maxChallengeCount == 0)
                {
                    _maxChallengeCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.DaoChangDefaultChallengeNum).Value;
                }
                return _maxChallengeCount;
            }
        }

        public int ChallengeCount { get; set; }

        public int ChallengeCountPurchaseCount { get; set; }

        public DateTime ChallengeCountRecoverTime { get; set; }

        public List<ProDaoChangPlayerRankInfo> DiamondRankList { get; set; }

        public List<ProDaoChangPlayerRankInfo> GoldRankList { get; set; }

        public List<ProDaoChangPlayerRankInfo> SilverRankList { get; set; }

        public int GroupId { get; set; }

        public int GradeId { get; set; }

        public int TeamIndex { get; set; }

        public List<string> TeamUserIdList { get; set; }

        /// <summary>
        /// Serves as the server clock for the daily fight and rest hours in GetCurrentStateEndTime.
        /// </summary>
        public DateTime DaoChangInfoAckTime { get; set; }

        private int _maxChallengeCount = 0;
        /// <summary>
        /// Loaded in the field initializer, so the config loader must be ready before an instance
        /// is created.
        /// </summary>
        private ConfDaoChangActivityTimeInfo _activityTimeConfig = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityTimeInfo();
        
        /// <summary>
        /// Activity id that the grade reward cache belongs to. It is compared with
        /// CurrentActivityInfo.ActiveId to clear old entries.
        /// </summary>
        private int _currentActivityIdForRewardCache = 0;
        private Dictionary<int, ConfDaoChangRewardGradeInfo> _gradeRewardCache = new Dictionary<int, ConfDaoChangRewardGradeInfo>();
        /// <summary>
        /// Display record for one reward item. Unresolved items use ItemType.Unknown with an empty
        /// name and icon and ItemNum 0.
        /// </summary>
        public class DaoChangRewardItemInfo
        {
            public int ItemId { get; set; }

            public ItemType ItemType { get; set; }
            
            public string ItemName { get; set; }

            public int ItemNum { get; set; }

            public bool IsFragment { get; set; }

            public string IconPath { get; set; }
        }
    }
}
