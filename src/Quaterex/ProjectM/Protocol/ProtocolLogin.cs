/*
 * Declares protobuf-net message contracts for login, player state, sign-in, level profit,
 * time-limited gacha, timed rewards, chat and the user guide. Each class is one message, and its
 * CMD constant is the number that tells it apart from the others. Only members marked ProtoMember
 * are serialized, and they are matched by tag number, not by name or position. Most messages come
 * in groups sharing a stem with Req, Ack or Ntf suffixes. A class with no ProtoMember encodes to
 * an empty body, so its CMD is all a receiver gets.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    [ProtoContract]
    public class ConfigDataMD5Ntf
    {
        /// <summary>
        /// CMD is a const, so it is not written into the serialized body; every class across these
        /// protocol files has a distinct value.
        /// </summary>
        public const int CMD = 1074;
        /// <summary>
        /// Get-only lists start empty and protobuf-net adds decoded items to that same instance, so
        /// these lists are never null; an empty list writes nothing. FileList and MD5List are
        /// separate repeated fields, and nothing here ties their lengths together.
        /// </summary>
        [ProtoMember(1)] public List<string> FileList { get; } = new List<string>();
        [ProtoMember(2)] public List<string> MD5List { get; } = new List<string>();
    }
    [ProtoContract]
    public class CouponExchangeAck
    {
        /// <summary>
        /// With no members, this acknowledgement's body is zero bytes long.
        /// </summary>
        public const int CMD = 1079;
    }
    [ProtoContract]
    public class CouponExchangeReq
    {
        public const int CMD = 1080;
        [ProtoMember(1)] public string Code { get; set; }
    }
    [ProtoContract]
    public class FaceBookShareAck
    {
        public const int CMD = 1120;
        [ProtoMember(1)] public List<ProDropItemInfo> ItemGet { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class FaceBookShareReq
    {
        public const int CMD = 1121;
    }
    [ProtoContract]
    public class GoldMoneyGetConsumeNtf
    {
        public const int CMD = 1129;
        /// <summary>
        /// Members left at their default (false, 0, null) are not written and decode back to that
        /// default, so a receiver cannot tell a sent zero from an absent field.
        /// </summary>
        [ProtoMember(1)] public bool IsGetMoney { get; set; }
        [ProtoMember(2)] public int Left { get; set; }
        [ProtoMember(3)] public int Num { get; set; }
        [ProtoMember(4)] public string Reason { get; set; }
    }
    [ProtoContract]
    public class LoginAnnouncementAck
    {
        public const int CMD = 1216;
        [ProtoMember(1)] public List<string> InfoList { get; } = new List<string>();
    }
    [ProtoContract]
    public class LoginByAuthTokenAck
    {
        /// <summary>
        /// This and LoginBySessionTokenAck have identical layouts, an int at tag 1 and a string at
        /// tag 2, so the same bytes decode as either; only the CMD separates them.
        /// </summary>
        public const int CMD = 1217;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public string SessionToken { get; set; }
    }
    [ProtoContract]
    public class LoginByAuthTokenReq
    {
        /// <summary>
        /// Tags 1 to 4 are fixed on the wire. A new field needs an unused tag, because reusing or
        /// renumbering one makes older peers misread it.
        /// </summary>
        public const int CMD = 1218;
        [ProtoMember(1)] public string AuthToken { get; set; }
        [ProtoMember(2)] public string ClientVersion { get; set; }
        [ProtoMember(3)] public string DeviceId { get; set; }
        [ProtoMember(4)] public string RealmId { get; set; }
    }
    [ProtoContract]
    public class LoginBySessionTokenAck
    {
        public const int CMD = 1219;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public string SessionToken { get; set; }
    }
    [ProtoContract]
    public class LoginBySessionTokenReq
    {
        public const int CMD = 1220;
        /// <summary>
        /// The session token sits at tag 1 here but at tag 2 in both login Acks; copy it by
        /// property, never by tag.
        /// </summary>
        [ProtoMember(1)] public string SessionToken { get; set; }
        [ProtoMember(2)] public string ClientVersion { get; set; }
    }
    [ProtoContract]
    public class PlayerAnnouncementNtf
    {
        public const int CMD = 1275;
        [ProtoMember(1)] public string Content { get; set; }
        /// <summary>
        /// ExtraParam is a repeated string field. Its order is kept on the wire, and an empty list
        /// decodes as empty, not null.
        /// </summary>
        [ProtoMember(2)] public List<string> ExtraParam { get; } = new List<string>();
        [ProtoMember(3)] public int Id { get; set; }
        [ProtoMember(4)] public int Type { get; set; }
    }
    [ProtoContract]
    public class PlayerCurrencyInfoNtf
    {
        public const int CMD = 1276;
        [ProtoMember(1)] public List<ProCurrencyInfo> Currency { get; } = new List<ProCurrencyInfo>();
    }
    [ProtoContract]
    public class PlayerExpNtf
    {
        public const int CMD = 1277;
        [ProtoMember(1)] public int CurrentLevel { get; set; }
        [ProtoMember(2)] public int Exp { get; set; }
    }
    [ProtoContract]
    public class PlayerInfoAck
    {
        /// <summary>
        /// Tags run 1 to 19 without gaps, but what counts is each tag staying with its property.
        /// Moving a line in source is harmless, while changing a number is not.
        /// </summary>
        public const int CMD = 1278;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int Energy { get; set; }
        /// <summary>
        /// The double countdowns are written as 64-bit fixed-width values. The int and long members
        /// are varints, so small values take fewer bytes.
        /// </summary>
        [ProtoMember(3)] public double EnergyCountdown { get; set; }
        [ProtoMember(4)] public int Exp { get; set; }
        [ProtoMember(5)] public int FightPower { get; set; }
        [ProtoMember(6)] public int GameMoney { get; set; }
        [ProtoMember(7)] public int GameMoneySupplementCount { get; set; }
        [ProtoMember(8)] public int GoldMoney { get; set; }
        [ProtoMember(9)] public int GuildPrayLeftCount { get; set; }
        [ProtoMember(10)] public int LastUserGuideId { get; set; }
        [ProtoMember(11)] public int LegacyPoint { get; set; }
        [ProtoMember(12)] public int Level { get; set; }
        [ProtoMember(13)] public string Name { get; set; }
        [ProtoMember(14)] public bool SelectOneInThreeFlag { get; set; }
        [ProtoMember(15)] public long ServerCurrentTime { get; set; }
        [ProtoMember(16)] public string ServerDNName { get; set; }
        [ProtoMember(17)] public int Strength { get; set; }
        [ProtoMember(18)] public double StrengthCountdown { get; set; }
        [ProtoMember(19)] public int VIPLevel { get; set; }
    }
    [ProtoContract]
    public class PlayerInfoReq
    {
        public const int CMD = 1279;
    }
    [ProtoContract]
    public class PlayerInitEndNtf
    {
        /// <summary>
        /// An empty notice: its CMD alone is the signal.
        /// </summary>
        public const int CMD = 1280;
    }
    [ProtoContract]
    public class PlayerLegacyPointNtf
    {
        public const int CMD = 1281;
        [ProtoMember(1)] public int LegacyPoint { get; set; }
    }
    [ProtoContract]
    public class PlayerLevelProfitGetAck
    {
        public const int CMD = 1282;
        /// <summary>
        /// Result decodes as 0 whenever the sender left it unset.
        /// </summary>
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ProfitTaken { get; set; }
        [ProtoMember(3)] public int ProfitTaken64 { get; set; }
    }
    [ProtoContract]
    public class PlayerLevelProfitGetReq
    {
        public const int CMD = 1283;
        /// <summary>
        /// An Index of 0 is not written, so the receiver sees the same thing whether 0 was sent or
        /// nothing was.
        /// </summary>
        [ProtoMember(1)] public int Index { get; set; }
    }
    [ProtoContract]
    public class PlayerLevelProfitInfoAck
    {
        public const int CMD = 1284;
        [ProtoMember(1)] public int ProfitTaken { get; set; }
        [ProtoMember(2)] public int ProfitTaken64 { get; set; }
    }
    [ProtoContract]
    public class PlayerLevelProfitInfoReq
    {
        public const int CMD = 1285;
    }
    [ProtoContract]
    public class PlayerMoneyInfoNtf
    {
        public const int CMD = 1286;
        [ProtoMember(1)] public int CurrentGameMoney { get; set; }
        [ProtoMember(2)] public int CurrentGoldMoney { get; set; }
    }
    [ProtoContract]
    public class PlayerNameChangeAck
    {
        public const int CMD = 1287;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public string NewName { get; set; }
    }
    [ProtoContract]
    public class PlayerNameChangeReq
    {
        public const int CMD = 1288;
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public bool NeedItem { get; set; }
    }
    [ProtoContract]
    public class PlayerSelectOneInThreeAck
    {
        public const int CMD = 1289;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class PlayerSelectOneInThreeReq
    {
        public const int CMD = 1290;
        [ProtoMember(1)] public int Index { get; set; }
    }
    [ProtoContract]
    public class PlayerSignInRewardAck
    {
        public const int CMD = 1291;
        [ProtoMember(1)] public int SignInfo { get; set; }
    }
    [ProtoContract]
    public class PlayerSignInRewardReq
    {
        public const int CMD = 1292;
    }
    [ProtoContract]
    public class PlayerSignInfoAck
    {
        public const int CMD = 1293;
        /// <summary>
        /// A false HasSignInToday is omitted on the wire and reads back as false.
        /// </summary>
        [ProtoMember(1)] public bool HasSignInToday { get; set; }
        [ProtoMember(2)] public int SignInfo { get; set; }
    }
    [ProtoContract]
    public class PlayerSignInfoReq
    {
        public const int CMD = 1294;
    }
    [ProtoContract]
    public class PlayerStrengthEnergyNtf
    {
        public const int CMD = 1295;
        [ProtoMember(1)] public int Energy { get; set; }
        /// <summary>
        /// This notice carries the same strength and energy pairs as PlayerInfoAck, but under
        /// different tags (Energy is tag 1 here and tag 2 there), so the values map by property.
        /// </summary>
        [ProtoMember(2)] public double EnergyCountdown { get; set; }
        [ProtoMember(3)] public int EnergySupplementCount { get; set; }
        [ProtoMember(4)] public int Strength { get; set; }
        [ProtoMember(5)] public double StrengthCountdown { get; set; }
        [ProtoMember(6)] public int StrengthSupplementCount { get; set; }
    }
    [ProtoContract]
    public class ServerDataInconsistentNtf
    {
        public const int CMD = 1312;
    }
    [ProtoContract]
    public class TimeLimitedGachaAck
    {
        /// <summary>
        /// Req and Ack codes do not sit a fixed distance apart. This Ack is 1324 while
        /// TimeLimitedGachaReq is 1329, so a reply's CMD cannot be computed from the request's.
        /// </summary>
        public const int CMD = 1324;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public long FreeGachaCountAddNextTime { get; set; }
        [ProtoMember(3)] public int GachaCountLeft { get; set; }
        [ProtoMember(4)] public int Rank { get; set; }
        /// <summary>
        /// RankList holds the same type at tag 5 here and at tag 7 in TimeLimitedGachaInfoAck.
        /// </summary>
        [ProtoMember(5)] public List<ProScoreRank> RankList { get; } = new List<ProScoreRank>();
        [ProtoMember(6)] public int Score { get; set; }
        [ProtoMember(7)] public int SuperRareGachaOutBurstCount { get; set; }
        [ProtoMember(8)] public List<string> CardInsIdList { get; } = new List<string>();
    }
    [ProtoContract]
    public class TimeLimitedGachaInfoAck
    {
        public const int CMD = 1325;
        /// <summary>
        /// ScoreReward is a nested contract; its tags 1 to 3 belong to it alone and do not clash
        /// with the outer message's tags.
        /// </summary>
        [ProtoContract]
        public class ScoreReward
        {
            [ProtoMember(1)] public int NeedScore { get; set; }
            [ProtoMember(2)] public int BoxId { get; set; }
            [ProtoMember(3)] public bool IsTaken { get; set; }
        }
        /// <summary>
        /// BonusBox is a repeated field of nested ScoreReward messages, each encoded as its own
        /// sub-message.
        /// </summary>
        [ProtoMember(1)] public List<TimeLimitedGachaInfoAck.ScoreReward> BonusBox { get; } = new List<TimeLimitedGachaInfoAck.ScoreReward>();
        [ProtoMember(2)] public long EndTime { get; set; }
        [ProtoMember(3)] public long FreeGachaCountAddNextTime { get; set; }
        [ProtoMember(4)] public int GachaCountLeft { get; set; }
        [ProtoMember(5)] public bool IsOpen { get; set; }
        [ProtoMember(6)] public int Rank { get; set; }
        [ProtoMember(7)] public List<ProScoreRank> RankList { get; } = new List<ProScoreRank>();
        [ProtoMember(8)] public string RankRewardDesc { get; set; }
        [ProtoMember(9)] public int Score { get; set; }
        [ProtoMember(10)] public long StartTime { get; set; }
        /// <summary>
        /// The List&lt;int&gt; is written with default protobuf-net settings, one tagged entry per
        /// item and not packed.
        /// </summary>
        [ProtoMember(11)] public List<int> SuperGachaCardList { get; } = new List<int>();
        [ProtoMember(12)] public int SuperRareGachaOutBurstCount { get; set; }
    }
    [ProtoContract]
    public class TimeLimitedGachaInfoReq
    {
        public const int CMD = 1326;
    }
    [ProtoContract]
    public class TimeLimitedGachaRankInfoAck
    {
        public const int CMD = 1327;
        [ProtoMember(1)] public List<ProScoreRank> RankList { get; } = new List<ProScoreRank>();
    }
    [ProtoContract]
    public class TimeLimitedGachaRankInfoReq
    {
        public const int CMD = 1328;
    }
    [ProtoContract]
    public class TimeLimitedGachaReq
    {
        public const int CMD = 1329;
        /// <summary>
        /// When IsContinuousGacha is false nothing is written, so the request body is empty.
        /// </summary>
        [ProtoMember(1)] public bool IsContinuousGacha { get; set; }
    }
    [ProtoContract]
    public class TimeLimitedScoreRewardAck
    {
        public const int CMD = 1330;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int RewardIndex { get; set; }
    }
    [ProtoContract]
    public class TimeLimitedScoreRewardReq
    {
        public const int CMD = 1331;
        [ProtoMember(1)] public int RewardIndex { get; set; }
    }
    [ProtoContract]
    public class TimeRewardAck
    {
        public const int CMD = 1332;
        /// <summary>
        /// The item list is rebuilt by appending on decode; it starts empty for every new instance.
        /// </summary>
        [ProtoMember(1)] public List<ProDropItemInfo> ItemList { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class TimeRewardNumberNtf
    {
        public const int CMD = 1333;
        [ProtoMember(1)] public int RewardNum { get; set; }
    }
    [ProtoContract]
    public class TimeRewardReq
    {
        public const int CMD = 1334;
    }
    [ProtoContract]
    public class UserChatAck
    {
        public const int CMD = 1345;
    }
    [ProtoContract]
    public class UserChatInfoNtf
    {
        public const int CMD = 1346;
        /// <summary>
        /// UserChatInfoNtf shares Content and Type with UserChatReq, but at different tags (Type is
        /// 3 in both, Content is 1 in both), with FromGuildTitleId in place of DestUserId at tag 2.
        /// </summary>
        [ProtoMember(1)] public string Content { get; set; }
        [ProtoMember(2)] public int FromGuildTitleId { get; set; }
        [ProtoMember(3)] public int Type { get; set; }
    }
    [ProtoContract]
    public class UserChatReq
    {
        public const int CMD = 1347;
        [ProtoMember(1)] public string Content { get; set; }
        /// <summary>
        /// A null DestUserId is not written and decodes as null.
        /// </summary>
        [ProtoMember(2)] public string DestUserId { get; set; }
        [ProtoMember(3)] public int Type { get; set; }
    }
    [ProtoContract]
    public class UserGuideAck
    {
        public const int CMD = 1348;
    }
    [ProtoContract]
    public class UserGuideReq
    {
        public const int CMD = 1349;
        /// <summary>
        /// A UserGuideId of 0 is omitted and reads back as 0.
        /// </summary>
        [ProtoMember(1)] public int UserGuideId { get; set; }
    }
}
