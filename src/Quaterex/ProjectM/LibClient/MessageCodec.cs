using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ProtoBuf;

namespace Quaterex.ProjectM.LibClient
{
    /// <summary>
    /// The wire format: each message is a frame of a 4-byte body length, a 4-byte CMD (both
    /// big-endian) and the protobuf body. CMD is the message class's <c>public const int CMD</c>.
    /// </summary>
    public static class MessageCodec
    {
        public const int MaxBodyLength = 1 << 20;

        private static readonly Dictionary<int, Type> _typeByCmd = new Dictionary<int, Type>();
        private static readonly Dictionary<Type, int> _cmdByType = new Dictionary<Type, int>();

        static MessageCodec()
        {
            foreach (Type type in typeof(Protocol.PlayerInfoReq).Assembly.GetTypes())
            {
                FieldInfo cmd = type.Namespace == "Quaterex.ProjectM.Protocol" ? type.GetField("CMD", BindingFlags.Public | BindingFlags.Static) : null;
                if (cmd != null && cmd.IsLiteral)
                {
                    _typeByCmd.Add((int)cmd.GetRawConstantValue(), type);
                    _cmdByType.Add(type, (int)cmd.GetRawConstantValue());
                }
            }
        }

        public static Type GetMessageType(int cmd)
        {
            Type type;
            return _typeByCmd.TryGetValue(cmd, out type) ? type : null;
        }

        public static int GetCmd(Type type)
        {
            int cmd;
            return _cmdByType.TryGetValue(type, out cmd) ? cmd : 0;
        }

        /// <summary>The whole frame of a message; throws if its class has no CMD.</summary>
        public static byte[] Encode(object msg)
        {
            int cmd = GetCmd(msg.GetType());
            if (cmd == 0)
            {
                throw new ArgumentException("no CMD for " + msg.GetType().Name);
            }
            var body = new MemoryStream();
            Serializer.NonGeneric.Serialize(body, msg);
            var frame = new byte[8 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(0), (int)body.Length);
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), cmd);
            body.Position = 0;
            body.Read(frame, 8, (int)body.Length);
            return frame;
        }

        /// <summary>
        /// Reads one frame. Returns false at a clean end of stream; throws on a cut or oversized frame.
        /// msg is null when the CMD is unknown.
        /// </summary>
        public static bool ReadFrame(Stream stream, out int cmd, out object msg)
        {
            var header = new byte[8];
            cmd = 0;
            msg = null;
            if (!ReadFully(stream, header, true))
            {
                return false;
            }
            int length = BinaryPrimitives.ReadInt32BigEndian(header);
            cmd = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(4));
            if (length < 0 || length > MaxBodyLength)
            {
                throw new InvalidDataException("bad frame length " + length);
            }
            var body = new byte[length];
            ReadFully(stream, body, false);
            Type type = GetMessageType(cmd);
            if (type != null)
            {
                msg = Serializer.NonGeneric.Deserialize(type, new MemoryStream(body));
            }
            return true;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    if (read == 0 && endAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("frame cut after " + read + " bytes");
                }
                read += n;
            }
            return true;
        }
    }
}
