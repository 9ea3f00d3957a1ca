/*
 * Declares the protobuf-net message contracts for card, battle team slot, equip, kongfu, fragment
 * and gallery traffic, plus the Pro-prefixed payload types those messages carry. Each top-level
 * message holds a CMD constant. A const is not a ProtoMember, so that number never enters the
 * serialized body and has to travel beside it. Request and acknowledgement types mostly sit on
 * adjacent numbers with the Ack one lower: 1001 is AccompanyAutoEquipAck and 1002 is
 * AccompanyAutoEquipReq. Payload types have no CMD and appear only nested inside messages, as in
 * ProBattleSlotInfo holding ProCardDetailInfo, which in turn holds ProCardInfo.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    /// <summary>
    /// This type has no members, so it serializes to an empty body and carries meaning only through
    /// its CMD.
    /// </summary>
    [ProtoContract]
    public class AccompanyAutoEquipAck
    {
        /// <summary>
        /// Both ends identify this type by this value, so changing it breaks any peer still using
        /// the old number.
        /// </summary>
        public const int CMD = 1001;
    }
    [ProtoContract]
    public class AccompanyAutoEquipReq
    {
        public const int CMD = 1002;
        /// <summary>
        /// Only the tag number 1 goes on the wire. Renaming the property stays wire-compatible;
        /// renumbering the tag does not.
        /// </summary>
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
    }
    [ProtoContract]
    public class AccompanyEquipSetAck
    {
        public const int CMD = 1003;
    }
    [ProtoContract]
    public class AccompanyEquipSetReq
    {
        public const int CMD = 1004;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        /// <summary>
        /// Names one equip by its ulong instance id, while EquipSlotIndex gives the position inside
        /// the team slot it is placed into.
        /// </summary>
        [ProtoMember(2)] public ulong EquipInsId { get; set; }
        [ProtoMember(3)] public uint EquipSlotIndex { get; set; }
    }
    [ProtoContract]
    public class AccompanyEquipUnSetAck
    {
        public const int CMD = 1005;
        /// <summary>
        /// Under protobuf-net's default rules a zero Result is not written, so a receiver reading 0
        /// cannot tell it from a missing field.
        /// </summary>
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class AccompanyEquipUnSetReq
    {
        public const int CMD = 1006;
        /// <summary>
        /// Unlike AccompanyEquipSetReq, this request names only positions and carries no instance
        /// id for the equip being removed.
        /// </summary>
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        [ProtoMember(2)] public uint EquipSlotIndex { get; set; }
    }
    [ProtoContract]
    public class AccompanyKongfuSetAck
    {
        public const int CMD = 1007;
    }
    [ProtoContract]
    public class AccompanyKongfuSetReq
    {
        public const int CMD = 1008;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        /// <summary>
        /// Uses the same shape as AccompanyEquipSetReq: a ulong instance id paired with a uint slot
        /// index.
        /// </summary>
        [ProtoMember(2)] public ulong KongfuInsId { get; set; }
        [ProtoMember(3)] public uint KongfuSlotIndex { get; set; }
    }
    [ProtoContract]
    public class AccompanyKongfuUnSetAck
    {
        public const int CMD = 1009;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class AccompanyKongfuUnSetReq
    {
        public const int CMD = 1010;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        [ProtoMember(2)] public uint KongfuSlotIndex { get; set; }
    }
    [ProtoContract]
    public class AutoEquipAck
    {
        public const int CMD = 1041;
    }
    [ProtoContract]
    public class AutoEquipReq
    {
        public const int CMD = 1042;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
    }
    [ProtoContract]
    public class BattleTeamChangeAccompanyCardAck
    {
        public const int CMD = 1043;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class BattleTeamChangeAccompanyCardReq
    {
        public const int CMD = 1044;
        /// <summary>
        /// The card entering and the card leaving are both given by instance id, and Index selects
        /// the team position.
        /// </summary>
        [ProtoMember(1)] public ulong EnterCardInstanceId { get; set; }
        [ProtoMember(2)] public uint Index { get; set; }
        [ProtoMember(3)] public ulong LeaveCardInstanceId { get; set; }
    }
    [ProtoContract]
    public class BattleTeamChangeAck
    {
        public const int CMD = 1045;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class BattleTeamChangeCardReq
    {
        public const int CMD = 1046;
        [ProtoMember(1)] public ulong EnterCardInstanceId { get; set; }
        [ProtoMember(2)] public uint Index { get; set; }
        [ProtoMember(3)] public ulong LeaveCardInstanceId { get; set; }
    }
    [ProtoContract]
    public class CardBattleTeamInfoAck
    {
        public const int CMD = 1047;
        /// <summary>
        /// The list is getter-only and created here. protobuf-net adds decoded items to this
        /// existing list, and an empty list writes no bytes, so an empty team and an absent field
        /// look the same.
        /// </summary>
        [ProtoMember(1)] public List<ProBattleSlotInfo> Cards { get; } = new List<ProBattleSlotInfo>();
    }
    [ProtoContract]
    public class CardEmbattleAck
    {
        public const int CMD = 1048;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class CardEmbattleReq
    {
        public const int CMD = 1049;
        /// <summary>
        /// The three repeated fields are independent lists, and nothing in this type ties their
        /// lengths together. Any pairing of a team index, grid cell and card by position is left to
        /// sender and receiver.
        /// </summary>
        [ProtoMember(1)] public List<uint> BattleTeamIndex { get; } = new List<uint>();
        [ProtoMember(2)] public List<ProVector2D> CardGrid { get; } = new List<ProVector2D>();
        [ProtoMember(3)] public List<ulong> CardInstanceId { get; } = new List<ulong>();
    }
    [ProtoContract]
    public class CardEnhanceAck
    {
        public const int CMD = 1050;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ulong CardInstanceId { get; set; }
        [ProtoMember(3)] public int Exp { get; set; }
        [ProtoMember(4)] public int LegacyPoint { get; set; }
        [ProtoMember(5)] public int Level { get; set; }
    }
    [ProtoContract]
    public class CardEnhanceReq
    {
        public const int CMD = 1051;
        [ProtoMember(1)] public ulong CardInstanceId { get; set; }
        /// <summary>
        /// False is the default and is omitted from the body, so only a true IsContinuous adds
        /// bytes.
        /// </summary>
        [ProtoMember(2)] public bool IsContinuous { get; set; }
    }
    [ProtoContract]
    public class CardEvolutionAck
    {
        public const int CMD = 1052;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ulong CardInstanceId { get; set; }
        /// <summary>
        /// Replies with the card's resulting EvolutionLevel so the client can update without
        /// refetching the card.
        /// </summary>
        [ProtoMember(3)] public int EvolutionLevel { get; set; }
    }
    [ProtoContract]
    public class CardEvolutionReq
    {
        public const int CMD = 1053;
        [ProtoMember(1)] public ulong CardInstanceId { get; set; }
    }
    [ProtoContract]
    public class CardExpNtf
    {
        public const int CMD = 1054;
        /// <summary>
        /// The card is identified by instance id, and the notification carries its new Exp and
        /// Level values.
        /// </summary>
        [ProtoMember(1)] public ulong CardInstanceId { get; set; }
        [ProtoMember(2)] public int Exp { get; set; }
        [ProtoMember(3)] public int Level { get; set; }
    }
    [ProtoContract]
    public class CardFragmentCombineAck
    {
        public const int CMD = 1055;
    }
    [ProtoContract]
    public class CardFragmentCombineReq
    {
        public const int CMD = 1056;
        [ProtoMember(1)] public int FragmentCardId { get; set; }
    }
    [ProtoContract]
    public class CardFragmentUpdateNtf
    {
        public const int CMD = 1057;
        /// <summary>
        /// If the field is absent from the body, Fragment stays null after deserializing, so
        /// readers should check it before use.
        /// </summary>
        [ProtoMember(1)] public ProCardFragmentInfo Fragment { get; set; }
    }
    [ProtoContract]
    public class CardFragmentsInfoAck
    {
        public const int CMD = 1058;
        /// <summary>
        /// Despite its singular name, Fragment is a repeated field holding every fragment entry the
        /// reply sends.
        /// </summary>
        [ProtoMember(1)] public List<ProCardFragmentInfo> Fragment { get; } = new List<ProCardFragmentInfo>();
    }
    [ProtoContract]
    public class CardGetNtf
    {
        public const int CMD = 1059;
        [ProtoMember(1)] public List<ProCardInfo> Cards { get; } = new List<ProCardInfo>();
    }
    [ProtoContract]
    public class CardJinMaiChongXueAck
    {
        public const int CMD = 1060;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ulong CardInstanceId { get; set; }
        [ProtoMember(3)] public int CardXueWeiId { get; set; }
        [ProtoMember(4)] public uint PassStatus { get; set; }
    }
    [ProtoContract]
    public class CardJinMaiChongXueReq
    {
        public const int CMD = 1061;
        [ProtoMember(1)] public ulong CardInstanceId { get; set; }
        [ProtoMember(2)] public uint CardXueWeiId { get; set; }
    }
    [ProtoContract]
    public class CardOverFlyAck
    {
        public const int CMD = 1062;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ulong CardInstanceId { get; set; }
        [ProtoMember(3)] public int OverFlyLevel { get; set; }
    }
    [ProtoContract]
    public class CardOverFlyReq
    {
        public const int CMD = 1063;
        [ProtoMember(1)] public ulong CardInstanceId { get; set; }
    }
    [ProtoContract]
    public class CardRebornAck
    {
        public const int CMD = 1064;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ulong CardInstanceId { get; set; }
        [ProtoMember(3)] public int EvolutionLevel { get; set; }
        [ProtoMember(4)] public int Exp { get; set; }
        [ProtoMember(5)] public int Level { get; set; }
        /// <summary>
        /// Returns the card's resulting EvolutionLevel, Exp, Level and OverFlyLevel together in one
        /// reply.
        /// </summary>
        [ProtoMember(6)] public int OverFlyLevel { get; set; }
    }
    [ProtoContract]
    public class CardRebornReq
    {
        public const int CMD = 1065;
        [ProtoMember(1)] public ulong CardInstanceId { get; set; }
    }
    [ProtoContract]
    public class CardRemoveNtf
    {
        public const int CMD = 1066;
        /// <summary>
        /// A single notification can remove several cards, and an empty list serializes to nothing.
        /// </summary>
        [ProtoMember(1)] public List<ulong> CardInstanceId { get; } = new List<ulong>();
    }
    [ProtoContract]
    public class CardSacrificeAck
    {
        public const int CMD = 1067;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class CardSacrificeReq
    {
        public const int CMD = 1068;
        [ProtoMember(1)] public List<ulong> CardInstanceId { get; } = new List<ulong>();
    }
    [ProtoContract]
    public class CardSellAck
    {
        public const int CMD = 1069;
    }
    [ProtoContract]
    public class CardSellReq
    {
        public const int CMD = 1070;
        [ProtoMember(1)] public List<ulong> CardInstanceId { get; } = new List<ulong>();
    }
    [ProtoContract]
    public class CardSetLockAck
    {
        public const int CMD = 1071;
        /// <summary>
        /// The acknowledgement repeats the request's InstanceId and IsLock fields under the same
        /// tag numbers.
        /// </summary>
        [ProtoMember(1)] public ulong InstanceId { get; set; }
        [ProtoMember(2)] public bool IsLock { get; set; }
    }
    [ProtoContract]
    public class CardSetLockReq
    {
        public const int CMD = 1072;
        [ProtoMember(1)] public ulong InstanceId { get; set; }
        [ProtoMember(2)] public bool IsLock { get; set; }
    }
    [ProtoContract]
    public class CardsListAck
    {
        public const int CMD = 1073;
        [ProtoMember(1)] public List<ProCardInfo> Cards { get; } = new List<ProCardInfo>();
    }
    [ProtoContract]
    public class GalleryInfoAck
    {
        public const int CMD = 1125;
        /// <summary>
        /// These lists hold int ids of the same type as CardId, not the ulong instance ids used by
        /// the other messages.
        /// </summary>
        [ProtoMember(1)] public List<int> Cards { get; } = new List<int>();
        [ProtoMember(2)] public List<int> Kongfu { get; } = new List<int>();
        [ProtoMember(3)] public List<int> Equips { get; } = new List<int>();
    }
    [ProtoContract]
    public class GalleryInfoReq
    {
        public const int CMD = 1126;
    }
    [ProtoContract]
    public class ProBattleSlotInfo
    {
        /// <summary>
        /// Card and Grid are nested messages and stay null when their field is missing. Index is a
        /// plain uint that defaults to 0.
        /// </summary>
        [ProtoMember(1)] public ProCardDetailInfo Card { get; set; }
        [ProtoMember(2)] public ProVector2D Grid { get; set; }
        [ProtoMember(3)] public uint Index { get; set; }
    }
    [ProtoContract]
    public class ProCardDetailInfo
    {
        /// <summary>
        /// Tags 1 to 3 describe the accompanying card and its gear, and tags 4 to 6 describe the
        /// slot's own card with the same three shapes.
        /// </summary>
        [ProtoMember(1)] public ProCardInfo AccompanyCard { get; set; }
        [ProtoMember(2)] public List<ProEquipInfo> AccompanyEquip { get; } = new List<ProEquipInfo>();
        [ProtoMember(3)] public List<ProKongfuInfo> AccompanyKongfu { get; } = new List<ProKongfuInfo>();
        [ProtoMember(4)] public ProCardInfo Card { get; set; }
        [ProtoMember(5)] public List<ProEquipInfo> Equip { get; } = new List<ProEquipInfo>();
        [ProtoMember(6)] public List<ProKongfuInfo> Kongfu { get; } = new List<ProKongfuInfo>();
    }
    [ProtoContract]
    public class ProCardFragmentInfo
    {
        [ProtoMember(1)] public int CardId { get; set; }
        /// <summary>
        /// CollectCount is unsigned, so a fragment count can never go below zero.
        /// </summary>
        [ProtoMember(2)] public uint CollectCount { get; set; }
    }
    [ProtoContract]
    public class ProCardInfo
    {
        /// <summary>
        /// CardId is an int type id shared by every copy of a card, while InstanceId at tag 4 is
        /// the ulong that identifies one owned copy.
        /// </summary>
        [ProtoMember(1)] public int CardId { get; set; }
        [ProtoMember(2)] public uint EvolutionLevel { get; set; }
        [ProtoMember(3)] public int Exp { get; set; }
        [ProtoMember(4)] public ulong InstanceId { get; set; }
        [ProtoMember(5)] public bool IsLock { get; set; }
        [ProtoMember(6)] public bool IsSFExpress { get; set; }
        /// <summary>
        /// Level is uint here but int in CardExpNtf, CardEnhanceAck and CardRebornAck, so moving a
        /// value between them needs a cast.
        /// </summary>
        [ProtoMember(7)] public uint Level { get; set; }
        [ProtoMember(8)] public int OverFlyLevel { get; set; }
        [ProtoMember(9)] public int XueweiId { get; set; }
    }
    [ProtoContract]
    public class SellLowStarCardOrEquipOnceAck
    {
        public const int CMD = 1310;
    }
    [ProtoContract]
    public class SellLowStarCardOrEquipOnceReq
    {
        public const int CMD = 1311;
        /// <summary>
        /// Two independent flags select whether cards, equips, both or neither are included in the
        /// request.
        /// </summary>
        [ProtoMember(1)] public bool Card { get; set; }
        [ProtoMember(2)] public bool Equip { get; set; }
    }
}
