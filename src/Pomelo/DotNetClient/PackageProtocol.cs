/*
 * Turns a Package into one framed byte array and back, using protobuf-net for each message and a
 * fixed big-endian header. encode writes either the single request or every response, and its
 * header repeats the first message's service_type and seq. decode expects exactly one whole frame
 * and checks the declared total length against the array. It then reads as many length-prefixed
 * messages as the header counts, choosing ClientRequest or ClientResponse by the type byte.
 * readUInt and writeUInt are the shared byte-order helpers, and Init only prepares protobuf-net's
 * serializers ahead of first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using client_netio_protocol;

namespace Pomelo.DotNetClient
{
    /// <summary>
    /// 包的编码与解码
    /// 包 = 17字节包头 + 包体，包头中的整数都是大端（网络字节序）：
    ///   0  uint32  包总长度（包头 + 包体）
    ///   4  byte    包类型 1:请求(ClientRequest) 2:返回(ClientResponse)
    ///   5  int32   service_type（第一条消息的）
    ///   9  uint32  seq（第一条消息的）
    ///   13 uint32  包体中的消息条数
    /// 包体 = 每条消息：uint32 消息长度 + protobuf消息（ClientRequest 或 ClientResponse）
    /// </summary>
    public class PackageProtocol
    {
        /// <summary>
        /// The header field offsets 0, 4, 5, 9 and 13 add up to this length; it is also where the
        /// first body entry starts.
        /// </summary>
        public const int HEAD_LENGTH = 17;
        public const byte TYPE_REQUEST = 1;
        public const byte TYPE_RESPONSE = 2;

        /// <summary>
        /// 连接建立时初始化：预先生成protobuf的序列化器
        /// </summary>
        public static void Init()
        {
            ProtoBuf.Serializer.PrepareSerializer<ClientRequest>();
            ProtoBuf.Serializer.PrepareSerializer<ClientResponse>();
        }

        /// <summary>
        /// 编码：有m_request时编码请求，否则编码m_response_list
        /// </summary>
        public static byte[] encode(Package pkg)
        {
            List<byte[]> bodies = new List<byte[]>();
            byte type = TYPE_RESPONSE;
            int service_type = 0;
            uint seq = 0;
            // A request takes precedence, so any responses on the same package are not written.
            // When both are null, the result is a bare 17-byte header with type 2, service_type 0,
            // seq 0 and count 0.
            if (pkg.m_request != null)
            {
                type = TYPE_REQUEST;
                service_type = pkg.m_request.service_type;
                seq = pkg.m_request.seq;
                bodies.Add(Serialize(pkg.m_request));
            }
            else if (pkg.m_response_list != null)
            {
                for (int i = 0; i < pkg.m_response_list.Count; ++i)
                {
                    // Only the first response supplies the header's service_type and seq; the
                    // later ones are written to the body alone.
                    if (i == 0)
                    {
                        service_type = pkg.m_response_list[i].service_type;
                        seq = pkg.m_response_list[i].seq;
                    }
                    bodies.Add(Serialize(pkg.m_response_list[i]));
                }
            }

            // For example, one 10-byte request gives 17 + 4 + 10 = 31 bytes. Its length prefix
            // then sits at 17 and its message bytes at 21 to 30.
            int total = HEAD_LENGTH;
            for (int i = 0; i < bodies.Count; ++i)
            {
                total += 4 + bodies[i].Length;
            }

            byte[] buffer = new byte[total];
            writeUInt(0, (uint)total, buffer);
            buffer[4] = type;
            writeUInt(5, (uint)service_type, buffer);
            writeUInt(9, seq, buffer);
            // The message count comes from bodies, so it is 1 for a request and the list size for
            // responses.
            writeUInt(13, (uint)bodies.Count, buffer);
            int offset = HEAD_LENGTH;
            for (int i = 0; i < bodies.Count; ++i)
            {
                writeUInt(offset, (uint)bodies[i].Length, buffer);
                writeBytes(0, bodies[i].Length, bodies[i], offset + 4, buffer);
                // This advances past the 4-byte prefix and the message so the next entry follows
                // directly.
                offset += 4 + bodies[i].Length;
            }
            return buffer;
        }

        /// <summary>
        /// 解码一个完整的包（包头 + 包体）
        /// </summary>
        public static Package decode(byte[] buffer)
        {
            Package pkg = new Package();
            pkg.m_response_list = new List<ClientResponse>();
            try
            {
                // A null, short or length-mismatched buffer returns the package with an empty list
                // and the flag false, without throwing. Since lengths must match exactly, a caller
                // passes one complete frame with no trailing bytes.
                if (buffer == null || buffer.Length < HEAD_LENGTH || readUInt(0, buffer) != buffer.Length)
                {
                    return pkg;
                }
                // Any type byte other than 1 is read as responses.
                byte type = buffer[4];
                int count = (int)readUInt(13, buffer);
                int offset = HEAD_LENGTH;
                // The count and every length come from the buffer itself. A length reaching past
                // the end makes the MemoryStream constructor throw, and the catch below handles
                // it.
                for (int i = 0; i < count; ++i)
                {
                    int len = (int)readUInt(offset, buffer);
                    offset += 4;
                    using (MemoryStream stream = new MemoryStream(buffer, offset, len, false))
                    {
                        if (type == TYPE_REQUEST)
                        {
                            // With several request messages, each one overwrites m_request and the
                            // last is kept.
                            pkg.m_request = ProtoBuf.Serializer.Deserialize<ClientRequest>(stream);
                        }
                        else
                        {
                            pkg.m_response_list.Add(ProtoBuf.Serializer.Deserialize<ClientResponse>(stream));
                        }
                    }
                    offset += len;
                }
                // The flag becomes true only if a request was read, or at least one response for
                // any other type.
                pkg.m_is_invalid_pkg = type == TYPE_REQUEST ? pkg.m_request != null : pkg.m_response_list.Count > 0;
            }
            catch (Exception e)
            {
                Debuger.Log("[Socket] decode package error: " + e.Message);
                pkg.m_is_invalid_pkg = false;
            }
            return pkg;
        }

        private static byte[] Serialize<T>(T msg)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(stream, msg);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 从offset读取大端uint
        /// </summary>
        public static uint readUInt(int offset, byte[] bytes)
        {
            // The most significant byte comes first, so bytes 00 00 01 02 read as 258.
            return ((uint)bytes[offset] << 24) | ((uint)bytes[offset + 1] << 16) | ((uint)bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        /// <summary>
        /// 在offset写入大端uint
        /// </summary>
        public static void writeUInt(int offset, uint value, byte[] bytes)
        {
            // This writes in the same big-endian order readUInt reads, so the two round-trip.
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        /// <summary>
        /// 将source从offset开始的length个字节写到target的target_offset处
        /// </summary>
        public static void writeBytes(int offset, int length, byte[] source, int target_offset, byte[] target)
        {
            // Array.Copy throws when either range falls outside its array.
            Array.Copy(source, offset, target, target_offset, length);
        }

        /// <summary>
        /// 将source从offset开始的length个字节写到target的开头
        /// </summary>
        public static void writeBytes(int offset, int length, byte[] source, byte[] target)
        {
            Array.Copy(source, offset, target, 0, length);
        }
    }
}
