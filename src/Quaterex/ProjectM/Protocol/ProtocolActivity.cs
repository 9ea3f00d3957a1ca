/*
 * Declares activity messages as protobuf-net contracts: each top-level request or ack carries a
 * CMD constant, and its ProtoMember tags fix which wire field each property reads and writes. Most
 * messages come as an Ack and Req pair whose CMD numbers differ by one, with the Ack taking the
 * lower number; FightPowerGift has a Ntf between its two. Nested GiftInfo, GiftBoxInfo and
 * RemindItem classes, and the Pro* types, are the elements of repeated fields. Repeated fields are
 * get-only lists created with the object, so after decoding they are empty rather than null when
 * no items came.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    /// <summary>
    /// ProtoContract lets protobuf-net serialize the class; only members marked ProtoMember go on
    /// the wire, so the const CMD is never sent.
    /// </summary>
    [ProtoContract]
    public class ActivityRemindInfoAck
    {
        public const int CMD = 1015;
        [ProtoContract]
        public class RemindItem
        {
            /// <summary>
            /// Tag 1 here belongs to RemindItem's own numbering and is separate from the outer
            /// message's tag 1.
            /// </summary>
            [ProtoMember(1)] public int FunctionType { get; set; }
        }
        /// <summary>
        /// An ack with no items leaves ActiveList empty, not null, because the initializer builds
        /// the list with the object.
        /// </summary>
        [ProtoMember(1)] public List<RemindItem> ActiveList { get; } = new List<RemindItem>();
    }
    [ProtoContract]
    public class ActivityRemindInfoReq
    {
        /// <summary>
        /// ActivityRemindInfoReq has no ProtoMember, so it encodes to zero bytes and only its CMD
        /// tells it apart.
        /// </summary>
        public const int CMD = 1016;
    }
    [ProtoContract]
    public class ConsumeActiveInfoAck
    {
        public const int CMD = 1075;
        /// <summary>
        /// This GiftInfo is a distinct type from DailyRechargeActiveInfoAck.GiftInfo despite having
        /// the same fields, so a value of one cannot be assigned to the other.
        /// </summary>
        [ProtoContract]
        public class GiftInfo
        {
            [ProtoMember(1)] public int AchieveNum { get; set; }
            [ProtoMember(2)] public List<ProDropItemInfo> GiftContent { get; } = new List<ProDropItemInfo>();
            /// <summary>
            /// False is the default, so an absent field reads as not taken.
            /// </summary>
            [ProtoMember(3)] public bool IsTaken { get; set; }
        }
        [ProtoMember(1)] public int ActiveId { get; set; }
        [ProtoMember(2)] public int ConsumeTotalNum { get; set; }
        /// <summary>
        /// Tags follow the alphabetical order of the property names, ActiveId through StartTime; a
        /// new field needs an unused tag rather than a renumbering, or the other side would read
        /// old fields under the wrong names.
        /// </summary>
        [ProtoMember(3)] public long EndTime { get; set; }
        [ProtoMember(4)] public List<GiftInfo> GiftList { get; } = new List<GiftInfo>();
        [ProtoMember(5)] public long StartTime { get; set; }
    }
    [ProtoContract]
    public class ConsumeActiveInfoReq
    {
        public const int CMD = 1076;
    }
    [ProtoContract]
    public class ConsumeActiveRewardAck
    {
        public const int CMD = 1077;
        /// <summary>
        /// Result is a plain int, not an enum, so callers compare it against raw numbers.
        /// </summary>
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int AchieveNum { get; set; }
        [ProtoMember(3)] public List<ProDropItemInfo> Content { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class ConsumeActiveRewardReq
    {
        public const int CMD = 1078;
        /// <summary>
        /// AchieveNum is tag 1 in this request and tag 2 in the ack; tags are per message, so the
        /// two are not linked on the wire.
        /// </summary>
        [ProtoMember(1)] public int AchieveNum { get; set; }
    }
    [ProtoContract]
    public class DailyRechargeActiveInfoAck
    {
        public const int CMD = 1081;
        [ProtoContract]
        public class GiftInfo
        {
            [ProtoMember(1)] public int AchieveNum { get; set; }
            [ProtoMember(2)] public List<ProDropItemInfo> GiftContent { get; } = new List<ProDropItemInfo>();
            [ProtoMember(3)] public bool IsTaken { get; set; }
        }
        [ProtoMember(1)] public int ActiveId { get; set; }
        /// <summary>
        /// DailyRechargeNum takes tag 2, where the consume message has ConsumeTotalNum; otherwise
        /// the two acks share their shape.
        /// </summary>
        [ProtoMember(2)] public int DailyRechargeNum { get; set; }
        [ProtoMember(3)] public long EndTime { get; set; }
        [ProtoMember(4)] public List<GiftInfo> GiftList { get; } = new List<GiftInfo>();
        [ProtoMember(5)] public long StartTime { get; set; }
    }
    [ProtoContract]
    public class DailyRechargeActiveInfoReq
    {
        public const int CMD = 1082;
    }
    [ProtoContract]
    public class DailyRechargeActiveRewardAck
    {
        public const int CMD = 1083;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int AchieveNum { get; set; }
        /// <summary>
        /// The reward list is named GiftContent here but Content in ConsumeActiveRewardAck, both at
        /// tag 3.
        /// </summary>
        [ProtoMember(3)] public List<ProDropItemInfo> GiftContent { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class DailyRechargeActiveRewardReq
    {
        public const int CMD = 1084;
        [ProtoMember(1)] public int AchieveNum { get; set; }
    }
    [ProtoContract]
    public class DailyTaskBonusBoxAck
    {
        public const int CMD = 1085;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// BonusTaken is a single int in both DailyTaskBonusBoxAck and DailyTaskInfoAck, at tag 2
        /// here and tag 1 there.
        /// </summary>
        [ProtoMember(2)] public int BonusTaken { get; set; }
    }
    [ProtoContract]
    public class DailyTaskBonusBoxReq
    {
        public const int CMD = 1086;
        [ProtoMember(1)] public int BoxIndex { get; set; }
    }
    [ProtoContract]
    public class DailyTaskInfoAck
    {
        public const int CMD = 1087;
        [ProtoMember(1)] public int BonusTaken { get; set; }
        /// <summary>
        /// Each ProDailyTaskInfo entry carries its own Type, CompletedNumToday and HasRewarded.
        /// </summary>
        [ProtoMember(2)] public List<ProDailyTaskInfo> TaskInfo { get; } = new List<ProDailyTaskInfo>();
    }
    [ProtoContract]
    public class DailyTaskInfoReq
    {
        public const int CMD = 1088;
    }
    [ProtoContract]
    public class DailyTaskSingleRewardAck
    {
        public const int CMD = 1089;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<ProDropItemInfo> DropItem { get; } = new List<ProDropItemInfo>();
        /// <summary>
        /// TaskInfo is a single nested message; when absent it stays null, unlike the repeated
        /// DropItem list, which is empty.
        /// </summary>
        [ProtoMember(3)] public ProDailyTaskInfo TaskInfo { get; set; }
    }
    [ProtoContract]
    public class DailyTaskSingleRewardReq
    {
        public const int CMD = 1090;
        [ProtoMember(1)] public int Type { get; set; }
    }
    [ProtoContract]
    public class FightPowerGiftAck
    {
        public const int CMD = 1122;
        /// <summary>
        /// PlayerFightPowerGiftTaken is a 64-bit long, sent under tag 1 both in this ack and in
        /// FightPowerGiftInfoNtf.
        /// </summary>
        [ProtoMember(1)] public long PlayerFightPowerGiftTaken { get; set; }
        [ProtoMember(2)] public int Result { get; set; }
        [ProtoMember(3)] public List<ProDropItemInfo> ItemGet { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class FightPowerGiftInfoNtf
    {
        public const int CMD = 1123;
        [ProtoMember(1)] public long PlayerFightPowerGiftTaken { get; set; }
    }
    [ProtoContract]
    public class FightPowerGiftReq
    {
        public const int CMD = 1124;
        [ProtoMember(1)] public int Index { get; set; }
    }
    [ProtoContract]
    public class GameMoneySupplementAck
    {
        public const int CMD = 1127;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int CriticalTimes { get; set; }
        [ProtoMember(3)] public int GameMoneyGet { get; set; }
        [ProtoMember(4)] public int GameMoneySupplementCount { get; set; }
    }
    [ProtoContract]
    public class GameMoneySupplementReq
    {
        public const int CMD = 1128;
    }
    [ProtoContract]
    public class MesshallInfoAck
    {
        public const int CMD = 1241;
        /// <summary>
        /// Two independent bools; fields absent from the message read as false.
        /// </summary>
        [ProtoMember(1)] public bool FinishedLunch { get; set; }
        [ProtoMember(2)] public bool FinishedSupper { get; set; }
    }
    [ProtoContract]
    public class MesshallInfoReq
    {
        public const int CMD = 1242;
    }
    [ProtoContract]
    public class MesshallMealAck
    {
        public const int CMD = 1243;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// IsLunch and IsSupper are separate bools, so the ack can report both, either or neither,
        /// while the request sends only IsLunch.
        /// </summary>
        [ProtoMember(2)] public bool IsLunch { get; set; }
        [ProtoMember(3)] public bool IsSupper { get; set; }
        [ProtoMember(4)] public bool IsPacked { get; set; }
    }
    [ProtoContract]
    public class MesshallMealReq
    {
        public const int CMD = 1244;
        [ProtoMember(1)] public bool IsLunch { get; set; }
    }
    [ProtoContract]
    public class MonthVIPBounusAck
    {
        public const int CMD = 1245;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<ProDropItemInfo> Bonus { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class MonthVIPBounusReq
    {
        public const int CMD = 1246;
    }
    [ProtoContract]
    public class MonthVIPInfoAck
    {
        public const int CMD = 1247;
        [ProtoMember(1)] public List<ProDropItemInfo> Bonus { get; } = new List<ProDropItemInfo>();
        [ProtoMember(2)] public bool IsTodayBounsTaken { get; set; }
        [ProtoMember(3)] public int MonthVIPExpireDay { get; set; }
    }
    [ProtoContract]
    public class MonthVIPInfoReq
    {
        public const int CMD = 1248;
    }
    /// <summary>
    /// ProDailyTaskInfo has no CMD; it is used inside DailyTaskInfoAck and
    /// DailyTaskSingleRewardAck.
    /// </summary>
    [ProtoContract]
    public class ProDailyTaskInfo
    {
        [ProtoMember(1)] public int CompletedNumToday { get; set; }
        [ProtoMember(2)] public bool HasRewarded { get; set; }
        [ProtoMember(3)] public int Type { get; set; }
    }
    [ProtoContract]
    public class ProScoreRank
    {
        /// <summary>
        /// Name is a string; if the field is absent it keeps the property default, null, rather
        /// than an empty string.
        /// </summary>
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public int Score { get; set; }
    }
    [ProtoContract]
    public class ShortTermRechargeActiveGiftBoxOpenAck
    {
        public const int CMD = 1318;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int AchieveNum { get; set; }
        [ProtoMember(3)] public List<ProDropItemInfo> BoxContent { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class ShortTermRechargeActiveGiftBoxOpenReq
    {
        public const int CMD = 1319;
        [ProtoMember(1)] public int AchieveNum { get; set; }
    }
    [ProtoContract]
    public class ShortTermRechargeActiveInfoAck
    {
        public const int CMD = 1320;
        [ProtoContract]
        public class GiftBoxInfo
        {
            [ProtoMember(1)] public int AchieveNum { get; set; }
            [ProtoMember(2)] public List<ProDropItemInfo> BoxContent { get; } = new List<ProDropItemInfo>();
            [ProtoMember(3)] public bool IsOpen { get; set; }
        }
        [ProtoMember(1)] public int ActiveId { get; set; }
        [ProtoMember(2)] public long EndTime { get; set; }
        [ProtoMember(3)] public List<GiftBoxInfo> GiftBoxList { get; } = new List<GiftBoxInfo>();
        /// <summary>
        /// RechargeTotalNum sits at tag 4 and EndTime at tag 2, so the tags here differ from those
        /// in the consume and daily-recharge acks even where the fields match, because each message
        /// numbers its own names alphabetically.
        /// </summary>
        [ProtoMember(4)] public int RechargeTotalNum { get; set; }
        [ProtoMember(5)] public long StartTime { get; set; }
    }
    [ProtoContract]
    public class ShortTermRechargeActiveInfoReq
    {
        public const int CMD = 1321;
    }
    [ProtoContract]
    public class StrengthEnergySupplementAck
    {
        /// <summary>
        /// StrengthEnergySupplementAck has no members, so receiving it conveys nothing beyond its
        /// CMD.
        /// </summary>
        public const int CMD = 1322;
    }
    [ProtoContract]
    public class StrengthEnergySupplementReq
    {
        public const int CMD = 1323;
        /// <summary>
        /// Both flags can be set in one request.
        /// </summary>
        [ProtoMember(1)] public bool BuyEnergy { get; set; }
        [ProtoMember(2)] public bool BuyStrength { get; set; }
    }
    [ProtoContract]
    public class VIPProfitGiftGetAck
    {
        public const int CMD = 1350;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int GiftTakenDay { get; set; }
        [ProtoMember(3)] public List<ProDropItemInfo> ItemGet { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class VIPProfitGiftGetReq
    {
        public const int CMD = 1351;
    }
    [ProtoContract]
    public class VIPProfitProfitInfoAck
    {
        public const int CMD = 1352;
        [ProtoContract]
        public class GiftInfo
        {
            /// <summary>
            /// Here GiftContent is one ProDropItemInfo, not a list, and stays null when absent.
            /// </summary>
            [ProtoMember(1)] public ProDropItemInfo GiftContent { get; set; }
            [ProtoMember(2)] public int IndexDay { get; set; }
            [ProtoMember(3)] public bool IsTaken { get; set; }
        }
        /// <summary>
        /// FirstStageVIP and SecondStageVIP are separate bools, returned again by
        /// VIPProfitQualificateBuyAck.
        /// </summary>
        [ProtoMember(1)] public bool FirstStageVIP { get; set; }
        [ProtoMember(2)] public List<GiftInfo> GiftList { get; } = new List<GiftInfo>();
        [ProtoMember(3)] public bool HasTakeRewardToday { get; set; }
        [ProtoMember(4)] public bool SecondStageVIP { get; set; }
    }
    [ProtoContract]
    public class VIPProfitProfitInfoReq
    {
        public const int CMD = 1353;
    }
    [ProtoContract]
    public class VIPProfitQualificateBuyAck
    {
        public const int CMD = 1354;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public bool FirstStageVIP { get; set; }
        [ProtoMember(3)] public bool HasTakeRewardToday { get; set; }
        [ProtoMember(4)] public bool SecondStageVIP { get; set; }
    }
    [ProtoContract]
    public class VIPProfitQualificateBuyReq
    {
        public const int CMD = 1355;
        /// <summary>
        /// FirstStage is the request's only field; false is also what an absent field reads as, so
        /// the two cannot be told apart on the wire.
        /// </summary>
        [ProtoMember(1)] public bool FirstStage { get; set; }
    }
    [ProtoContract]
    public class YungongJuqiActiveCountPurchaseAck
    {
        public const int CMD = 1356;
        /// <summary>
        /// ResultCode has one member, SUCCESS, which C# numbers 0; Result is an int, so comparing
        /// needs a cast such as (int)ResultCode.SUCCESS.
        /// </summary>
        public enum ResultCode
        {
            SUCCESS,
        }
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ActiveCountLeft { get; set; }
        [ProtoMember(3)] public int ActiveCountPurchaseNum { get; set; }
    }
    [ProtoContract]
    public class YungongJuqiActiveCountPurchaseReq
    {
        public const int CMD = 1357;
    }
    [ProtoContract]
    public class YungongJuqiContentRefreshAck
    {
        public const int CMD = 1358;
        public enum ResultCode
        {
            SUCCESS,
        }
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<int> ContentList { get; } = new List<int>();
        [ProtoMember(3)] public int ContentRefreshNum { get; set; }
    }
    [ProtoContract]
    public class YungongJuqiContentRefreshReq
    {
        public const int CMD = 1359;
    }
    [ProtoContract]
    public class YungongJuqiInfoAck
    {
        public const int CMD = 1360;
        [ProtoMember(1)] public int ActiveCountLeft { get; set; }
        [ProtoMember(2)] public int ActiveCountPurchaseNum { get; set; }
        [ProtoMember(3)] public List<int> ContentList { get; } = new List<int>();
        [ProtoMember(4)] public int ContentRefreshNum { get; set; }
        /// <summary>
        /// The info ack and the select ack share these slot and state fields under different tags:
        /// for example, ZhenqiSlotMaxValue is tag 9 here and tag 12 in the select ack.
        /// </summary>
        [ProtoMember(5)] public int SelectXiulianDanStatusCount { get; set; }
        [ProtoMember(6)] public int State { get; set; }
        [ProtoMember(7)] public int StateLeftRound { get; set; }
        [ProtoMember(8)] public int ZhenqiSlotCurrValue { get; set; }
        [ProtoMember(9)] public int ZhenqiSlotMaxValue { get; set; }
    }
    [ProtoContract]
    public class YungongJuqiInfoReq
    {
        public const int CMD = 1361;
    }
    [ProtoContract]
    public class YungongJuqiSelectContentAck
    {
        public const int CMD = 1362;
        /// <summary>
        /// BOX_OVERFLOW_SUCCESS takes the value 1 from its declaration order, so a Result of 1
        /// matches it; inserting a member above it would shift that number.
        /// </summary>
        public enum ResultCode
        {
            SUCCESS,
            BOX_OVERFLOW_SUCCESS,
        }
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int ActiveCountLeft { get; set; }
        [ProtoMember(3)] public List<int> ContentIdList { get; } = new List<int>();
        [ProtoMember(4)] public bool IsCritical { get; set; }
        [ProtoMember(5)] public int SelectXiulianDanStatusCount { get; set; }
        [ProtoMember(6)] public int State { get; set; }
        [ProtoMember(7)] public bool StateChange { get; set; }
        [ProtoMember(8)] public int StateLeftRound { get; set; }
        [ProtoMember(9)] public int ZhenqiPoint { get; set; }
        [ProtoMember(10)] public int ZhenqiSlotAdd { get; set; }
        [ProtoMember(11)] public int ZhenqiSlotCurrValue { get; set; }
        [ProtoMember(12)] public int ZhenqiSlotMaxValue { get; set; }
    }
    [ProtoContract]
    public class YungongJuqiSelectContentReq
    {
        public const int CMD = 1363;
        [ProtoMember(1)] public int ContentId { get; set; }
        [ProtoMember(2)] public int Index { get; set; }
    }
}
