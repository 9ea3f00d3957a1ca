/*
 * Client-side model of PVE instances and their progress. A ClientPveInstanceInfo is built from a
 * config entry and holds up to three difficulty tiers (easy, hard, hell), taken in order from the
 * config's difficulty list. Each tier holds its levels in config sort order, and each
 * ClientPveLevelInfo holds that level's lock, completion, star and daily-count state. Building the
 * objects only reads config, so every level starts locked and uncompleted with zero stars.
 * UpdateByProtocolData must then pass server data down from instance to tier to level, which fills
 * that state and the star-box states. The two guild classes hold raw server records alongside a
 * lock flag and a progress value.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientPveInstanceInfo
    {
        public bool IsLock { get; set; }
        /// <summary>
        /// Adds up StarNumCurr over DifficultList, so only tiers that the config provided are
        /// counted.
        /// </summary>
        public uint TotalStarNumCurr
        {
            get
            {
                uint total = 0;
                foreach (var ClientPveInstanceDifficultInfo in DifficultList)
                {
                    total += (uint)ClientPveInstanceDifficultInfo.StarNumCurr;
                }
                return total;
            }
        }
        /// <summary>
        /// Requires the easy tier to exist, because it is read without a null check. Hard and hell
        /// count as 0 when absent. For example, an easy tier of 10 levels plus a hard tier of 10
        /// levels gives 30 + 30 = 60.
        /// </summary>
        public uint TotalStarNumMax
        {
            get { return (uint)(DifficultEasyInfo.StarNumMax + (DifficultHardInfo == null ? 0 : DifficultHardInfo.StarNumMax) + (DifficultHellInfo == null ? 0 : DifficultHellInfo.StarNumMax)); }
        }
        public string PicturePath { get { return ConfPveInstanceInfo.Picture; } }
        public string LockPicturePath { get { return ConfPveInstanceInfo.LockPicture; } }
        public string InstanceName { get { return ConfPveInstanceInfo.Name; } }
        public List<ClientPveInstanceDifficultInfo> DifficultList = new List<ClientPveInstanceDifficultInfo>();
        /// <summary>
        /// Matches the enum member names as plain strings. Any other string, or a tier that the
        /// config did not provide, returns null.
        /// </summary>
        public ClientPveInstanceDifficultInfo GetDifficultInfo(string difficult)
        {
            switch (difficult)
            {
                case "InstanceDifficultType_Easy": return DifficultEasyInfo;
                case "InstanceDifficultType_Hard": return DifficultHardInfo;
                case "InstanceDifficultType_Hell": return DifficultHellInfo;
                default:
                    return null;
            }
        }

        public ClientPveInstanceDifficultInfo DifficultEasyInfo { get; private set; }
        public ClientPveInstanceDifficultInfo DifficultHardInfo { get; private set; }
        public ClientPveInstanceDifficultInfo DifficultHellInfo { get; private set; }

        /// <summary>
        /// Tiers are assigned by position: entry 0 is easy, 1 is hard and 2 is hell. Entries after
        /// the third are ignored. DifficultList is built in the same order and so holds between 0
        /// and 3 tiers.
        /// </summary>
        public ClientPveInstanceInfo(ConfPveInstanceInfo confInfo)
        {
            ConfPveInstanceInfo = confInfo;
            if(ConfPveInstanceInfo.InstanceDifficultList.Count >= 1)
            {
                DifficultEasyInfo = new ClientPveInstanceDifficultInfo(ConfPveInstanceInfo.InstanceDifficultList[0], InstanceDifficultType.InstanceDifficultType_Easy);
                DifficultList.Add(DifficultEasyInfo);
            }
            if(ConfPveInstanceInfo.InstanceDifficultList.Count >= 2)
            {
                DifficultHardInfo = new ClientPveInstanceDifficultInfo(ConfPveInstanceInfo.InstanceDifficultList[1], InstanceDifficultType.InstanceDifficultType_Hard);
                DifficultList.Add(DifficultHardInfo);
            }
            if (ConfPveInstanceInfo.InstanceDifficultList.Count >= 3)
            {
                DifficultHellInfo = new ClientPveInstanceDifficultInfo(ConfPveInstanceInfo.InstanceDifficultList[2], InstanceDifficultType.InstanceDifficultType_Hell);
                DifficultList.Add(DifficultHellInfo);
            }
        }

        /// <summary>
        /// Each tier gets its own level list and star-bonus bitset from the record. Server data for
        /// a tier the config did not provide is dropped.
        /// </summary>
        public void UpdateByProtocolData(ProPveInstanceInfo proInfo)
        {
            IsLock = proInfo.IsLock;
            if(DifficultEasyInfo != null)
            {
                DifficultEasyInfo.UpdateByProtocolData(proInfo.EasyLevelInfo, proInfo.EasyLevelStarBonusTaken);
            }

            if (DifficultHardInfo != null)
            {
                DifficultHardInfo.UpdateByProtocolData(proInfo.HardLevelInfo, proInfo.HardLevelStarBonusTaken);
            }

            if (DifficultHellInfo != null)
            {
                DifficultHellInfo.UpdateByProtocolData(proInfo.HellLevelInfo, proInfo.HellLevelStarBonusTaken);
            }
        }

        public ConfPveInstanceInfo ConfPveInstanceInfo { get; private set; }
        public int InstanceId { get { return ConfPveInstanceInfo.InstanceId; } }
        /// <summary>
        /// Looks only at the easy tier and requires it to exist. The result is true when every easy
        /// level is completed, and also true when the easy tier has no levels.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                foreach (ClientPveLevelInfo levelInfo in DifficultEasyInfo.LevelList)
                {
                    if (!levelInfo.IsCompleted)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Stricter than IsCompleted, because each easy level must also be unlocked. It returns
        /// false instead of failing when there is no easy tier.
        /// </summary>
        public bool IsDifficultTypePassThrough()
        {
            if (DifficultEasyInfo != null)
            {
                foreach (ClientPveLevelInfo levelInfo in DifficultEasyInfo.LevelList)
                {
                    if (levelInfo.IsLock || !levelInfo.IsCompleted)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
     
        //获取关卡波数总数
        public static int GetMaxRunByLevelId(int lvId)
        {
            // Follows level config to battle config to the number of wave ids. The result is 0 if
            // either lookup returns null or the wave list is null.
            ConfPveLevelInfo levelConf = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(lvId);
            if (levelConf != null)
            {
                ConfBattleInfo battleConf = LogicDataHelper.ConfigDataLoader.GetBattleInfo(levelConf.BattleId);
                if (battleConf != null && battleConf.WaveIdList != null)
                { 
                    return battleConf.WaveIdList.Count;
                }
                    
            }
            return 0;
        }
    }

    /// <summary>
    /// One difficulty tier of an instance: its ordered levels and the claim state of its star
    /// reward boxes.
    /// </summary>
    public class ClientPveInstanceDifficultInfo
    {
        public InstanceDifficultType diffcultType { get; private set; }
        public ConfPveLevelListInfo ConfPveLevelListInfo { get; private set; }

        public int StarNumCurr
        {
            get
            {
                var total = 0u;
                foreach (var ClientPveLevelInfo in LevelList)
                {
                    total += ClientPveLevelInfo.StarNum;
                }
                return (int)total;
            }
             
        }
        /// <summary>
        /// Allows three stars per level, so 8 levels give 24.
        /// </summary>
        public int StarNumMax { get { return ConfPveLevelListInfo.SortLevelList.Count * 3; } }

        /// <summary>
        /// Follows the order of SortLevelList. UpdateByProtocolData pairs server entries with this
        /// list by index, not by level id.
        /// </summary>
        public List<ClientPveLevelInfo> LevelList;

        /// <summary>
        /// One entry per reward box. 0 means the tier's stars are below the threshold, 1 means the
        /// threshold is reached and the box is unclaimed, and 2 means the box is taken. It is sized
        /// for three boxes, and UpdateByProtocolData writes the entry at each configured reward's
        /// index.
        /// </summary>
        public List<byte> boxState = new List<byte>() { 0, 0, 0 };

        /// <summary>
        /// Loads the level-list config and creates one locked ClientPveLevelInfo per id in
        /// SortLevelList.
        /// </summary>
        public ClientPveInstanceDifficultInfo(int levelListId, InstanceDifficultType instanceDiffcultType)
        {
            LevelList = new List<ClientPveLevelInfo>();
            ConfPveLevelListInfo = LogicDataHelper.ConfigDataLoader.GetPveLevelListInfo(levelListId);
            for (int i = 0; i < ConfPveLevelListInfo.SortLevelList.Count; i++)
            {
                ConfPveLevelInfo levelConf = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(ConfPveLevelListInfo.SortLevelList[i]);
                ClientPveLevelInfo clientLevelInfo = new ClientPveLevelInfo(levelConf);
                LevelList.Add(clientLevelInfo);
            }
            diffcultType = instanceDiffcultType;
        }

        /// <summary>
        /// Levels are updated first, so the box states below are computed from the new star counts.
        /// Server and client levels are paired up to the shorter list's length, and any extras on
        /// either side are ignored.
        /// </summary>
        internal void UpdateByProtocolData(List<ProPveInstanceLevelInfo> proLevelList,uint starBonusTakenBitSet)
        {
            for (int i = 0; i < proLevelList.Count && i < LevelList.Count; ++i)
            {
                LevelList[i].UpdateByProtocolData(proLevelList[i]);
            }
            // Bit i of the set, counting from the lowest bit, marks reward i as taken. For
            // example, with bitset 0b01, thresholds 9 and 18 and 12 current stars, box 0 becomes 2
            // (taken), and box 1 becomes 0 because its bit is clear and 12 < 18.
            for (int i = 0; i < ConfPveLevelListInfo.Reward.Count; ++i)
            {
                var taken = (starBonusTakenBitSet & 0x1u);
                if (taken == 1)
                {
                    boxState[i] = 2;
                }
                else
                {
                    // StarNumCurr sums all levels again on each read.
                    if (StarNumCurr >= ConfPveLevelListInfo.Reward[i].StarNum)
                    {
                        boxState[i] = 1;
                    }
                    else
                    {
                        boxState[i] = 0;
                    }
                }
                starBonusTakenBitSet >>= 1;
            }
        }

        /// <summary>
        /// Walks the levels in order and stops at the first locked one, then returns the id of the
        /// last unlocked level before it. Unlocked levels after a locked one are never reached.
        /// When the first level is locked, that level's id is returned. LevelList must not be
        /// empty, because index 0 is read first.
        /// </summary>
        public int GetLastUnlockedLevel()
        {
            ClientPveLevelInfo info = LevelList[0];
            foreach (var kvp in LevelList)
            {
                if (!kvp.IsLock)
                {
                    info = kvp;
                }
                else
                {
                    break;
                }
            }
            return info.LevelId;
        }

        /// <summary>
        /// Linear search that returns the first level with a matching id, or null.
        /// </summary>
        public ClientPveLevelInfo GetLevelById(int levelId)
        {
            foreach (ClientPveLevelInfo clientLevelInfo in LevelList)
            {
                if (clientLevelInfo.LevelId == levelId)
                {
                    return clientLevelInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the position in LevelList, or -1 when no level has that id.
        /// </summary>
        public int GetLevelIndex(int levelId)
        {
            for (int i=0;i<LevelList.Count;i++)
            {
                if(LevelList[i].LevelId == levelId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null both for the last level and for an id that is not in the list.
        /// </summary>
        public ClientPveLevelInfo GetNextLevelById(int levelId)
        {
            for (int i = 0; i < LevelList.Count; i++)
            {
                if (LevelList[i].LevelId == levelId && LevelList.Count>i+1)
                {
                    return LevelList[i+1];
                }
            }
            return null;
        }


    }

    /// <summary>
    /// One level. It starts locked and uncompleted with zero stars and counts until
    /// UpdateByProtocolData supplies server state.
    /// </summary>
    public class ClientPveLevelInfo
    {
        public int LevelId { get { return ConfPveLevelInfo.LevelId; } }
        public bool IsLock { get; set; }
        public bool IsCompleted { get; set; }
        public uint StarNum { get; set; }
        public uint CompletedCountToday { get; set; }
        public uint MaxChallengeCount { get { return ConfPveLevelInfo.MaxChallengeCount; } }
        public uint RefreshCountToday { get; set; }
        public ConfPveLevelInfo ConfPveLevelInfo { get; private set; }
        public bool IsEssenceLevel { get { return ConfPveLevelInfo.IsEssence; } }
        
        public string LevelName { get { return ConfPveLevelInfo.Name; } }
        public List<KeyValuePair<ItemType, int>> BossbonusItemList = new List<KeyValuePair<ItemType, int>>();
        public ClientPveLevelInfo(ConfPveLevelInfo confInfo)
        {
            ConfPveLevelInfo = confInfo;
            IsLock = true;
            IsCompleted = false;
            // Keeps only boss drops that have a valid type and a nonzero id, in config order.
            foreach (PveLevelInfoBossItemDropList item in confInfo.BossItemDropList)
            {
                if (item.Type != ItemType.ItemType_INVAILD && item.Id != 0)
                {
                    BossbonusItemList.Add(new KeyValuePair<ItemType, int>(item.Type, item.Id));
                }
            }
        }

        /// <summary>
        /// Overwrites all five server-driven fields. Config-derived values are left unchanged.
        /// </summary>
        internal void UpdateByProtocolData(ProPveInstanceLevelInfo proLevelInfo)
        {
            IsLock = proLevelInfo.IsLock;
            IsCompleted = proLevelInfo.IsCompleted;
            StarNum = proLevelInfo.StarNum;
            CompletedCountToday = proLevelInfo.CompletedCountToday;
            RefreshCountToday = proLevelInfo.RefreshCountToday;
        }
    }

    /// <summary>
    /// Wraps a server guild-instance record. progress and isLock keep their defaults unless
    /// something assigns them.
    /// </summary>
    public class ClientGuildInstanceInfo
    {
        public ProGuildInstanceInfo mProGuildInstanceInfo;
        public float progress = 0;
        public bool isLock = true;
        public ClientGuildInstanceInfo(ProGuildInstanceInfo proGuildInstanceInfo)
        {
            this.mProGuildInstanceInfo = proGuildInstanceInfo;
        }
    }

    public class ClientGuildInstanceLevelInfo
    {
        public ProGuildInstanceInfo ownerProGuildInstanceInfo;
        public ProGuildInstanceLevelInfo mProGuildInstanceLevelInfo;
        public ConfPveLevelInfo mConfPveLevelInfo;
        public bool isLock = true;
        /// <summary>
        /// Only the level config is loaded here. The owner and level records are not set by the
        /// constructor.
        /// </summary>
        public ClientGuildInstanceLevelInfo(int instanceLevelID)
        {
            mConfPveLevelInfo = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(instanceLevelID);
        }
    }
}
