/*
 * Two protobuf-net contracts: a currency pair of type and value, and a drop entry of id, unsigned
 * count and type. Item-use and guild-instance reward messages reuse the drop entry in their lists.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Protocol
{
    [ProtoContract]
    public class ProCurrencyInfo
    {
        [ProtoMember(1)] public int Type { get; set; }
        [ProtoMember(2)] public int Value { get; set; }
    }
    [ProtoContract]
    public class ProDropItemInfo
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public uint Num { get; set; }
        [ProtoMember(3)] public int Type { get; set; }
    }
}
