/*
 * Declares protobuf-net message contracts for mail, mall items, mall gacha, recharge, the mystery
 * merchant, recharge-activity gift boxes, SF express task slots and shops. Classes with a CMD
 * constant are whole messages. ProMailBriefInfo, ProMailDetailInfo, ProRechargeInfo and
 * ProSFExpressTaskSlotInfo have none and appear only as members of other messages, as do the
 * nested ProMallItem, GiftBoxInfo and ShopItem. Every member is matched on the wire by its
 * ProtoMember tag, and default values (0, false, null) are not written. A message whose members
 * are all at their defaults therefore encodes to an empty body.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    [ProtoContract]
    public class MailAttachmentAck
    {
        public const int CMD = 1221;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// InstanceId is a ulong written as an unsigned varint, so values above long.MaxValue
        /// decode intact; MailAttachmentReq, MailDetailInfoReq and both mail records use the same
        /// type.
        /// </summary>
        [ProtoMember(2)] public ulong InstanceId { get; set; }
    }
    [ProtoContract]
    public class MailAttachmentCollectionAllAck
    {
        public const int CMD = 1222;
        /// <summary>
        /// Count is its own field, and nothing in the type keeps it equal to the number of entries
        /// in Attachment.
        /// </summary>
        [ProtoMember(1)] public List<ProDropItemInfo> Attachment { get; } = new List<ProDropItemInfo>();
        [ProtoMember(2)] public int Count { get; set; }
    }
    [ProtoContract]
    public class MailAttachmentCollectionAllReq
    {
        public const int CMD = 1223;
    }
    [ProtoContract]
    public class MailAttachmentReq
    {
        public const int CMD = 1224;
        [ProtoMember(1)] public ulong InstanceId { get; set; }
    }
    [ProtoContract]
    public class MailBriefListAck
    {
        public const int CMD = 1225;
        [ProtoMember(1)] public List<ProMailBriefInfo> MailList { get; } = new List<ProMailBriefInfo>();
    }
    [ProtoContract]
    public class MailBriefListReq
    {
        public const int CMD = 1226;
    }
    [ProtoContract]
    public class MailDetailInfoAck
    {
        public const int CMD = 1227;
        /// <summary>
        /// MailInfo is a sub-message; when it is absent it decodes as null, so read Result before
        /// dereferencing it.
        /// </summary>
        [ProtoMember(1)] public ProMailDetailInfo MailInfo { get; set; }
        [ProtoMember(2)] public int Result { get; set; }
    }
    [ProtoContract]
    public class MailDetailInfoReq
    {
        public const int CMD = 1228;
        [ProtoMember(1)] public ulong InstanceId { get; set; }
    }
    [ProtoContract]
    public class MallGachaAck
    {
        public const int CMD = 1229;
        /// <summary>
        /// These seven members match tags 3 to 9 of MallInfoAck shifted down by two:
        /// GachaCountAddNextTime is tag 1 here and tag 3 there.
        /// </summary>
        [ProtoMember(1)] public long GachaCountAddNextTime { get; set; }
        [ProtoMember(2)] public int GachaCountLeft { get; set; }
        [ProtoMember(3)] public long RareGachaCountAddNextTime { get; set; }
        [ProtoMember(4)] public int RareGachaCountLeft { get; set; }
        [ProtoMember(5)] public long SuperRareGachaCountAddNextTime { get; set; }
        [ProtoMember(6)] public int SuperRareGachaCountLeft { get; set; }
        [ProtoMember(7)] public int SuperRareGachaOutBurstCount { get; set; }
    }
    [ProtoContract]
    public class MallGachaReq
    {
        public const int CMD = 1230;
        /// <summary>
        /// A GachaType of 0 is not written, so such a request is an empty body.
        /// </summary>
        [ProtoMember(1)] public int GachaType { get; set; }
    }
    [ProtoContract]
    public class MallInfoAck
    {
        public const int CMD = 1231;
        [ProtoMember(1)] public List<ProRechargeInfo> RechargeList { get; } = new List<ProRechargeInfo>();
        [ProtoMember(2)] public int RechargeNum { get; set; }
        [ProtoMember(3)] public long GachaCountAddNextTime { get; set; }
        [ProtoMember(4)] public int GachaCountLeft { get; set; }
        [ProtoMember(5)] public long RareGachaCountAddNextTime { get; set; }
        [ProtoMember(6)] public int RareGachaCountLeft { get; set; }
        [ProtoMember(7)] public long SuperRareGachaCountAddNextTime { get; set; }
        [ProtoMember(8)] public int SuperRareGachaCountLeft { get; set; }
        [ProtoMember(9)] public int SuperRareGachaOutBurstCount { get; set; }
    }
    [ProtoContract]
    public class MallInfoReq
    {
        public const int CMD = 1232;
    }
    [ProtoContract]
    public class MallItemListAck
    {
        public const int CMD = 1233;
        /// <summary>
        /// ProMallItem is nested and has no CMD. Its tags 1 to 15 are local to it, so tag 1 here is
        /// CurrentPrice while tag 1 of the outer message is DiscountMallEndTime.
        /// </summary>
        [ProtoContract]
        public class ProMallItem
        {
            [ProtoMember(1)] public int CurrentPrice { get; set; }
            [ProtoMember(2)] public int ItemId { get; set; }
            [ProtoMember(3)] public int ItemNum { get; set; }
            [ProtoMember(4)] public long ItemOnlineEndTime { get; set; }
            [ProtoMember(5)] public int ItemType { get; set; }
            [ProtoMember(6)] public int MallItemId { get; set; }
            [ProtoMember(7)] public string MallItemTag { get; set; }
            [ProtoMember(8)] public int OriginalPrice { get; set; }
            [ProtoMember(9)] public int PurchasePlayerLevelLimit { get; set; }
            [ProtoMember(10)] public int PurchaseVIPLevelLimit { get; set; }
            [ProtoMember(11)] public int SortID { get; set; }
            /// <summary>
            /// The Today and Total counters and their maxima travel as plain ints; nothing in the
            /// contract enforces any relation between them.
            /// </summary>
            [ProtoMember(12)] public int TodayPurchaseMax { get; set; }
            [ProtoMember(13)] public int TodayPurchaseNum { get; set; }
            [ProtoMember(14)] public int TotalPurchaseMax { get; set; }
            [ProtoMember(15)] public int TotalPurchaseNum { get; set; }
        }
        [ProtoMember(1)] public long DiscountMallEndTime { get; set; }
        [ProtoMember(2)] public long DiscountMallStartTime { get; set; }
        [ProtoMember(3)] public List<MallItemListAck.ProMallItem> ItemList { get; } = new List<MallItemListAck.ProMallItem>();
        /// <summary>
        /// MallItemType is tag 4 here but tag 1 in MallItemListReq and tag 3 in
        /// MallItemPurchaseAck; copy it between messages by property.
        /// </summary>
        [ProtoMember(4)] public int MallItemType { get; set; }
    }
    [ProtoContract]
    public class MallItemListReq
    {
        public const int CMD = 1234;
        [ProtoMember(1)] public int MallItemType { get; set; }
    }
    [ProtoContract]
    public class MallItemPurchaseAck
    {
        public const int CMD = 1235;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public int MallItemId { get; set; }
        [ProtoMember(3)] public int MallItemType { get; set; }
        [ProtoMember(4)] public int TodayPurchaseNum { get; set; }
        [ProtoMember(5)] public int TotalPurchaseNum { get; set; }
    }
    [ProtoContract]
    public class MallItemPurchaseReq
    {
        public const int CMD = 1236;
        [ProtoMember(1)] public int MallItemId { get; set; }
        /// <summary>
        /// A PurchaseCount of 0 is omitted and decodes as 0.
        /// </summary>
        [ProtoMember(2)] public int PurchaseCount { get; set; }
    }
    [ProtoContract]
    public class MallRechargeAck
    {
        public const int CMD = 1237;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// RechargeList uses ProRechargeInfo, the same record type as MallInfoAck's tag 1.
        /// </summary>
        [ProtoMember(2)] public List<ProRechargeInfo> RechargeList { get; } = new List<ProRechargeInfo>();
        [ProtoMember(3)] public int RechargeNum { get; set; }
        [ProtoMember(4)] public int VIPLevel { get; set; }
    }
    [ProtoContract]
    public class MallRechargeOrderSerialAck
    {
        public const int CMD = 1238;
        /// <summary>
        /// A null OrderSerial is not written and comes back null.
        /// </summary>
        [ProtoMember(1)] public string OrderSerial { get; set; }
    }
    [ProtoContract]
    public class MallRechargeOrderSerialReq
    {
        /// <summary>
        /// An empty request; the CMD alone carries it.
        /// </summary>
        public const int CMD = 1239;
    }
    [ProtoContract]
    public class MallRechargeReq
    {
        public const int CMD = 1240;
        [ProtoMember(1)] public int RechargeId { get; set; }
    }
    [ProtoContract]
    public class MysteryBussinessmanForeverSummonAck
    {
        public const int CMD = 1249;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// The leave time is a long written as a varint, so negative values take ten bytes.
        /// </summary>
        [ProtoMember(2)] public long MysteryBussinessmanLeaveTime { get; set; }
    }
    [ProtoContract]
    public class MysteryBussinessmanForeverSummonReq
    {
        public const int CMD = 1250;
    }
    [ProtoContract]
    public class MysteryBussinessmanOccurNtf
    {
        public const int CMD = 1251;
        [ProtoMember(1)] public long MysteryBussinessmanLeaveTime { get; set; }
    }
    [ProtoContract]
    public class MysteryBussinessmanRefreshReq
    {
        public const int CMD = 1252;
    }
    [ProtoContract]
    public class NewMailReceiveNtf
    {
        /// <summary>
        /// An empty notice: receiving the CMD is the whole message.
        /// </summary>
        public const int CMD = 1253;
    }
    [ProtoContract]
    public class ProMailBriefInfo
    {
        /// <summary>
        /// ProMailBriefInfo is the list record in MailBriefListAck and has no CMD of its own.
        /// </summary>
        [ProtoMember(1)] public int ConfigId { get; set; }
        [ProtoMember(2)] public ulong InstanceId { get; set; }
        [ProtoMember(3)] public bool IsAttach { get; set; }
        [ProtoMember(4)] public bool IsRead { get; set; }
    }
    [ProtoContract]
    public class ProMailDetailInfo
    {
        /// <summary>
        /// The brief and detail records share three fields under different tags. ConfigId is tag 1
        /// in the brief and tag 4 here, and IsRead is tag 4 there and tag 3 here; only InstanceId
        /// is tag 2 in both.
        /// </summary>
        [ProtoMember(1)] public bool DeleteAfterRead { get; set; }
        [ProtoMember(2)] public ulong InstanceId { get; set; }
        [ProtoMember(3)] public bool IsRead { get; set; }
        [ProtoMember(4)] public int ConfigId { get; set; }
    }
    [ProtoContract]
    public class ProRechargeInfo
    {
        /// <summary>
        /// ProRechargeInfo pairs a config id with a flag. A false HasRecharged is omitted and reads
        /// back as false.
        /// </summary>
        [ProtoMember(1)] public bool HasRecharged { get; set; }
        [ProtoMember(2)] public int RechargeConfigId { get; set; }
    }
    [ProtoContract]
    public class ProSFExpressTaskSlotInfo
    {
        /// <summary>
        /// CardInsId is a repeated ulong, and SFExpressTaskSlotStartReq sends the same type at the
        /// same tag 1.
        /// </summary>
        [ProtoMember(1)] public List<ulong> CardInsId { get; } = new List<ulong>();
        [ProtoMember(2)] public int CompleteStar { get; set; }
        [ProtoMember(3)] public long CompleteTime { get; set; }
        [ProtoMember(4)] public int Index { get; set; }
        [ProtoMember(5)] public int State { get; set; }
        [ProtoMember(6)] public int TaskId { get; set; }
    }
    [ProtoContract]
    public class RechargeActiveGiftBoxOpenAck
    {
        public const int CMD = 1296;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// AchieveNum is tag 2 here but tag 1 in RechargeActiveGiftBoxOpenReq.
        /// </summary>
        [ProtoMember(2)] public int AchieveNum { get; set; }
        [ProtoMember(3)] public List<ProDropItemInfo> BoxContent { get; } = new List<ProDropItemInfo>();
    }
    [ProtoContract]
    public class RechargeActiveGiftBoxOpenReq
    {
        public const int CMD = 1297;
        [ProtoMember(1)] public int AchieveNum { get; set; }
    }
    [ProtoContract]
    public class RechargeActiveInfoAck
    {
        public const int CMD = 1298;
        /// <summary>
        /// GiftBoxInfo is nested inside RechargeActiveInfoAck; each entry in GiftBoxList is encoded
        /// as its own sub-message with its own BoxContent list.
        /// </summary>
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
        [ProtoMember(4)] public int RechargeTotalNum { get; set; }
        [ProtoMember(5)] public long StartTime { get; set; }
    }
    [ProtoContract]
    public class RechargeActiveInfoReq
    {
        public const int CMD = 1299;
    }
    [ProtoContract]
    public class SFExpressInfoAck
    {
        public const int CMD = 1300;
        /// <summary>
        /// TaskSlotList holds ProSFExpressTaskSlotInfo records and is empty, not null, when none
        /// arrive.
        /// </summary>
        [ProtoMember(1)] public List<ProSFExpressTaskSlotInfo> TaskSlotList { get; } = new List<ProSFExpressTaskSlotInfo>();
    }
    [ProtoContract]
    public class SFExpressInfoReq
    {
        public const int CMD = 1301;
    }
    [ProtoContract]
    public class SFExpressRefreshAck
    {
        public const int CMD = 1302;
        /// <summary>
        /// SFExpressRefreshAck and SFExpressTaskListAck have identical layouts (int, int, repeated
        /// int at tags 1 to 3), so their bodies are interchangeable; only the CMD says which one
        /// arrived.
        /// </summary>
        [ProtoMember(1)] public int FreeRefreshNumLeft { get; set; }
        [ProtoMember(2)] public int GoldRefreshNum { get; set; }
        [ProtoMember(3)] public List<int> TaskList { get; } = new List<int>();
    }
    [ProtoContract]
    public class SFExpressRefreshReq
    {
        public const int CMD = 1303;
        /// <summary>
        /// When IsGoldRefresh is false the request body is empty.
        /// </summary>
        [ProtoMember(1)] public bool IsGoldRefresh { get; set; }
    }
    [ProtoContract]
    public class SFExpressTaskListAck
    {
        public const int CMD = 1304;
        [ProtoMember(1)] public int FreeRefreshNumLeft { get; set; }
        [ProtoMember(2)] public int GoldRefreshNum { get; set; }
        [ProtoMember(3)] public List<int> TaskList { get; } = new List<int>();
    }
    [ProtoContract]
    public class SFExpressTaskListReq
    {
        public const int CMD = 1305;
        [ProtoMember(1)] public int Index { get; set; }
    }
    [ProtoContract]
    public class SFExpressTaskSlotEndAck
    {
        public const int CMD = 1306;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// Index and Result default to 0 and are omitted when 0.
        /// </summary>
        [ProtoMember(2)] public int Index { get; set; }
    }
    [ProtoContract]
    public class SFExpressTaskSlotEndReq
    {
        public const int CMD = 1307;
        [ProtoMember(1)] public int Index { get; set; }
    }
    [ProtoContract]
    public class SFExpressTaskSlotStartAck
    {
        public const int CMD = 1308;
        [ProtoMember(1)] public int Result { get; set; }
        /// <summary>
        /// Info is a sub-message and decodes as null when the sender left it out.
        /// </summary>
        [ProtoMember(2)] public ProSFExpressTaskSlotInfo Info { get; set; }
    }
    [ProtoContract]
    public class SFExpressTaskSlotStartReq
    {
        public const int CMD = 1309;
        /// <summary>
        /// The request lists card ids before Index and TaskId, but the tags fix their wire
        /// identity, not their written order.
        /// </summary>
        [ProtoMember(1)] public List<ulong> CardInsId { get; } = new List<ulong>();
        [ProtoMember(2)] public int Index { get; set; }
        [ProtoMember(3)] public int TaskId { get; set; }
    }
    [ProtoContract]
    public class ShopExchangeAck
    {
        public const int CMD = 1313;
        /// <summary>
        /// Result decodes as 0 when unset, the same as a sent 0.
        /// </summary>
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public bool IsSellout { get; set; }
        [ProtoMember(3)] public int ShopItemId { get; set; }
        [ProtoMember(4)] public int ShopItemIndex { get; set; }
        [ProtoMember(5)] public int ShopType { get; set; }
        [ProtoMember(6)] public int TodayExchangeNum { get; set; }
        [ProtoMember(7)] public int TotalExchangeNum { get; set; }
    }
    [ProtoContract]
    public class ShopExchangeReq
    {
        public const int CMD = 1314;
        /// <summary>
        /// The request's tags differ from ShopExchangeAck's: ShopItemId is tag 2 here and tag 3
        /// there, and ShopType is tag 4 here and tag 5 there.
        /// </summary>
        [ProtoMember(1)] public int ExchangeCount { get; set; }
        [ProtoMember(2)] public int ShopItemId { get; set; }
        [ProtoMember(3)] public int ShopItemIndex { get; set; }
        [ProtoMember(4)] public int ShopType { get; set; }
    }
    [ProtoContract]
    public class ShopListAck
    {
        public const int CMD = 1315;
        /// <summary>
        /// ShopItem is nested in ShopListAck; its Index, IsSellout and counters mirror
        /// ShopExchangeAck's fields under different tags.
        /// </summary>
        [ProtoContract]
        public class ShopItem
        {
            [ProtoMember(1)] public int Index { get; set; }
            [ProtoMember(2)] public bool IsSellout { get; set; }
            [ProtoMember(3)] public int ShopItemId { get; set; }
            [ProtoMember(4)] public int TodayExchangeNum { get; set; }
            [ProtoMember(5)] public int TotalExchangeNum { get; set; }
        }
        [ProtoMember(1)] public int ContributeRefreshNum { get; set; }
        [ProtoMember(2)] public int FreeRefreshNum { get; set; }
        [ProtoMember(3)] public int GoldRefreshNum { get; set; }
        [ProtoMember(4)] public List<ShopListAck.ShopItem> Item { get; } = new List<ShopListAck.ShopItem>();
        [ProtoMember(5)] public long MysteryBussinessmanLeaveTime { get; set; }
        /// <summary>
        /// NeedCurrency is a single sub-message and decodes as null when absent.
        /// </summary>
        [ProtoMember(6)] public ProCurrencyInfo NeedCurrency { get; set; }
        [ProtoMember(7)] public long NextFreeRefreshTime { get; set; }
        [ProtoMember(8)] public int ShopType { get; set; }
    }
    [ProtoContract]
    public class ShopListReq
    {
        public const int CMD = 1316;
        /// <summary>
        /// A ShopType of 0 is not written, so such a request has an empty body.
        /// </summary>
        [ProtoMember(1)] public int ShopType { get; set; }
    }
    [ProtoContract]
    public class ShopMysteryRefreshReq
    {
        public const int CMD = 1317;
        /// <summary>
        /// With both flags false, nothing is written and the body is empty.
        /// </summary>
        [ProtoMember(1)] public bool IsGoldRefresh { get; set; }
        [ProtoMember(2)] public bool IsItemRefresh { get; set; }
    }
}
