/*
 * Protobuf-net contracts for kongfu items and the rob PVP flow: decomposing, enhancing with
 * material instances, reforming, combining fragments, setting and unsetting battle-team slots, and
 * listing players to rob, fighting, continuing, avoiding fights and claiming winning-streak
 * bonuses. The Kognfu names sort before the Kongfu names because "g" precedes "n", which is why
 * their CMDs 1187–1190 come ahead of KongfuDecomposeAck at 1191. Seven classes have no fields and
 * serialize to an empty body, so they are told apart only by type and CMD. Kongfu pieces are
 * addressed by 64-bit instance ids and described by ProKongfuInfo.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    /// <summary>
    /// This ack is memberless, so its body is empty.
    /// </summary>
    [ProtoContract]
    public class KognfuContinueRobPVPFightAck
    {
        public const int CMD = 1187;
    }
    [ProtoContract]
    public class KognfuContinueRobPVPFightReq
    {
        public const int CMD = 1188;
        [ProtoMember(1)] public uint Index { get; set; }
    }
    /// <summary>
    /// AvoidFightEndTime is a long, as it is in KongfuFragmentListAck and
    /// KongfuRobAvoidingFightAck. FightInfo and DropInfo are nested messages and decode as null
    /// when absent.
    /// </summary>
    [ProtoContract]
    public class KognfuRobPVPFightAck
    {
        public const int CMD = 1189;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public long AvoidFightEndTime { get; set; }
        [ProtoMember(3)] public ProPVPFightInfo FightInfo { get; set; }
        [ProtoMember(4)] public ProPVPFightDropInfo DropInfo { get; set; }
    }
    /// <summary>
    /// This request carries the same single unsigned Index at tag 1 as the continue request, so its
    /// bytes are identical, and only the type and CMD (1190 versus 1188) distinguish the two.
    /// </summary>
    [ProtoContract]
    public class KognfuRobPVPFightReq
    {
        public const int CMD = 1190;
        [ProtoMember(1)] public uint Index { get; set; }
    }
    [ProtoContract]
    public class KongfuDecomposeAck
    {
        public const int CMD = 1191;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class KongfuDecomposeReq
    {
        public const int CMD = 1192;
        [ProtoMember(1)] public List<ulong> KongfuInsIdList { get; } = new List<ulong>();
    }
    /// <summary>
    /// The ack returns a whole ProKongfuInfo record, whereas EquipEnhanceAck returns separate level
    /// and money fields.
    /// </summary>
    [ProtoContract]
    public class KongfuEnhanceAck
    {
        public const int CMD = 1193;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public ProKongfuInfo Kongfu { get; set; }
    }
    /// <summary>
    /// The target and the materials are separate fields, so nothing in the message keeps the
    /// target's instance id out of MaterialInsId.
    /// </summary>
    [ProtoContract]
    public class KongfuEnhanceReq
    {
        public const int CMD = 1194;
        [ProtoMember(1)] public ulong KongfuInsId { get; set; }
        [ProtoMember(2)] public List<ulong> MaterialInsId { get; } = new List<ulong>();
    }
    [ProtoContract]
    public class KongfuFragmentCombineAck
    {
        public const int CMD = 1195;
    }
    [ProtoContract]
    public class KongfuFragmentCombineReq
    {
        public const int CMD = 1196;
        [ProtoMember(1)] public int KongfuId { get; set; }
    }
    /// <summary>
    /// Besides the fragments, the ack carries AvoidFightEndTime at tag 1.
    /// </summary>
    [ProtoContract]
    public class KongfuFragmentListAck
    {
        public const int CMD = 1197;
        [ProtoMember(1)] public long AvoidFightEndTime { get; set; }
        [ProtoMember(2)] public List<ProKongfuFragmentInfo> Fragment { get; } = new List<ProKongfuFragmentInfo>();
    }
    [ProtoContract]
    public class KongfuFragmentListReq
    {
        public const int CMD = 1198;
    }
    [ProtoContract]
    public class KongfuFragmentUpdateNtf
    {
        public const int CMD = 1199;
        [ProtoMember(1)] public ProKongfuFragmentInfo Fragment { get; set; }
    }
    [ProtoContract]
    public class KongfuGetNtf
    {
        public const int CMD = 1200;
        [ProtoMember(1)] public List<ProKongfuInfo> Kongfus { get; } = new List<ProKongfuInfo>();
    }
    [ProtoContract]
    public class KongfuListAck
    {
        public const int CMD = 1201;
        [ProtoMember(1)] public List<ProKongfuInfo> Kongfu { get; } = new List<ProKongfuInfo>();
    }
    /// <summary>
    /// Only ReformLevel comes back, and ProKongfuInfo holds the same value at tag 5.
    /// </summary>
    [ProtoContract]
    public class KongfuReformAck
    {
        public const int CMD = 1202;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public uint ReformLevel { get; set; }
    }
    [ProtoContract]
    public class KongfuReformReq
    {
        public const int CMD = 1203;
        [ProtoMember(1)] public ulong KongfuInsId { get; set; }
    }
    [ProtoContract]
    public class KongfuRemoveNtf
    {
        public const int CMD = 1204;
        [ProtoMember(1)] public List<ulong> KongfuInstanceId { get; } = new List<ulong>();
    }
    [ProtoContract]
    public class KongfuRobAvoidingFightAck
    {
        public const int CMD = 1205;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public long AvoidFightEndTime { get; set; }
    }
    [ProtoContract]
    public class KongfuRobAvoidingFightReq
    {
        public const int CMD = 1206;
    }
    [ProtoContract]
    public class KongfuRobPlayerListAck
    {
        public const int CMD = 1207;
        [ProtoMember(1)] public int Result { get; set; }
        [ProtoMember(2)] public List<ProKongfuRobPlayerInfo> PlayerList { get; } = new List<ProKongfuRobPlayerInfo>();
    }
    /// <summary>
    /// A fragment is picked by KongfuId and a signed KongfuFragmentIndex, while the rob fight
    /// requests use an unsigned Index.
    /// </summary>
    [ProtoContract]
    public class KongfuRobPlayerListReq
    {
        public const int CMD = 1208;
        [ProtoMember(1)] public int KongfuFragmentIndex { get; set; }
        [ProtoMember(2)] public int KongfuId { get; set; }
    }
    [ProtoContract]
    public class KongfuRobRefreshReq
    {
        public const int CMD = 1209;
    }
    [ProtoContract]
    public class KongfuRobWinningStreakBonusAck
    {
        public const int CMD = 1210;
    }
    /// <summary>
    /// BonusIndex is unsigned, and the matching ack has no fields.
    /// </summary>
    [ProtoContract]
    public class KongfuRobWinningStreakBonusReq
    {
        public const int CMD = 1211;
        [ProtoMember(1)] public uint BonusIndex { get; set; }
    }
    [ProtoContract]
    public class KongfuSetAck
    {
        public const int CMD = 1212;
    }
    /// <summary>
    /// The request has the same layout and tag order as EquipSetReq, with KongfuInsId and
    /// KongfuSlotIndex in place of the equipment fields.
    /// </summary>
    [ProtoContract]
    public class KongfuSetReq
    {
        public const int CMD = 1213;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        [ProtoMember(2)] public ulong KongfuInsId { get; set; }
        [ProtoMember(3)] public uint KongfuSlotIndex { get; set; }
    }
    [ProtoContract]
    public class KongfuUnSetAck
    {
        public const int CMD = 1214;
        [ProtoMember(1)] public int Result { get; set; }
    }
    [ProtoContract]
    public class KongfuUnSetReq
    {
        public const int CMD = 1215;
        [ProtoMember(1)] public uint BattleTeamSlotIndex { get; set; }
        [ProtoMember(2)] public uint KongfuSlotIndex { get; set; }
    }
    /// <summary>
    /// The rob target's Team is a list of ProBattleSlotInfo, the same type that
    /// GuildMemberObserveAck uses.
    /// </summary>
    [ProtoContract]
    public class ProKongfuRobPlayerInfo
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public int Level { get; set; }
        [ProtoMember(3)] public List<ProBattleSlotInfo> Team { get; } = new List<ProBattleSlotInfo>();
    }
    /// <summary>
    /// One kongfu's fragments are a list of slots, each an Index with a signed Num.
    /// </summary>
    [ProtoContract]
    public class ProKongfuFragmentInfo
    {
        [ProtoMember(1)] public List<ProKongfuFragmentSlotInfo> Fragment { get; } = new List<ProKongfuFragmentSlotInfo>();
        [ProtoMember(2)] public int KongfuId { get; set; }
    }
    [ProtoContract]
    public class ProKongfuFragmentSlotInfo
    {
        [ProtoMember(1)] public int Index { get; set; }
        [ProtoMember(2)] public int Num { get; set; }
    }
    /// <summary>
    /// CurrentExp and TotalExp are unsigned 32-bit values, so neither can be negative or exceed
    /// 4294967295.
    /// </summary>
    [ProtoContract]
    public class ProKongfuInfo
    {
        [ProtoMember(1)] public uint CurrentExp { get; set; }
        [ProtoMember(2)] public uint EnhanceLevel { get; set; }
        [ProtoMember(3)] public ulong InstanceId { get; set; }
        [ProtoMember(4)] public int KongfuId { get; set; }
        [ProtoMember(5)] public uint ReformLevel { get; set; }
        [ProtoMember(6)] public uint TotalExp { get; set; }
    }
}
