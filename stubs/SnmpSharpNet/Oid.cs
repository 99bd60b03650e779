// Stand-in for SnmpSharpNet: an OBJECT IDENTIFIER, written as dotted text (a leading dot is allowed).
using System;
using System.Linq;

namespace SnmpSharpNet
{
    public class Oid : AsnType
    {
        private readonly uint[] arcs;

        internal Oid(uint[] arcs)
        {
            this.arcs = arcs;
        }

        internal Oid(string dotted)
        {
            string text = (dotted ?? string.Empty).Trim().TrimStart('.');
            if (text.Length == 0)
                throw new FormatException("OID: empty");
            arcs = text.Split('.').Select(uint.Parse).ToArray();
            Ber.EncodeOid(arcs);
        }

        internal override byte Tag { get { return Ber.ObjectIdentifier; } }
        internal override byte[] Content { get { return Ber.EncodeOid(arcs); } }

        public override string ToString()
        {
            return string.Join(".", arcs);
        }
    }
}
