/*
 * Declares battle, instance, arena, adventure, DaoChang, Juxianzhuang, PVP record and
 * treasure-hunt messages as protobuf-net contracts, laid out like the activity messages: a CMD
 * constant on each top-level message, fixed ProtoMember tags per property, and get-only repeated
 * lists created with the object. Most commands pair an Ack with the Req one number above it; a few
 * stand alone, such as InstanceInfoAck, PVPDemoFightStartReq and the two PVP notifies. The four
 * PVE fight-result verify requests each send a level id, a random seed and a ProPveBattleSimCtx,
 * while the arena, DaoChang and replay acks return a ProPVPFightInfo with both teams and a seed.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    /// <summary>
    /// InstanceInfo arrives empty rather than null when no active instances are sent.
    /// </summary>
    [ProtoContract]
    public class ActiveInstanceInfoAck
    {
        public const int CMD = 1011;
        [ProtoMember(1)] public List<ProActiveInstanceInfo> InstanceInfo { get; } = new List<ProActiveInstanceInfo>();
    }
    [ProtoContract]
    public class ActiveInstanceInfoReq
    {
        public const int CMD = 1012;
    }
    [ProtoContract]
    public class ActiveInstanceSweepAck
    {
        public const int CMD = 1013;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// ChallengeNumLeft is the only state the sweep ack returns besides Result.
        /// </summary>
        [ProtoMember(2)] public int ChallengeNumLeft { get; set; }
    }
    [ProtoContract]
    public class ActiveInstanceSweepReq
    {
        public const int CMD = 1014;
        [ProtoMember(1)] public int PveInstanceId { get; set; }
        [ProtoMember(2)] public int PveLevelId { get; set; }
    }
    /// <summary>
    /// Several later adventure acks repeat some of these fields under their own tag numbers: State
    /// is tag 20 here, tag 7 in AdventureGetRewardAck, tag 6 in AdventureHonourExchangeAck and tag
    /// 5 in AdventureRoadListAck, so each message must be read with its own class.
    /// </summary>
    [ProtoContract]
    public class AdventrueInfoAck
    {
        public const int CMD = 1017;
        /// <summary>
        /// BonusTaken is a long here and in AdventureBonusBoxAck, where it is tag 2.
        /// </summary>
        [ProtoMember(1)] public long BonusTaken { get; set; }
        [ProtoMember(2)] public int CurrentEvent { get; set; }
        [ProtoMember(3)] public int CurrentLevel { get; set; }
        [ProtoMember(4)] public List<int> EventTypeList { get; } = new List<int>();
        [ProtoMember(5)] public int FightHonour { get; set; }
        [ProtoMember(6)] public int FightStar { get; set; }
        [ProtoMember(7)] public int Honour { get; set; }
        [ProtoMember(8)] public List<int> HonourBufList { get; } = new List<int>();
        [ProtoMember(9)] public List<int> HonourExchangeBufList { get; } = new List<int>();
        [ProtoMember(10)] public int PveDifficulty { get; set; }
        [ProtoMember(11)] public List<int> PveExtraBuf { get; } = new List<int>();
        [ProtoMember(12)] public int PveLevelId { get; set; }
        [ProtoMember(13)] public int PveMonsterLevel { get; set; }
        [ProtoMember(14)] public int RebornCountLeftNum { get; set; }
        [ProtoMember(15)] public int RefreshCountLeftNum { get; set; }
        [ProtoMember(16)] public int RewardBufId { get; set; }
        [ProtoMember(17)] public int RewardHonour { get; set; }
        [ProtoMember(18)] public List<ProDropItemInfo> RewardItemList { get; } = new List<ProDropItemInfo>();
        [ProtoMember(19)] public List<int> RoadTypeList { get; } = new List<int>();
        [ProtoMember(20)] public int State { get; set; }
    }
    [ProtoContract]
    public class AdventrueInfoReq
    {
        public const int CMD = 1018;
    }
    [ProtoContract]
    public class AdventureBonusBoxAck
    {
        public const int CMD = 1019;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public long BonusTaken { get; set; }
    }
    [ProtoContract]
    public class AdventureBonusBoxReq
    {
        public const int CMD = 1020;
        [ProtoMember(1)] public int LevelId { get; set; }
    }
    [ProtoContract]
    public class AdventureGetRewardAck
    {
        public const int CMD = 1021;
        /// <summary>
        /// With no Result field, the arrival of this ack is the only signal it gives.
        /// </summary>
        [ProtoMember(1)] public int CurrentEvent { get; set; }
        [ProtoMember(2)] public int CurrentLevel { get; set; }
        [ProtoMember(3)] public int Honour { get; set; }
        [ProtoMember(4)] public List<int> HonourExchangeBufList { get; } = new List<int>();
        [ProtoMember(5)] public int RewardBufId { get; set; }
        [ProtoMember(6)] public List<ProDropItemInfo> RewardItemList { get; } = new List<ProDropItemInfo>();
        [ProtoMember(7)] public int State { get; set; }
    }
    [ProtoContract]
    public class AdventureGetRewardReq
    {
        public const int CMD = 1022;
    }
    [ProtoContract]
    public class AdventureHonourExchangeAck
    {
        public const int CMD = 1023;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<int> EventTypeList { get; } = new List<int>();
        [ProtoMember(3)] public int Honour { get; set; }
        [ProtoMember(4)] public List<int> HonourBufList { get; } = new List<int>();
        [ProtoMember(5)] public List<int> RoadTypeList { get; } = new List<int>();
        [ProtoMember(6)] public int State { get; set; }
    }
    [ProtoContract]
    public class AdventureHonourExchangeReq
    {
        public const int CMD = 1024;
        /// <summary>
        /// Index is the only field, so an index of 0 and an unset field decode alike.
        /// </summary>
        [ProtoMember(1)] public int Index { get; set; }
    }
    [ProtoContract]
    public class AdventurePVEFightResultVerifyAck
    {
        public const int CMD = 1025;
        [ProtoMember(1)] public int CurrentEvent { get; set; }
        /// <summary>
        /// DropInfo and the other nested messages stay null when the server omits them, while the
        /// int fields read as 0.
        /// </summary>
        [ProtoMember(2)] public ProPveFightDropInfo DropInfo { get; set; }
        [ProtoMember(3)] public int FightHonour { get; set; }
        [ProtoMember(4)] public int RewardHonour { get; set; }
        /// <summary>
        /// StarNum is an int here but a uint in PVECommonFightResultVerifyAck, so code that handles
        /// both needs a conversion.
        /// </summary>
        [ProtoMember(5)] public int StarNum { get; set; }
        [ProtoMember(6)] public int State { get; set; }
    }
    [ProtoContract]
    public class AdventurePVEFightResultVerifyReq
    {
        public const int CMD = 1026;
        [ProtoMember(1)] public int PveLevelId { get; set; }
        /// <summary>
        /// RandomSeed and SimCtx appear together in all four PVE result-verify requests here:
        /// adventure, Juxianzhuang, active and common.
        /// </summary>
        [ProtoMember(2)] public int RandomSeed { get; set; }
        [ProtoMember(3)] public ProPveBattleSimCtx SimCtx { get; set; }
    }
    [ProtoContract]
    public class AdventureRefreshAck
    {
        public const int CMD = 1027;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// RefreshCountLeftNum matches the AdventrueInfoAck field of the same name, which is tag 15
        /// there and tag 2 here.
        /// </summary>
        [ProtoMember(2)] public int RefreshCountLeftNum { get; set; }
    }
    [ProtoContract]
    public class AdventureRefreshReq
    {
        public const int CMD = 1028;
    }
    [ProtoContract]
    public class AdventureRoadChoooseAck
    {
        public const int CMD = 1029;
        [ProtoMember(1)] public int CurrentEvent { get; set; }
        /// <summary>
        /// NeedFight appears only in this ack among the adventure messages.
        /// </summary>
        [ProtoMember(2)] public bool NeedFight { get; set; }
        [ProtoMember(3)] public int PveDifficulty { get; set; }
        [ProtoMember(4)] public List<int> PveExtraBuf { get; } = new List<int>();
        [ProtoMember(5)] public int PveLevelId { get; set; }
        [ProtoMember(6)] public int PveMonsterLevel { get; set; }
        [ProtoMember(7)] public int State { get; set; }
    }
    [ProtoContract]
    public class AdventureRoadChoooseReq
    {
        public const int CMD = 1030;
        [ProtoMember(1)] public int RoadIndex { get; set; }
    }
    [ProtoContract]
    public class AdventureRoadListAck
    {
        public const int CMD = 1031;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<int> EventTypeList { get; } = new List<int>();
        [ProtoMember(3)] public int RebornCountLeftNum { get; set; }
        [ProtoMember(4)] public List<int> RoadTypeList { get; } = new List<int>();
        [ProtoMember(5)] public int State { get; set; }
    }
    [ProtoContract]
    public class AdventureRoadListReq
    {
        public const int CMD = 1032;
    }
    [ProtoContract]
    public class ArenaChallengeNumRefreshAck
    {
        public const int CMD = 1033;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// ChallengeNumSupply is an int here but a uint in InstanceChallengeRefreshAck, so shared
        /// handling needs a conversion.
        /// </summary>
        [ProtoMember(2)] public int ChallengeNumSupply { get; set; }
    }
    [ProtoContract]
    public class ArenaChallengeNumRefreshReq
    {
        public const int CMD = 1034;
    }
    [ProtoContract]
    public class ArenaInfoAck
    {
        public const int CMD = 1035;
        [ProtoMember(1)] public int ChallengeNumLeft { get; set; }
        [ProtoMember(2)] public int ChallengeNumSupply { get; set; }
        [ProtoMember(3)] public int CurrentRank { get; set; }
        /// <summary>
        /// Each ProArenaPlayerInfo entry carries its own Rank beside the player's CurrentRank.
        /// </summary>
        [ProtoMember(4)] public List<ProArenaPlayerInfo> PlayerList { get; } = new List<ProArenaPlayerInfo>();
    }
    [ProtoContract]
    public class ArenaInfoReq
    {
        public const int CMD = 1036;
    }
    [ProtoContract]
    public class ArenaPVPFightAck
    {
        public const int CMD = 1037;
        [ProtoMember(1)] public int ChallengeNumLeft { get; set; }
        [ProtoMember(2)] public int HighestRankAward { get; set; }
        [ProtoMember(3)] public int NewRank { get; set; }
        [ProtoMember(4)] public int OldHighestRank { get; set; }
        [ProtoMember(5)] public int OldRank { get; set; }
        /// <summary>
        /// Result is tag 6 here, after the rank fields, while most acks that carry a Result put it
        /// at tag 1.
        /// </summary>
        [ProtoMember(6)] public int Result { get; set; }
        [ProtoMember(7)] public ProPVPFightInfo FightInfo { get; set; }
        [ProtoMember(8)] public ProPVPFightDropInfo DropInfo { get; set; }
    }
    [ProtoContract]
    public class ArenaPVPFightReq
    {
        public const int CMD = 1038;
        /// <summary>
        /// The opponent is named by a string user id and an int rank sent together.
        /// </summary>
        [ProtoMember(1)] public string PlayerUserId { get; set; }
        [ProtoMember(2)] public int Rank { get; set; }
    }
    [ProtoContract]
    public class ArenaTopRankAck
    {
        /// <summary>
        /// ArenaTopRankAck declares no ProtoMember, so protobuf-net skips any fields it receives
        /// when decoding it.
        /// </summary>
        public const int CMD = 1039;
    }
    [ProtoContract]
    public class ArenaTopRankReq
    {
        public const int CMD = 1040;
    }
    [ProtoContract]
    public class DaoChangApplicationAck
    {
        public const int CMD = 1091;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class DaoChangApplicationReq
    {
        public const int CMD = 1092;
    }
    [ProtoContract]
    public class DaoChangChallengeCountPurchaseAck
    {
        public const int CMD = 1093;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ChallengeCountPurchaseCount { get; set; }
    }
    [ProtoContract]
    public class DaoChangChallengeCountPurchaseReq
    {
        public const int CMD = 1094;
    }
    [ProtoContract]
    public class DaoChangInfoAck
    {
        public const int CMD = 1095;
        [ProtoMember(1)] public bool ApplicationFinished { get; set; }
        [ProtoMember(2)] public int ChallengeCount { get; set; }
        [ProtoMember(3)] public int ChallengeCountPurchaseCount { get; set; }
        /// <summary>
        /// The time fields here, ChallengeCountRecoverTime, CurrentActivityStartTime,
        /// NextActivityStartTime and SuperBuffEndTime, are all long.
        /// </summary>
        [ProtoMember(4)] public long ChallengeCountRecoverTime { get; set; }
        [ProtoMember(5)] public int CurrentActivityId { get; set; }
        [ProtoMember(6)] public long CurrentActivityStartTime { get; set; }
        /// <summary>
        /// Tags 1 to 19 follow the alphabetical order of the property names, which puts the
        /// diamond, gold, player and silver lists at 7, 8, 13 and 15; a new field should take tag
        /// 20 or above rather than renumbering, which would break decoding on the other side.
        /// </summary>
        [ProtoMember(7)] public List<ProDaoChangPlayerRankInfo> DiamondRankList { get; } = new List<ProDaoChangPlayerRankInfo>();
        [ProtoMember(8)] public List<ProDaoChangPlayerRankInfo> GoldRankList { get; } = new List<ProDaoChangPlayerRankInfo>();
        [ProtoMember(9)] public int GradeId { get; set; }
        [ProtoMember(10)] public int GroupId { get; set; }
        [ProtoMember(11)] public int NextActivityId { get; set; }
        [ProtoMember(12)] public long NextActivityStartTime { get; set; }
        [ProtoMember(13)] public List<ProDaoChangPlayerRankInfo> PlayerList { get; } = new List<ProDaoChangPlayerRankInfo>();
        [ProtoMember(14)] public int ReleaseChallengeCount { get; set; }
        [ProtoMember(15)] public List<ProDaoChangPlayerRankInfo> SilverRankList { get; } = new List<ProDaoChangPlayerRankInfo>();
        [ProtoMember(16)] public int State { get; set; }
        [ProtoMember(17)] public long SuperBuffEndTime { get; set; }
        [ProtoMember(18)] public int TeamIndex { get; set; }
        /// <summary>
        /// TeamUserIdList holds strings, the same type as ProDaoChangPlayerRankInfo.UserId and
        /// DaoChangPVPFightResultVerifyReq.UserId.
        /// </summary>
        [ProtoMember(19)] public List<string> TeamUserIdList { get; } = new List<string>();
    }
    [ProtoContract]
    public class DaoChangInfoReq
    {
        public const int CMD = 1096;
    }
    [ProtoContract]
    public class DaoChangPVPFightResultVerifyAck
    {
        public const int CMD = 1097;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ChallengeNumLeft { get; set; }
        [ProtoMember(3)] public List<ProDaoChangPlayerRankInfo> PlayerList { get; } = new List<ProDaoChangPlayerRankInfo>();
        [ProtoMember(4)] public long SuperBuffEndTime { get; set; }
        /// <summary>
        /// SuperBuffOpen is a bool sent beside SuperBuffEndTime, which DaoChangInfoAck also
        /// carries, at tag 17.
        /// </summary>
        [ProtoMember(5)] public bool SuperBuffOpen { get; set; }
        [ProtoMember(6)] public ProPVPFightInfo FightInfo { get; set; }
        [ProtoMember(7)] public ProPVPFightDropInfo DropInfo { get; set; }
    }
    [ProtoContract]
    public class DaoChangPVPFightResultVerifyReq
    {
        public const int CMD = 1098;
        /// <summary>
        /// UseCurrentBattleTeam and UserId are both sent in the request; a UserId left unset
        /// decodes as null.
        /// </summary>
        [ProtoMember(1)] public bool UseCurrentBattleTeam { get; set; }
        [ProtoMember(2)] public string UserId { get; set; }
    }
    [ProtoContract]
    public class InstanceChallengeRefreshAck
    {
        public const int CMD = 1169;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public uint ChallengeNumSupply { get; set; }
    }
    [ProtoContract]
    public class InstanceChallengeRefreshReq
    {
        public const int CMD = 1170;
        /// <summary>
        /// InstanceDifficulty is a uint in every instance request here, while instance and level
        /// ids are ints.
        /// </summary>
        [ProtoMember(1)] public uint InstanceDifficulty { get; set; }
        [ProtoMember(2)] public int InstanceId { get; set; }
        [ProtoMember(3)] public int LevelId { get; set; }
    }
    [ProtoContract]
    public class InstanceChestRewardAck
    {
        public const int CMD = 1171;
        /// <summary>
        /// InstanceChestRewardAck carries only Result, with no updated star state.
        /// </summary>
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class InstanceChestRewardReq
    {
        public const int CMD = 1172;
        [ProtoMember(1)] public uint InstanceDifficulty { get; set; }
        [ProtoMember(2)] public int InstanceId { get; set; }
        /// <summary>
        /// StarBonusIndex is a uint, as are the three StarBonusTaken fields of ProPveInstanceInfo.
        /// </summary>
        [ProtoMember(3)] public uint StarBonusIndex { get; set; }
    }
    [ProtoContract]
    public class InstanceInfoAck
    {
        public const int CMD = 1173;
        /// <summary>
        /// Chapters holds ProPveInstanceInfo entries, each naming its own InstanceId.
        /// </summary>
        [ProtoMember(1)] public List<ProPveInstanceInfo> Chapters { get; } = new List<ProPveInstanceInfo>();
    }
    [ProtoContract]
    public class InstanceSeepAck
    {
        /// <summary>
        /// This CMD, 1174, is one below InstanceSweepReq's 1175.
        /// </summary>
        public const int CMD = 1174;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// CompletedCountToday is a uint, the same type as
        /// ProPveInstanceLevelInfo.CompletedCountToday.
        /// </summary>
        [ProtoMember(2)] public uint CompletedCountToday { get; set; }
    }
    [ProtoContract]
    public class InstanceSweepReq
    {
        public const int CMD = 1175;
        [ProtoMember(1)] public uint InstanceDifficulty { get; set; }
        [ProtoMember(2)] public int InstanceId { get; set; }
        [ProtoMember(3)] public int LevelId { get; set; }
        /// <summary>
        /// SweepCount is a uint, so a negative count cannot be encoded.
        /// </summary>
        [ProtoMember(4)] public uint SweepCount { get; set; }
    }
    [ProtoContract]
    public class JuxianzhuangActiveInfoAck
    {
        public const int CMD = 1179;
        /// <summary>
        /// DefaultActive and DynamicActive are separate nested messages, each null if absent; the
        /// Juxianzhuang requests carry an IsDefaultActive bool beside their other fields.
        /// </summary>
        [ProtoMember(1)] public ProJuxianzhuangActiveInfo DefaultActive { get; set; }
        [ProtoMember(2)] public ProJuxianzhuangActiveInfo DynamicActive { get; set; }
    }
    [ProtoContract]
    public class JuxianzhuangActiveInfoReq
    {
        public const int CMD = 1180;
    }
    [ProtoContract]
    public class JuxianzhuangChallengeNumRefreshAck
    {
        public const int CMD = 1181;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ChallengeNumLeft { get; set; }
        /// <summary>
        /// This refresh ack returns ChallengeNumLeft and ChallengeNumSupply, the same two counters
        /// ProJuxianzhuangActiveInfo holds.
        /// </summary>
        [ProtoMember(3)] public int ChallengeNumSupply { get; set; }
    }
    [ProtoContract]
    public class JuxianzhuangChallengeNumRefreshReq
    {
        public const int CMD = 1182;
        /// <summary>
        /// IsDefaultActive is tag 1 in this refresh request and in the verify request, but tag 2 in
        /// the sweep request.
        /// </summary>
        [ProtoMember(1)] public bool IsDefaultActive { get; set; }
    }
    [ProtoContract]
    public class JuxianzhuangFightResultVerifyAck
    {
        public const int CMD = 1183;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ChallengeNumLeft { get; set; }
        [ProtoMember(3)] public ProPveFightDropInfo DropInfo { get; set; }
    }
    [ProtoContract]
    public class JuxianzhuangFightResultVerifyReq
    {
        public const int CMD = 1184;
        [ProtoMember(1)] public bool IsDefaultActive { get; set; }
        [ProtoMember(2)] public int JuxianzhuangInstanceId { get; set; }
        [ProtoMember(3)] public int PveLevelId { get; set; }
        [ProtoMember(4)] public int RandomSeed { get; set; }
        [ProtoMember(5)] public ProPveBattleSimCtx SimCtx { get; set; }
    }
    [ProtoContract]
    public class JuxianzhuangSweepAck
    {
        public const int CMD = 1185;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ChallengeNumLeft { get; set; }
    }
    [ProtoContract]
    public class JuxianzhuangSweepReq
    {
        public const int CMD = 1186;
        /// <summary>
        /// InstanceId is tag 1 here, while the verify request names the same kind of value
        /// JuxianzhuangInstanceId, at tag 2.
        /// </summary>
        [ProtoMember(1)] public int InstanceId { get; set; }
        [ProtoMember(2)] public bool IsDefaultActive { get; set; }
        [ProtoMember(3)] public int LevelId { get; set; }
    }
    [ProtoContract]
    public class PVEActiveFightResultVerifyAck
    {
        public const int CMD = 1254;
        /// <summary>
        /// PVEActiveFightResultVerifyAck has no Result field; ChallengeCountLeft and PveInstanceId
        /// come back with the drops.
        /// </summary>
        [ProtoMember(1)] public int ChallengeCountLeft { get; set; }
        [ProtoMember(2)] public ProPveFightDropInfo DropInfo { get; set; }
        [ProtoMember(3)] public int PveInstanceId { get; set; }
    }
    [ProtoContract]
    public class PVEActiveFightResultVerifyReq
    {
        public const int CMD = 1255;
        [ProtoMember(1)] public int PveInstanceId { get; set; }
        [ProtoMember(2)] public int PveLevelId { get; set; }
        [ProtoMember(3)] public int RandomSeed { get; set; }
        [ProtoMember(4)] public ProPveBattleSimCtx SimCtx { get; set; }
    }
    [ProtoContract]
    public class PVECommonFightResultVerifyAck
    {
        public const int CMD = 1256;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ProPveFightDropInfo DropInfo { get; set; }
        /// <summary>
        /// StarNum is a uint here but an int in AdventurePVEFightResultVerifyAck.
        /// </summary>
        [ProtoMember(3)] public uint StarNum { get; set; }
    }
    [ProtoContract]
    public class PVECommonFightResultVerifyReq
    {
        public const int CMD = 1257;
        [ProtoMember(1)] public uint InstanceDifficulty { get; set; }
        [ProtoMember(2)] public int PveInstanceId { get; set; }
        [ProtoMember(3)] public int PveLevelId { get; set; }
        [ProtoMember(4)] public int RandomSeed { get; set; }
        [ProtoMember(5)] public ProPveBattleSimCtx SimCtx { get; set; }
    }
    [ProtoContract]
    public class PVECommonFightStartAck
    {
        /// <summary>
        /// PVECommonFightStartAck declares no fields, so its CMD alone identifies it.
        /// </summary>
        public const int CMD = 1258;
    }
    [ProtoContract]
    public class PVECommonFightStartReq
    {
        public const int CMD = 1259;
        /// <summary>
        /// LevelId alone starts a common PVE fight, while the common verify request also sends
        /// difficulty, instance, seed and input.
        /// </summary>
        [ProtoMember(1)] public int LevelId { get; set; }
    }
    [ProtoContract]
    public class PVPDemoFightStartReq
    {
        public const int CMD = 1264;
        [ProtoMember(1)] public int DemoEnemyId { get; set; }
    }
    [ProtoContract]
    public class PVPFightChooseDropItemReq
    {
        public const int CMD = 1265;
        [ProtoMember(1)] public int Index { get; set; }
    }
    [ProtoContract]
    public class PVPFightNewRecordNtf
    {
        public const int CMD = 1266;
        /// <summary>
        /// PVPFightType is an int used by this notify, by PVPRecordListReq and by each
        /// ProPVPRecordListBriefInfo.
        /// </summary>
        [ProtoMember(1)] public int PVPFightType { get; set; }
    }
    [ProtoContract]
    public class PVPFightResultNtf
    {
        public const int CMD = 1267;
        [ProtoMember(1)] public ProPVPFightDropInfo DropInfo { get; set; }
    }
    [ProtoContract]
    public class PVPFightStartAck
    {
        public const int CMD = 1268;
    }
    [ProtoContract]
    public class PVPRecordListAck
    {
        public const int CMD = 1269;
        [ProtoMember(1)] public List<ProPVPRecordListBriefInfo> RecordList { get; } = new List<ProPVPRecordListBriefInfo>();
    }
    [ProtoContract]
    public class PVPRecordListReq
    {
        public const int CMD = 1270;
        [ProtoMember(1)] public int PVPFightType { get; set; }
    }
    [ProtoContract]
    public class PVPRecordReplayAck
    {
        public const int CMD = 1271;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ProPVPFightInfo FightInfo { get; set; }
    }
    [ProtoContract]
    public class PVPRecordReplayReq
    {
        public const int CMD = 1272;
        /// <summary>
        /// InstanceId is a ulong, the same type as ProPVPRecordListBriefInfo.InstanceId, and
        /// PVPRecordShareReq uses it as well.
        /// </summary>
        [ProtoMember(1)] public ulong InstanceId { get; set; }
    }
    [ProtoContract]
    public class PVPRecordShareAck
    {
        public const int CMD = 1273;
    }
    [ProtoContract]
    public class PVPRecordShareReq
    {
        public const int CMD = 1274;
        [ProtoMember(1)] public ulong InstanceId { get; set; }
        /// <summary>
        /// ShareToGuild and ShareToWorld are independent bools, so one request may set both or
        /// neither.
        /// </summary>
        [ProtoMember(2)] public bool ShareToGuild { get; set; }
        [ProtoMember(3)] public bool ShareToWorld { get; set; }
    }
    [ProtoContract]
    public class ProActiveInstanceInfo
    {
        [ProtoMember(1)] public int ActiveInstanceId { get; set; }
        [ProtoMember(2)] public int ChallengeCountLeft { get; set; }
        /// <summary>
        /// IsOpen and ChallengeCountLeft are sent per instance in ActiveInstanceInfoAck's list.
        /// </summary>
        [ProtoMember(3)] public bool IsOpen { get; set; }
    }
    [ProtoContract]
    public class ProArenaPlayerInfo
    {
        /// <summary>
        /// UserId is a string, the same type that ArenaPVPFightReq sends as PlayerUserId.
        /// </summary>
        [ProtoMember(1)] public string UserId { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public int Level { get; set; }
        [ProtoMember(4)] public int Rank { get; set; }
        [ProtoMember(5)] public int FightPower { get; set; }
        [ProtoMember(6)] public int LeaderCardId { get; set; }
    }
    [ProtoContract]
    public class ProDaoChangPlayerRankInfo
    {
        /// <summary>
        /// CardIdList holds plain ints, unlike the ProBattleSlotInfo lists in ProPVPFightInfo.
        /// </summary>
        [ProtoMember(1)] public List<int> CardIdList { get; } = new List<int>();
        [ProtoMember(2)] public int FailCount { get; set; }
        [ProtoMember(3)] public string Name { get; set; }
        /// <summary>
        /// Score, WinCount and FailCount are separate ints, and nothing here derives one from the
        /// others.
        /// </summary>
        [ProtoMember(4)] public int Score { get; set; }
        [ProtoMember(5)] public string UserId { get; set; }
        [ProtoMember(6)] public int WinCount { get; set; }
    }
    [ProtoContract]
    public class ProJuxianzhuangActiveInfo
    {
        [ProtoMember(1)] public long ActiveEndTime { get; set; }
        [ProtoMember(2)] public long ActiveStartTime { get; set; }
        [ProtoMember(3)] public int ChallengeNumLeft { get; set; }
        [ProtoMember(4)] public int ChallengeNumSupply { get; set; }
    }
    [ProtoContract]
    public class ProJuxianzhuangLevelInfo
    {
        [ProtoMember(1)] public int LevelId { get; set; }
        [ProtoMember(2)] public int MonsterLevel { get; set; }
    }
    [ProtoContract]
    public class ProPVPFightDropInfo
    {
        /// <summary>
        /// GameMoney, LegacyPoint and PlayerExp are plain ints, and RandomDrop adds items as
        /// ProDropItemInfo entries.
        /// </summary>
        [ProtoMember(1)] public int GameMoney { get; set; }
        [ProtoMember(2)] public int LegacyPoint { get; set; }
        [ProtoMember(3)] public int PlayerExp { get; set; }
        [ProtoMember(4)] public List<ProDropItemInfo> RandomDrop { get; } = new List<ProDropItemInfo>();
        /// <summary>
        /// IsPlayerLevelUp also appears in ProPveFightDropInfo, at tag 5 here and tag 1 there.
        /// </summary>
        [ProtoMember(5)] public bool IsPlayerLevelUp { get; set; }
    }
    [ProtoContract]
    public class ProPVPFightInfo
    {
        /// <summary>
        /// RandomSeed shares this message with Team0 and Team1, the two ProBattleSlotInfo lists.
        /// </summary>
        [ProtoMember(1)] public int RandomSeed { get; set; }
        [ProtoMember(2)] public List<ProBattleSlotInfo> Team0 { get; } = new List<ProBattleSlotInfo>();
        [ProtoMember(3)] public List<ProBattleSlotInfo> Team1 { get; } = new List<ProBattleSlotInfo>();
    }
    [ProtoContract]
    public class ProPVPRecordListBriefInfo
    {
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public long FightTime { get; set; }
        [ProtoMember(3)] public ulong InstanceId { get; set; }
        [ProtoMember(4)] public int PVPFightType { get; set; }
        [ProtoMember(5)] public uint PlayerLevel0 { get; set; }
        [ProtoMember(6)] public uint PlayerLevel1 { get; set; }
        [ProtoMember(7)] public string PlayerName0 { get; set; }
        [ProtoMember(8)] public string PlayerName1 { get; set; }
        /// <summary>
        /// RecordParam, RecordParam2 and RecordParam3 are ints whose meaning this message does not
        /// fix.
        /// </summary>
        [ProtoMember(9)] public int RecordParam { get; set; }
        [ProtoMember(10)] public int RecordParam2 { get; set; }
        [ProtoMember(11)] public int RecordParam3 { get; set; }
        /// <summary>
        /// The 0 and 1 suffixes group PlayerName, PlayerLevel and the team leader card id by side,
        /// and SelfTeamId is an int beside them.
        /// </summary>
        [ProtoMember(12)] public int SelfTeamId { get; set; }
        [ProtoMember(13)] public int Team0LeaderCardId { get; set; }
        [ProtoMember(14)] public int Team1LeaderCardId { get; set; }
    }
    [ProtoContract]
    public class ProPlayerInputCmd
    {
        /// <summary>
        /// CmdType is a string, so commands are told apart by text rather than by an enum.
        /// </summary>
        [ProtoMember(1)] public string CmdType { get; set; }
        [ProtoMember(2)] public ProVector2D DestGridIndex { get; set; }
        [ProtoMember(3)] public ProVector2D DestLocation { get; set; }
        /// <summary>
        /// InputTime is an int, and the grid index and location are two separate ProVector2D
        /// values.
        /// </summary>
        [ProtoMember(4)] public int InputTime { get; set; }
        [ProtoMember(5)] public int Param { get; set; }
        /// <summary>
        /// SrcActor is a uint, unlike the int fields around it.
        /// </summary>
        [ProtoMember(6)] public uint SrcActor { get; set; }
    }
    /// <summary>
    /// ProPveBattleSimCtx is the one shape all four PVE verify requests send: a Result value and
    /// the PlayerInput list.
    /// </summary>
    [ProtoContract]
    public class ProPveBattleSimCtx
    {
        [ProtoMember(1)] public ProSimBattleResultType Result { get; set; }
        /// <summary>
        /// PlayerInput keeps its order, since protobuf repeated fields decode items in the order
        /// they were written.
        /// </summary>
        [ProtoMember(2)] public List<ProPlayerInputCmd> PlayerInput { get; } = new List<ProPlayerInputCmd>();
    }
    [ProtoContract]
    public class ProPveFightDropInfo
    {
        [ProtoMember(1)] public bool IsPlayerLevelUp { get; set; }
        [ProtoMember(2)] public List<ProDropItemInfo> ItemDrop { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class ProPveInstanceInfo
    {
        /// <summary>
        /// Easy, hard and hell each get a level list and a uint StarBonusTaken, at tags 1 to 6.
        /// </summary>
        [ProtoMember(1)] public List<ProPveInstanceLevelInfo> EasyLevelInfo { get; } = new List<ProPveInstanceLevelInfo>();
        [ProtoMember(2)] public uint EasyLevelStarBonusTaken { get; set; }
        [ProtoMember(3)] public List<ProPveInstanceLevelInfo> HardLevelInfo { get; } = new List<ProPveInstanceLevelInfo>();
        [ProtoMember(4)] public uint HardLevelStarBonusTaken { get; set; }
        [ProtoMember(5)] public List<ProPveInstanceLevelInfo> HellLevelInfo { get; } = new List<ProPveInstanceLevelInfo>();
        [ProtoMember(6)] public uint HellLevelStarBonusTaken { get; set; }
        [ProtoMember(7)] public int InstanceId { get; set; }
        /// <summary>
        /// IsLock for the instance is separate from the IsLock on each ProPveInstanceLevelInfo.
        /// </summary>
        [ProtoMember(8)] public bool IsLock { get; set; }
    }
    [ProtoContract]
    public class ProPveInstanceLevelInfo
    {
        [ProtoMember(1)] public uint CompletedCountToday { get; set; }
        [ProtoMember(2)] public bool IsCompleted { get; set; }
        [ProtoMember(3)] public bool IsLock { get; set; }
        [ProtoMember(4)] public uint RefreshCountToday { get; set; }
        /// <summary>
        /// StarNum and the two counters are uints, so none can be negative.
        /// </summary>
        [ProtoMember(5)] public uint StarNum { get; set; }
    }
    [ProtoContract]
    public class ProVector2D
    {
        [ProtoMember(1)] public int X { get; set; }
        /// <summary>
        /// X and Y are ints, and 0 is also what an unset coordinate reads as.
        /// </summary>
        [ProtoMember(2)] public int Y { get; set; }
    }
    [ProtoContract]
    public class TreasureHuntBriefInfoAck
    {
        public const int CMD = 1335;
        [ProtoMember(1)] public int CurrentFood { get; set; }
        [ProtoMember(2)] public long EndTime { get; set; }
        [ProtoMember(3)] public int Id { get; set; }
        /// <summary>
        /// RewardItemId and RewardItemType appear together in the brief, detail and refresh acks.
        /// </summary>
        [ProtoMember(4)] public int RewardItemId { get; set; }
        [ProtoMember(5)] public int RewardItemType { get; set; }
        [ProtoMember(6)] public long StartTime { get; set; }
    }
    [ProtoContract]
    public class TreasureHuntBriefInfoReq
    {
        public const int CMD = 1336;
    }
    [ProtoContract]
    public class TreasureHuntDetailInfoAck
    {
        public const int CMD = 1337;
        /// <summary>
        /// CheckerboardList is an int list returned whole by the detail, refresh and step-move
        /// acks.
        /// </summary>
        [ProtoMember(1)] public List<int> CheckerboardList { get; } = new List<int>();
        [ProtoMember(2)] public int CurrentFood { get; set; }
        [ProtoMember(3)] public int CurrentStep { get; set; }
        [ProtoMember(4)] public long EndTime { get; set; }
        [ProtoMember(5)] public int FreeRefreshNumLeft { get; set; }
        [ProtoMember(6)] public int GoldRefreshNum { get; set; }
        [ProtoMember(7)] public int RewardItemId { get; set; }
        [ProtoMember(8)] public int RewardItemType { get; set; }
        [ProtoMember(9)] public long StartTime { get; set; }
    }
    [ProtoContract]
    public class TreasureHuntDetailInfoReq
    {
        public const int CMD = 1338;
    }
    /// <summary>
    /// TreasureHuntItemListAck and its request both declare no fields.
    /// </summary>
    [ProtoContract]
    public class TreasureHuntItemListAck
    {
        public const int CMD = 1339;
    }
    [ProtoContract]
    public class TreasureHuntItemListReq
    {
        public const int CMD = 1340;
    }
    [ProtoContract]
    public class TreasureHuntRefreshAck
    {
        public const int CMD = 1341;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<int> CheckerboardList { get; } = new List<int>();
        [ProtoMember(3)] public int CurrentFood { get; set; }
        /// <summary>
        /// CurrentFood and CurrentStep are tags 3 and 4 here and in the step-move ack, but tags 2
        /// and 3 in the detail ack.
        /// </summary>
        [ProtoMember(4)] public int CurrentStep { get; set; }
        [ProtoMember(5)] public long EndTime { get; set; }
        [ProtoMember(6)] public int FreeRefreshNumLeft { get; set; }
        [ProtoMember(7)] public int GoldRefreshNum { get; set; }
        [ProtoMember(8)] public int RewardItemId { get; set; }
        [ProtoMember(9)] public int RewardItemType { get; set; }
    }
    [ProtoContract]
    public class TreasureHuntRefreshReq
    {
        public const int CMD = 1342;
        /// <summary>
        /// IsGoldRefresh set to false and an unset field decode the same.
        /// </summary>
        [ProtoMember(1)] public bool IsGoldRefresh { get; set; }
    }
    [ProtoContract]
    public class TreasureHuntStepMoveAck
    {
        public const int CMD = 1343;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<int> CheckerboardList { get; } = new List<int>();
        [ProtoMember(3)] public int CurrentFood { get; set; }
        [ProtoMember(4)] public int CurrentStep { get; set; }
    }
    [ProtoContract]
    public class TreasureHuntStepMoveReq
    {
        public const int CMD = 1344;
        /// <summary>
        /// IsFreeMove and StepMoveNum are sent together; StepMoveNum is an int with no bound in
        /// this message.
        /// </summary>
        [ProtoMember(1)] public bool IsFreeMove { get; set; }
        [ProtoMember(2)] public int StepMoveNum { get; set; }
    }
}
