// Stand-in for SnmpSharpNet: a community-based SNMP message (RFC 1157 v1, RFC 1901/3416 v2c) and its BER form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SnmpSharpNet
{
    internal sealed class SnmpMessage
    {
        public const byte GetRequest = 0xA0;
        public const byte GetResponse = 0xA2;

        public const int NoError = 0;
        public const int NoSuchName = 2;
        public const int GenErr = 5;

        public int Version;
        public string Community;
        public byte PduType;
        public int RequestId;
        public int ErrorStatus;
        public int ErrorIndex;
        public List<KeyValuePair<Oid, AsnType>> VarBinds = new List<KeyValuePair<Oid, AsnType>>();

        /// <summary>Message ::= SEQUENCE { version INTEGER, community OCTET STRING, data PDU };
        /// PDU ::= [type] IMPLICIT SEQUENCE { request-id, error-status, error-index, variable-bindings }.</summary>
        public byte[] Encode()
        {
            byte[] varBinds = Ber.Tlv(Ber.Sequence, Ber.Concat(VarBinds.Select(vb =>
                Ber.Tlv(Ber.Sequence, Ber.Concat(new[] { vb.Key.Encode(), vb.Value.Encode() })))));
            byte[] pdu = Ber.Tlv(PduType, Ber.Concat(new[]
            {
                Ber.Tlv(Ber.Integer, Ber.EncodeSigned(RequestId)),
                Ber.Tlv(Ber.Integer, Ber.EncodeSigned(ErrorStatus)),
                Ber.Tlv(Ber.Integer, Ber.EncodeSigned(ErrorIndex)),
                varBinds
            }));
            return Ber.Tlv(Ber.Sequence, Ber.Concat(new[]
            {
                Ber.Tlv(Ber.Integer, Ber.EncodeSigned(Version)),
                Ber.Tlv(Ber.OctetString, Encoding.UTF8.GetBytes(Community ?? string.Empty)),
                pdu
            }));
        }

        /// <summary>Parses a datagram; throws FormatException when it is not a v1/v2c message.</summary>
        public static SnmpMessage Decode(byte[] buf, int count)
        {
            var msg = new SnmpMessage();
            int pos = 0, len;
            if (Ber.ReadHeader(buf, ref pos, count, out len) != Ber.Sequence)
                throw new FormatException("SNMP: message is not a SEQUENCE");
            int end = pos + len;
            msg.Version = (int)Ber.DecodeSigned(Ber.ReadExpected(buf, ref pos, end, Ber.Integer));
            if (msg.Version != 0 && msg.Version != 1)
                throw new FormatException("SNMP: version " + msg.Version + " is not community-based");
            msg.Community = Encoding.UTF8.GetString(Ber.ReadExpected(buf, ref pos, end, Ber.OctetString));
            msg.PduType = Ber.ReadHeader(buf, ref pos, end, out len);
            if ((msg.PduType & 0xE0) != 0xA0)
                throw new FormatException("SNMP: no PDU");
            int pduEnd = pos + len;
            msg.RequestId = (int)Ber.DecodeSigned(Ber.ReadExpected(buf, ref pos, pduEnd, Ber.Integer));
            msg.ErrorStatus = (int)Ber.DecodeSigned(Ber.ReadExpected(buf, ref pos, pduEnd, Ber.Integer));
            msg.ErrorIndex = (int)Ber.DecodeSigned(Ber.ReadExpected(buf, ref pos, pduEnd, Ber.Integer));
            if (Ber.ReadHeader(buf, ref pos, pduEnd, out len) != Ber.Sequence)
                throw new FormatException("SNMP: variable-bindings is not a SEQUENCE");
            int listEnd = pos + len;
            while (pos < listEnd)
            {
                if (Ber.ReadHeader(buf, ref pos, listEnd, out len) != Ber.Sequence)
                    throw new FormatException("SNMP: VarBind is not a SEQUENCE");
                int vbEnd = pos + len;
                var name = new Oid(Ber.DecodeOid(Ber.ReadExpected(buf, ref pos, vbEnd, Ber.ObjectIdentifier)));
                byte tag = Ber.ReadHeader(buf, ref pos, vbEnd, out len);
                byte[] content = new byte[len];
                Array.Copy(buf, pos, content, 0, len);
                pos += len;
                msg.VarBinds.Add(new KeyValuePair<Oid, AsnType>(name, AsnType.Decode(tag, content)));
            }
            return msg;
        }
    }
}
