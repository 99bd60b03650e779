// Stand-in for SnmpSharpNet: a value of an SNMP variable binding; ToString() gives its text.
using System;
using System.Text;

namespace SnmpSharpNet
{
    /// <summary>
    /// Keeps each value as a BER tag plus its raw content octets, encoded through Ber.Tlv. Decode
    /// gives only Oid and IpAddress a type of their own and returns the single AsnValue class for
    /// every other tag, where SnmpSharpNet has a separate class for each type, such as OctetString,
    /// Integer32, Counter32, Gauge32, TimeTicks and Counter64.
    /// </summary>
    public abstract class AsnType
    {
        internal abstract byte Tag { get; }
        internal abstract byte[] Content { get; }

        internal byte[] Encode()
        {
            return Ber.Tlv(Tag, Content);
        }

        /// <summary>The value that a tag and its content octets stand for.</summary>
        internal static AsnType Decode(byte tag, byte[] content)
        {
            switch (tag)
            {
                case Ber.ObjectIdentifier:
                    return new Oid(Ber.DecodeOid(content));
                case Ber.IpAddress:
                    if (content.Length != 4)
                        throw new FormatException("IpAddress: needs 4 octets");
                    return new IpAddress(content);
                case Ber.Integer:
                    Ber.DecodeSigned(content);
                    return new AsnValue(tag, content);
                case Ber.Counter32:
                case Ber.Gauge32:
                case Ber.TimeTicks:
                case Ber.Counter64:
                    Ber.DecodeUnsigned(content);
                    return new AsnValue(tag, content);
                default:
                    return new AsnValue(tag, content);
            }
        }
    }

    /// <summary>OCTET STRING, INTEGER, Counter32, Gauge32, TimeTicks, Counter64, NULL and the v2c exceptions.</summary>
    internal sealed class AsnValue : AsnType
    {
        private readonly byte tag;
        private readonly byte[] content;

        internal AsnValue(byte tag, byte[] content)
        {
            this.tag = tag;
            this.content = content;
        }

        internal static readonly AsnValue Null = new AsnValue(Ber.Null, new byte[0]);

        internal static AsnValue Text(string value)
        {
            return new AsnValue(Ber.OctetString, Encoding.UTF8.GetBytes(value));
        }

        internal static AsnValue Integer(long value)
        {
            return new AsnValue(Ber.Integer, Ber.EncodeSigned(value));
        }

        internal static AsnValue Unsigned(byte tag, ulong value)
        {
            return new AsnValue(tag, Ber.EncodeUnsigned(value));
        }

        internal override byte Tag { get { return tag; } }
        internal override byte[] Content { get { return content; } }

        /// <summary>The v2c exceptions (RFC 3416 section 3): the agent has no value for the name.</summary>
        internal bool IsException
        {
            get { return tag == Ber.NoSuchObject || tag == Ber.NoSuchInstance || tag == Ber.EndOfMibView; }
        }

        public override string ToString()
        {
            switch (tag)
            {
                case Ber.OctetString:
                    try
                    {
                        return new UTF8Encoding(false, true).GetString(content);
                    }
                    catch (ArgumentException)
                    {
                        return Encoding.GetEncoding("ISO-8859-1").GetString(content);
                    }
                case Ber.Integer:
                    return Ber.DecodeSigned(content).ToString();
                case Ber.Counter32:
                case Ber.Gauge32:
                case Ber.TimeTicks:
                case Ber.Counter64:
                    return Ber.DecodeUnsigned(content).ToString();
                case Ber.Null:
                    return string.Empty;
                default:
                    return BitConverter.ToString(content);
            }
        }
    }
}
