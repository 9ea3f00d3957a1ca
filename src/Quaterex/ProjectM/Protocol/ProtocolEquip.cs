/*
 * Protobuf-net message contracts for equipment and items: requests (Req) to decompose, enhance,
 * reform, sell, set and unset equipment and to use items, the matching answers (Ack), and notices
 * (Ntf) of gains, removals and updates. Each class has a const CMD that protobuf-net does not
 * serialize, so the id is not part of the message body. The ProtoMember numbers fix the wire tags,
 * and changing a tag or its type breaks decoding with peers built against the old layout.
 * Equipment is addressed by a 64-bit instance id, which is separate from the int EquipId, and the
 * Pro* records at the end are shared by the list and notice messages.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    [ProtoContract]
    public class EquipDecomposeAck
    {
        public const int CMD = 1099;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class EquipDecomposeReq
    {
        public const int CMD = 1100;
        /// <summary>
        /// This get-only list is created at construction and protobuf-net adds decoded ids to it,
        /// so it is never null. Callers fill it with Add because it cannot be assigned. An empty
        /// list writes no field and decodes as empty again. The other list members in these files
        /// follow the same pattern.
        /// </summary>
        [ProtoMember(1)] public List<ulong> EquipInsIdList { get; } = new List<ulong>();
    }
    /// <summary>
    /// This message holds the same three values as ProEquipInfo, but under tags 2, 3 and 4 instead
    /// of 1, 2 and 4. The two messages therefore cannot decode each other's bytes.
    /// </summary>
    [ProtoContract]
    public class EquipEnhanceAck
    {
        public const int CMD = 1101;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public uint EnhanceGameMoney { get; set; }
        [ProtoMember(3)] public uint EnhanceLevel { get; set; }
        [ProtoMember(4)] public ulong EquipInstanceId { get; set; }
    }
    [ProtoContract]
    public class EquipEnhanceReq
    {
        public const int CMD = 1102;
        [ProtoMember(1)] public ulong EquipInsId { get; set; }
        [ProtoMember(2)] public bool IsAuto { get; set; }
    }
    [ProtoContract]
    public class EquipFragmentCombineAck
    {
        public const int CMD = 1103;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class EquipFragmentCombineReq
    {
        public const int CMD = 1104;
        [ProtoMember(1)] public int EquipId { get; set; }
    }
    [ProtoContract]
    public class EquipFragmentListAck
    {
        public const int CMD = 1105;
        [ProtoMember(1)] public List<ProEquipFragmentInfo> Fragment { get; } = new List<ProEquipFragmentInfo>();
    }
    [ProtoContract]
    public class EquipFragmentUpdateNtf
    {
        public const int CMD = 1106;
        [ProtoMember(1)] public ProEquipFragmentInfo Fragment { get; set; }
    }
    [ProtoContract]
    public class EquipGetNtf
    {
        public const int CMD = 1107;
        [ProtoMember(1)] public List<ProEquipInfo> Equips { get; } = new List<ProEquipInfo>();
    }
    [ProtoContract]
    public class EquipListAck
    {
        public const int CMD = 1108;
        [ProtoMember(1)] public List<ProEquipInfo> Equip { get; } = new List<ProEquipInfo>();
    }
    /// <summary>
    /// The reform stats come back as a nested ProEquipReformInfo, which decodes as null when tag 2
    /// is absent.
    /// </summary>
    [ProtoContract]
    public class EquipReformAck
    {
        public const int CMD = 1109;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ProEquipReformInfo ReformProperty { get; set; }
    }
    [ProtoContract]
    public class EquipReformReq
    {
        public const int CMD = 1110;
        [ProtoMember(1)] public ulong EquipInsId { get; set; }
        [ProtoMember(2)] public uint ReformCount { get; set; }
        [ProtoMember(3)] public int ReformType { get; set; }
    }
    [ProtoContract]
    public class EquipReformSaveResultAck
    {
        public const int CMD = 1111;
        [ProtoMember(1)] public ulong EquipInstanceId { get; set; }
        [ProtoMember(2)] public uint ReformCount { get; set; }
        [ProtoMember(3)] public ProEquipReformInfo ReformProperty { get; set; }
    }
    /// <summary>
    /// This request has no members, so it serializes to an empty body and names neither equipment
    /// nor values. The save ack is the one that carries an instance id, reform count and stats.
    /// </summary>
    [ProtoContract]
    public class EquipReformSaveResultReq
    {
        public const int CMD = 1112;
    }
    [ProtoContract]
    public class EquipRemoveNtf
    {
        public const int CMD = 1113;
        [ProtoMember(1)] public List<ulong> EquipInstanceId { get; } = new List<ulong>();
    }
    /// <summary>
    /// This ack is also memberless, so its body is empty and it carries no Result.
    /// </summary>
    [ProtoContract]
    public class EquipSellAck
    {
        public const int CMD = 1114;
    }
    [ProtoContract]
    public class EquipSellReq
    {
        public const int CMD = 1115;
        [ProtoMember(1)] public List<ulong> EquipInsIdList { get; } = new List<ulong>();
    }
    [ProtoContract]
    public class EquipSetAck
    {
        public const int CMD = 1116;
        [ProtoMember(1)] public int Result { get; set; }
    }
    /// <summary>
    /// The request gives three coordinates: the team slot, the instance to place and the equipment
    /// slot within it. EquipUnSetReq omits the instance id and keeps only the two slot indexes.
    /// </summary>
    [ProtoContract]
    public class EquipSetReq
    {
        public const int CMD = 1117;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        [ProtoMember(2)] public ulong EquipInsId { get; set; }
        [ProtoMember(3)] public uint EquipSlotIndex { get; set; }
    }
    [ProtoContract]
    public class EquipUnSetAck
    {
        public const int CMD = 1118;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class EquipUnSetReq
    {
        public const int CMD = 1119;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        [ProtoMember(2)] public uint EquipSlotIndex { get; set; }
    }
    /// <summary>
    /// CMD jumps from 1119 to 1176 here, which fits the alphabetical numbering: the Guild messages
    /// (1130–1168) sort between the Equip and Item names. Type is carried as a plain int.
    /// </summary>
    [ProtoContract]
    public class ItemUpdateNtf
    {
        public const int CMD = 1176;
        [ProtoMember(1)] public List<ProItemInfo> ItemList { get; } = new List<ProItemInfo>();
        [ProtoMember(2)] public int Type { get; set; }
    }
    /// <summary>
    /// The ack answers with ProDropItemInfo entries rather than ProItemInfo, so each result has a
    /// type field as well as an id and a count.
    /// </summary>
    [ProtoContract]
    public class ItemUseAck
    {
        public const int CMD = 1177;
        [ProtoMember(1)] public List<ProDropItemInfo> ItemList { get; } = new List<ProDropItemInfo>();
    }
    /// <summary>
    /// ItemNum and SelectIndex are unsigned, so a negative count or index cannot be encoded.
    /// </summary>
    [ProtoContract]
    public class ItemUseReq
    {
        public const int CMD = 1178;
        [ProtoMember(1)] public int ItemId { get; set; }
        [ProtoMember(2)] public uint ItemNum { get; set; }
        [ProtoMember(3)] public uint SelectIndex { get; set; }
    }
    /// <summary>
    /// An equipment fragment holds a single unsigned CollectCount per EquipId, whereas kongfu
    /// fragments hold a list of slots.
    /// </summary>
    [ProtoContract]
    public class ProEquipFragmentInfo
    {
        [ProtoMember(1)] public uint CollectCount { get; set; }
        [ProtoMember(2)] public int EquipId { get; set; }
    }
    /// <summary>
    /// This is the full equipment record used by EquipListAck and EquipGetNtf. ReformInfo is nested
    /// and stays null when tag 6 is missing from the bytes.
    /// </summary>
    [ProtoContract]
    public class ProEquipInfo
    {
        [ProtoMember(1)] public uint EnhanceGameMoney { get; set; }
        [ProtoMember(2)] public uint EnhanceLevel { get; set; }
        [ProtoMember(3)] public int EquipId { get; set; }
        [ProtoMember(4)] public ulong InstanceId { get; set; }
        [ProtoMember(5)] public uint ReformCount { get; set; }
        [ProtoMember(6)] public ProEquipReformInfo ReformInfo { get; set; }
    }
    /// <summary>
    /// All four stats are signed ints, so a reform result can carry negative values.
    /// </summary>
    [ProtoContract]
    public class ProEquipReformInfo
    {
        [ProtoMember(1)] public int Attack { get; set; }
        [ProtoMember(2)] public int DamageAdd { get; set; }
        [ProtoMember(3)] public int DamageRecvAdd { get; set; }
        [ProtoMember(4)] public int HP { get; set; }
    }
    [ProtoContract]
    public class ProItemInfo
    {
        [ProtoMember(1)] public int ItemId { get; set; }
        [ProtoMember(2)] public uint ItemNum { get; set; }
    }
}
