/*
 * Protobuf-net contracts for guild features: applying to, creating, dismissing and resigning from
 * a guild, promotion, notices, event logs, praying and its rankings, and guild instances with
 * their fights, rankings and rewards. Requests pair with an Ack of the same name stem, and the
 * Ack's CMD is lower because "Ack" sorts before "Req", for example GuildApplyAck 1130 and
 * GuildApplyReq 1131. Other names can sort between a pair: GuildPrayAck is 1154 but GuildPrayReq
 * is 1161, because GuildPrayCountPurchase, GuildPrayInfo and GuildPrayRankList fall between them.
 * Guilds and members are keyed by string ids, while instances and levels use ints. The Pro*
 * records near the end are the shared building blocks.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    /// <summary>
    /// A ProGuildDetailInfo comes back alongside Result, and it is null when the sender leaves tag
    /// 2 out.
    /// </summary>
    [ProtoContract]
    public class GuildApplyAck
    {
        public const int CMD = 1130;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ProGuildDetailInfo DetailInfo { get; set; }
    }
    /// <summary>
    /// The guild is named by its string GuildId, which is the same kind of id that
    /// ProGuildBriefInfo lists.
    /// </summary>
    [ProtoContract]
    public class GuildApplyReq
    {
        public const int CMD = 1131;
        [ProtoMember(1)] public string GuildId { get; set; }
    }
    [ProtoContract]
    public class GuildCreateAck
    {
        public const int CMD = 1132;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ProGuildDetailInfo DetailInfo { get; set; }
    }
    /// <summary>
    /// The request carries only the name, not an id.
    /// </summary>
    [ProtoContract]
    public class GuildCreateReq
    {
        public const int CMD = 1133;
        [ProtoMember(1)] public string GuildName { get; set; }
    }
    [ProtoContract]
    public class GuildDismissAck
    {
        public const int CMD = 1134;
        [ProtoMember(1)] public int Result { get; set; }
    }
    /// <summary>
    /// The body is empty and no guild id is sent. GuildEventReq, GuildInfoReq,
    /// GuildInstanceInfoReq, GuildPrayCountPurchaseReq, GuildPrayInfoReq, GuildPrayReq,
    /// GuildResignReq and GuildShopRefreshReq are memberless in the same way.
    /// </summary>
    [ProtoContract]
    public class GuildDismissReq
    {
        public const int CMD = 1135;
    }
    [ProtoContract]
    public class GuildEventAck
    {
        public const int CMD = 1136;
        [ProtoMember(1)] public List<ProGuildEventInfo> EventList { get; } = new List<ProGuildEventInfo>();
    }
    [ProtoContract]
    public class GuildEventReq
    {
        public const int CMD = 1137;
    }
    /// <summary>
    /// One reply can hold a BriefList of guilds as well as a single guild's DetailInfo, GuildId and
    /// GITokenHandIn. The sender decides which parts are filled. An unfilled DetailInfo decodes as
    /// null, while BriefList stays an empty list.
    /// </summary>
    [ProtoContract]
    public class GuildInfoAck
    {
        public const int CMD = 1138;
        [ProtoMember(1)] public List<ProGuildBriefInfo> BriefList { get; } = new List<ProGuildBriefInfo>();
        [ProtoMember(2)] public ProGuildDetailInfo DetailInfo { get; set; }
        [ProtoMember(3)] public int GITokenHandIn { get; set; }
        [ProtoMember(4)] public string GuildId { get; set; }
    }
    [ProtoContract]
    public class GuildInfoReq
    {
        public const int CMD = 1139;
    }
    [ProtoContract]
    public class GuildInstanceDamageRankListAck
    {
        public const int CMD = 1140;
        [ProtoMember(1)] public List<ProGuildInstanceDamageRankInfo> DamageRankList { get; } = new List<ProGuildInstanceDamageRankInfo>();
    }
    [ProtoContract]
    public class GuildInstanceDamageRankListReq
    {
        public const int CMD = 1141;
        [ProtoMember(1)] public int InstanceId { get; set; }
    }
    /// <summary>
    /// The element type is written as Protocol.ProGuildInstanceInfo. Inside this namespace that
    /// resolves to the ProGuildInstanceInfo declared below, so the qualifier changes nothing.
    /// </summary>
    [ProtoContract]
    public class GuildInstanceInfoAck
    {
        public const int CMD = 1142;
        [ProtoMember(1)] public List<Protocol.ProGuildInstanceInfo> Chapters { get; } = new List<Protocol.ProGuildInstanceInfo>();
    }
    [ProtoContract]
    public class GuildInstanceInfoReq
    {
        public const int CMD = 1143;
    }
    /// <summary>
    /// The first-pass record is flattened into tags 1 to 5 instead of being a nested message, and
    /// the ranking follows at tag 6. FirstPassTime is a long, like the other times in this file.
    /// </summary>
    [ProtoContract]
    public class GuildInstanceLevelRankListAck
    {
        public const int CMD = 1144;
        [ProtoMember(1)] public string FirstPassGuildName { get; set; }
        [ProtoMember(2)] public int FirstPassPlayerCardId { get; set; }
        [ProtoMember(3)] public int FirstPassPlayerLevel { get; set; }
        [ProtoMember(4)] public string FirstPassPlayerName { get; set; }
        [ProtoMember(5)] public long FirstPassTime { get; set; }
        [ProtoMember(6)] public List<ProGuildInstanceLevelRankInfo> LevelRankList { get; } = new List<ProGuildInstanceLevelRankInfo>();
    }
    /// <summary>
    /// Selecting a level ranking needs both InstanceId and LevelId, whereas the damage ranking
    /// request needs only InstanceId.
    /// </summary>
    [ProtoContract]
    public class GuildInstanceLevelRankListReq
    {
        public const int CMD = 1145;
        [ProtoMember(1)] public int InstanceId { get; set; }
        [ProtoMember(2)] public int LevelId { get; set; }
    }
    [ProtoContract]
    public class GuildInstanceOpenAck
    {
        public const int CMD = 1146;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int InstanceId { get; set; }
    }
    [ProtoContract]
    public class GuildInstanceOpenReq
    {
        public const int CMD = 1147;
        [ProtoMember(1)] public int InstanceId { get; set; }
    }
    [ProtoContract]
    public class GuildInstancePassRewardChooseAck
    {
        public const int CMD = 1148;
        [ProtoMember(1)] public int Result { get; set; }
    }
    /// <summary>
    /// Both fields are plain signed ints, and the matching ack returns only Result.
    /// </summary>
    [ProtoContract]
    public class GuildInstancePassRewardChooseReq
    {
        public const int CMD = 1149;
        [ProtoMember(1)] public int Index { get; set; }
        [ProtoMember(2)] public int InstanceId { get; set; }
    }
    /// <summary>
    /// The member's team comes back as ProBattleSlotInfo entries, the same type that
    /// ProKongfuRobPlayerInfo.Team uses.
    /// </summary>
    [ProtoContract]
    public class GuildMemberObserveAck
    {
        public const int CMD = 1150;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<ProBattleSlotInfo> MemberBattleTeam { get; } = new List<ProBattleSlotInfo>();
    }
    /// <summary>
    /// The member is named by string id, the same kind of value as ProGuildMemberInfo.UserId.
    /// </summary>
    [ProtoContract]
    public class GuildMemberObserveReq
    {
        public const int CMD = 1151;
        [ProtoMember(1)] public string MemberUserId { get; set; }
    }
    /// <summary>
    /// The NewNotice string is returned with Result. It is tag 2 here and tag 1 in the request.
    /// </summary>
    [ProtoContract]
    public class GuildNotcieSetAck
    {
        public const int CMD = 1152;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public string NewNotice { get; set; }
    }
    [ProtoContract]
    public class GuildNotcieSetReq
    {
        public const int CMD = 1153;
        [ProtoMember(1)] public string NewNotice { get; set; }
    }
    /// <summary>
    /// This class declares its own nested BestPrayResultOfWeek, and GuildPrayInfoAck declares
    /// another with identical members and tags. They are two distinct C# types that decode the same
    /// bytes, so one cannot be assigned to the other without copying fields.
    /// </summary>
    [ProtoContract]
    public class GuildPrayAck
    {
        public const int CMD = 1154;
        [ProtoContract]
        public class BestPrayResultOfWeek
        {
            [ProtoMember(1)] public int ContributeOfferToAll { get; set; }
            [ProtoMember(2)] public List<int> KongfuList { get; } = new List<int>();
            [ProtoMember(3)] public string Name { get; set; }
            [ProtoMember(4)] public int PrayPoint { get; set; }
        }
        /// <summary>
        /// The top-level KongfuList and PrayPoint (tags 6 and 7) are separate fields from the ones
        /// inside BestResult, so filling one set leaves the other empty or zero.
        /// </summary>
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int GuildLevel { get; set; }
        [ProtoMember(3)] public int PrayCountLeft { get; set; }
        [ProtoMember(4)] public int TodayPrayPoint { get; set; }
        [ProtoMember(5)] public BestPrayResultOfWeek BestResult { get; set; }
        [ProtoMember(6)] public List<int> KongfuList { get; } = new List<int>();
        [ProtoMember(7)] public int PrayPoint { get; set; }
    }
    /// <summary>
    /// GoldMoneyBuyPrayCount and PrayCountLeft also appear in GuildPrayInfoAck, but under tags 1
    /// and 2 rather than 2 and 3 as here.
    /// </summary>
    [ProtoContract]
    public class GuildPrayCountPurchaseAck
    {
        public const int CMD = 1155;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int GoldMoneyBuyPrayCount { get; set; }
        [ProtoMember(3)] public int PrayCountLeft { get; set; }
    }
    [ProtoContract]
    public class GuildPrayCountPurchaseReq
    {
        public const int CMD = 1156;
    }
    [ProtoContract]
    public class GuildPrayInfoAck
    {
        public const int CMD = 1157;
        [ProtoContract]
        public class BestPrayResultOfWeek
        {
            [ProtoMember(1)] public int ContributeOfferToAll { get; set; }
            [ProtoMember(2)] public List<int> KongfuList { get; } = new List<int>();
            [ProtoMember(3)] public string Name { get; set; }
            [ProtoMember(4)] public int PrayPoint { get; set; }
        }
        [ProtoMember(1)] public int GoldMoneyBuyPrayCount { get; set; }
        [ProtoMember(2)] public int PrayCountLeft { get; set; }
        [ProtoMember(3)] public int TodayPrayPoint { get; set; }
        [ProtoMember(4)] public BestPrayResultOfWeek BestResult { get; set; }
    }
    [ProtoContract]
    public class GuildPrayInfoReq
    {
        public const int CMD = 1158;
    }
    /// <summary>
    /// IsGuildRankList is sent in the request and repeated in the ack, so each reply states which
    /// of the two rankings its RankList holds.
    /// </summary>
    [ProtoContract]
    public class GuildPrayRankListAck
    {
        public const int CMD = 1159;
        [ProtoMember(1)] public bool IsGuildRankList { get; set; }
        [ProtoMember(2)] public List<ProGuildPrayRankInfo> RankList { get; } = new List<ProGuildPrayRankInfo>();
    }
    [ProtoContract]
    public class GuildPrayRankListReq
    {
        public const int CMD = 1160;
        [ProtoMember(1)] public bool IsGuildRankList { get; set; }
    }
    [ProtoContract]
    public class GuildPrayReq
    {
        public const int CMD = 1161;
    }
    [ProtoContract]
    public class GuildPromotionAck
    {
        public const int CMD = 1162;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ProGuildDetailInfo DetailInfo { get; set; }
    }
    /// <summary>
    /// The request has four independent flags plus the target member's string id. Nothing in the
    /// message prevents several flags from being true at once.
    /// </summary>
    [ProtoContract]
    public class GuildPromotionReq
    {
        public const int CMD = 1163;
        [ProtoMember(1)] public bool BFire { get; set; }
        [ProtoMember(2)] public bool BSetCEO { get; set; }
        [ProtoMember(3)] public bool BSetStaff { get; set; }
        [ProtoMember(4)] public bool BSetVP { get; set; }
        [ProtoMember(5)] public string MemberUserId { get; set; }
    }
    [ProtoContract]
    public class GuildResignAck
    {
        public const int CMD = 1164;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class GuildResignReq
    {
        public const int CMD = 1165;
    }
    /// <summary>
    /// The search answers only with brief entries, each with an id, a name and a level, and never
    /// with detail info.
    /// </summary>
    [ProtoContract]
    public class GuildSearchAck
    {
        public const int CMD = 1166;
        [ProtoMember(1)] public List<ProGuildBriefInfo> BriefList { get; } = new List<ProGuildBriefInfo>();
    }
    [ProtoContract]
    public class GuildSearchReq
    {
        public const int CMD = 1167;
        [ProtoMember(1)] public string StrSearch { get; set; }
    }
    [ProtoContract]
    public class GuildShopRefreshReq
    {
        public const int CMD = 1168;
    }
    /// <summary>
    /// A fight's outcome travels as one flat message: drops in two lists, damage, and reward and
    /// progress values as ints. Result is at tag 13, while the other acks in this file that carry
    /// Result place it at tag 1.
    /// </summary>
    [ProtoContract]
    public class PVEGuildInstanceFightResultVerifyAck
    {
        public const int CMD = 1260;
        [ProtoMember(1)] public List<ProDropItemInfo> ChooseDropInfo { get; } = new List<ProDropItemInfo>();
        [ProtoMember(2)] public int DamageValue { get; set; }
        [ProtoMember(3)] public int FirstPassReward { get; set; }
        [ProtoMember(4)] public int GameMoney { get; set; }
        [ProtoMember(5)] public int GuildInstanceLevelId { get; set; }
        [ProtoMember(6)] public int HighestDamageReward { get; set; }
        [ProtoMember(7)] public List<ProDropItemInfo> ItemDrop { get; } = new List<ProDropItemInfo>();
        [ProtoMember(8)] public int LegacyPoint { get; set; }
        [ProtoMember(9)] public int LevelCurrentRun { get; set; }
        [ProtoMember(10)] public int PassReward { get; set; }
        [ProtoMember(11)] public int ProcessAdd { get; set; }
        [ProtoMember(12)] public int ProcessCurrent { get; set; }
        [ProtoMember(13)] public int Result { get; set; }
    }
    /// <summary>
    /// Besides the instance and level ids, the request carries an int RandomSeed and a
    /// ProPveBattleSimCtx. SimCtx decodes as null when tag 4 is absent.
    /// </summary>
    [ProtoContract]
    public class PVEGuildInstanceFightResultVerifyReq
    {
        public const int CMD = 1261;
        [ProtoMember(1)] public int GuildInstanceId { get; set; }
        [ProtoMember(2)] public int LevelId { get; set; }
        [ProtoMember(3)] public int RandomSeed { get; set; }
        [ProtoMember(4)] public ProPveBattleSimCtx SimCtx { get; set; }
    }
    /// <summary>
    /// FightStatus is a string rather than an int status. ChallengerLeftTime is an int, unlike the
    /// long time fields elsewhere in this file.
    /// </summary>
    [ProtoContract]
    public class PVEGuildInstanceFightStartAck
    {
        public const int CMD = 1262;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ChallengerLeftTime { get; set; }
        [ProtoMember(3)] public string ChallengerName { get; set; }
        [ProtoMember(4)] public int ChallengerTitleId { get; set; }
        [ProtoMember(5)] public string FightStatus { get; set; }
    }
    [ProtoContract]
    public class PVEGuildInstanceFightStartReq
    {
        public const int CMD = 1263;
        [ProtoMember(1)] public int GuildInstanceId { get; set; }
        [ProtoMember(2)] public int LevelId { get; set; }
    }
    /// <summary>
    /// A guild entry with only id, name and level, used by the search and info lists.
    /// </summary>
    [ProtoContract]
    public class ProGuildBriefInfo
    {
        [ProtoMember(1)] public string GuildId { get; set; }
        [ProtoMember(2)] public string GuildName { get; set; }
        [ProtoMember(3)] public int Level { get; set; }
    }
    /// <summary>
    /// The detail holds the member list, level, notice and TotalGIToken. GuildInfoAck carries its
    /// GITokenHandIn as a separate top-level field.
    /// </summary>
    [ProtoContract]
    public class ProGuildDetailInfo
    {
        [ProtoMember(1)] public int Level { get; set; }
        [ProtoMember(2)] public List<ProGuildMemberInfo> MemberList { get; } = new List<ProGuildMemberInfo>();
        [ProtoMember(3)] public string Notice { get; set; }
        [ProtoMember(4)] public int TotalGIToken { get; set; }
    }
    /// <summary>
    /// EventType is sent as an int, and Time is a long.
    /// </summary>
    [ProtoContract]
    public class ProGuildEventInfo
    {
        [ProtoMember(1)] public string DestName { get; set; }
        [ProtoMember(2)] public int EventType { get; set; }
        [ProtoMember(3)] public int GuildLevel { get; set; }
        [ProtoMember(4)] public int InsId { get; set; }
        [ProtoMember(5)] public string OperatorName { get; set; }
        [ProtoMember(6)] public int OperatorTitle { get; set; }
        [ProtoMember(7)] public long Time { get; set; }
    }
    [ProtoContract]
    public class ProGuildPrayRankInfo
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public string GuildName { get; set; }
        [ProtoMember(3)] public int PrayPoint { get; set; }
    }
    /// <summary>
    /// DamageValue is a string here and in ProGuildInstanceLevelRankInfo, but an int in the fight
    /// result ack, so moving a value between them needs conversion. Sorting these strings does not
    /// give numeric order: "9" sorts after "10".
    /// </summary>
    [ProtoContract]
    public class ProGuildInstanceDamageRankInfo
    {
        [ProtoMember(1)] public string DamageValue { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public int Rank { get; set; }
        [ProtoMember(4)] public int TitleId { get; set; }
    }
    /// <summary>
    /// Status is a plain int, and the enums file names only InstanceStatus_Finish as 2.
    /// ProgressPercent exists both per instance and per level in ProGuildInstanceLevelInfo. Both
    /// pass times are longs.
    /// </summary>
    [ProtoContract]
    public class ProGuildInstanceInfo
    {
        [ProtoMember(1)] public int ChallengeCountLeft { get; set; }
        [ProtoMember(2)] public int InstanceId { get; set; }
        [ProtoMember(3)] public long InstancePassTime { get; set; }
        [ProtoMember(4)] public List<ProGuildInstanceLevelInfo> LevelInfo { get; } = new List<ProGuildInstanceLevelInfo>();
        [ProtoMember(5)] public List<ProDropItemInfo> PassRewardList { get; } = new List<ProDropItemInfo>();
        [ProtoMember(6)] public int ProgressPercent { get; set; }
        [ProtoMember(7)] public long QuickyPassTime { get; set; }
        [ProtoMember(8)] public int Status { get; set; }
    }
    [ProtoContract]
    public class ProGuildInstanceLevelInfo
    {
        [ProtoMember(1)] public int CurrentRun { get; set; }
        [ProtoMember(2)] public int LevelId { get; set; }
        [ProtoMember(3)] public int ProgressPercent { get; set; }
    }
    [ProtoContract]
    public class ProGuildInstanceLevelRankInfo
    {
        [ProtoMember(1)] public string DamageValue { get; set; }
        [ProtoMember(2)] public string GuildName { get; set; }
        [ProtoMember(3)] public string Name { get; set; }
        [ProtoMember(4)] public int Rank { get; set; }
    }
    /// <summary>
    /// TitleId is an int, as are OperatorTitle in ProGuildEventInfo and TitleId in the damage rank
    /// entries. LastOnlineTime is a long, like the other times.
    /// </summary>
    [ProtoContract]
    public class ProGuildMemberInfo
    {
        [ProtoMember(1)] public int BattleTeamCardId { get; set; }
        [ProtoMember(2)] public int FightPower { get; set; }
        [ProtoMember(3)] public long LastOnlineTime { get; set; }
        [ProtoMember(4)] public int Level { get; set; }
        [ProtoMember(5)] public string Name { get; set; }
        [ProtoMember(6)] public int SevenDayProvideExp { get; set; }
        [ProtoMember(7)] public int SevenDayProvideGIToken { get; set; }
        [ProtoMember(8)] public int TitleId { get; set; }
        [ProtoMember(9)] public int TotalProvideExp { get; set; }
        [ProtoMember(10)] public string UserId { get; set; }
    }
}
