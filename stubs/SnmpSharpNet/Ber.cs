// Stand-in for SnmpSharpNet: BER encoding and decoding (X.690) of the few ASN.1 forms SNMP uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PrinterAgent")]

namespace SnmpSharpNet
{
    internal static class Ber
    {
        public const byte Integer = 0x02;
        public const byte OctetString = 0x04;
        public const byte Null = 0x05;
        public const byte ObjectIdentifier = 0x06;
        public const byte Sequence = 0x30;
        public const byte IpAddress = 0x40;
        public const byte Counter32 = 0x41;
        public const byte Gauge32 = 0x42;
        public const byte TimeTicks = 0x43;
        public const byte Counter64 = 0x46;
        public const byte NoSuchObject = 0x80;
        public const byte NoSuchInstance = 0x81;
        public const byte EndOfMibView = 0x82;

        /// <summary>Tag, length (short or long definite form) and content.</summary>
        public static byte[] Tlv(byte tag, byte[] content)
        {
            var ms = new MemoryStream();
            ms.WriteByte(tag);
            int len = content.Length;
            if (len < 0x80)
                ms.WriteByte((byte)len);
            else
            {
                var octets = new List<byte>();
                for (int v = len; v > 0; v >>= 8)
                    octets.Insert(0, (byte)(v & 0xFF));
                ms.WriteByte((byte)(0x80 | octets.Count));
                ms.Write(octets.ToArray(), 0, octets.Count);
            }
            ms.Write(content, 0, content.Length);
            return ms.ToArray();
        }

        public static byte[] Concat(IEnumerable<byte[]> parts)
        {
            var ms = new MemoryStream();
            foreach (byte[] p in parts)
                ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        /// <summary>Reads a tag and a definite length at pos; pos is left at the content, whose end must lie within end.</summary>
        public static byte ReadHeader(byte[] buf, ref int pos, int end, out int length)
        {
            if (pos + 2 > end)
                throw new FormatException("BER: truncated header");
            byte tag = buf[pos++];
            if ((tag & 0x1F) == 0x1F)
                throw new FormatException("BER: multi-octet tags are not used by SNMP");
            int first = buf[pos++];
            if (first < 0x80)
                length = first;
            else
            {
                int n = first & 0x7F;
                if (n == 0 || n > 4 || pos + n > end)
                    throw new FormatException("BER: bad length");
                length = 0;
                for (int i = 0; i < n; i++)
                    length = (length << 8) | buf[pos++];
            }
            if (length < 0 || pos + length > end)
                throw new FormatException("BER: content past the end");
            return tag;
        }

        /// <summary>Reads one element that must carry the given tag, and returns its content.</summary>
        public static byte[] ReadExpected(byte[] buf, ref int pos, int end, byte expected)
        {
            int len;
            byte tag = ReadHeader(buf, ref pos, end, out len);
            if (tag != expected)
                throw new FormatException("BER: tag 0x" + tag.ToString("X2") + " where 0x" + expected.ToString("X2") + " was expected");
            byte[] content = new byte[len];
            Array.Copy(buf, pos, content, 0, len);
            pos += len;
            return content;
        }

        /// <summary>Two's complement, fewest octets (X.690 8.3).</summary>
        public static byte[] EncodeSigned(long value)
        {
            var octets = new List<byte>();
            do
            {
                octets.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (!((value == 0 && (octets[0] & 0x80) == 0) || (value == -1 && (octets[0] & 0x80) != 0)));
            return octets.ToArray();
        }

        /// <summary>An unsigned value as a non-negative INTEGER: a leading zero octet when the high bit is set.</summary>
        public static byte[] EncodeUnsigned(ulong value)
        {
            var octets = new List<byte>();
            do
            {
                octets.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (value != 0);
            if ((octets[0] & 0x80) != 0)
                octets.Insert(0, 0);
            return octets.ToArray();
        }

        public static long DecodeSigned(byte[] content)
        {
            if (content.Length == 0 || content.Length > 8)
                throw new FormatException("BER: bad INTEGER length");
            long value = (content[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in content)
                value = (value << 8) | b;
            return value;
        }

        public static ulong DecodeUnsigned(byte[] content)
        {
            int start = 0;
            if (content.Length > 1 && content[0] == 0)
                start = 1;
            if (content.Length == 0 || content.Length - start > 8)
                throw new FormatException("BER: bad unsigned length");
            ulong value = 0;
            for (int i = start; i < content.Length; i++)
                value = (value << 8) | content[i];
            return value;
        }

        /// <summary>X.690 8.19: the first two arcs packed as 40*X+Y, each subidentifier in base 128.</summary>
        public static byte[] EncodeOid(uint[] arcs)
        {
            if (arcs.Length < 2 || arcs[0] > 2 || (arcs[0] < 2 && arcs[1] >= 40))
                throw new FormatException("OID: needs two valid first arcs");
            var octets = new List<byte>();
            var subs = new List<ulong> { (ulong)arcs[0] * 40 + arcs[1] };
            for (int i = 2; i < arcs.Length; i++)
                subs.Add(arcs[i]);
            foreach (ulong sub in subs)
            {
                var group = new List<byte>();
                ulong v = sub;
                group.Add((byte)(v & 0x7F));
                for (v >>= 7; v > 0; v >>= 7)
                    group.Insert(0, (byte)(0x80 | (v & 0x7F)));
                octets.AddRange(group);
            }
            return octets.ToArray();
        }

        public static uint[] DecodeOid(byte[] content)
        {
            if (content.Length == 0)
                throw new FormatException("OID: empty");
            var subs = new List<ulong>();
            ulong v = 0;
            for (int i = 0; i < content.Length; i++)
            {
                v = (v << 7) | (ulong)(byte)(content[i] & 0x7F);
                if ((content[i] & 0x80) == 0)
                {
                    subs.Add(v);
                    v = 0;
                }
                else if (i == content.Length - 1)
                    throw new FormatException("OID: truncated subidentifier");
            }
            var arcs = new List<uint>();
            ulong first = subs[0];
            uint x = first < 40 ? 0u : first < 80 ? 1u : 2u;
            arcs.Add(x);
            arcs.Add(checked((uint)(first - 40UL * x)));
            for (int i = 1; i < subs.Count; i++)
                arcs.Add(checked((uint)subs[i]));
            return arcs.ToArray();
        }
    }
}
