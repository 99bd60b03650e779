// Stand-in for SnmpSharpNet: the SNMP IpAddress value (4 octets, dotted text) and the check of a dotted IPv4 address.
using System.Globalization;

namespace SnmpSharpNet
{
    public class IpAddress : AsnType
    {
        private readonly byte[] octets;

        internal IpAddress(byte[] octets)
        {
            this.octets = octets;
        }

        internal override byte Tag { get { return Ber.IpAddress; } }
        internal override byte[] Content { get { return octets; } }

        public override string ToString()
        {
            return string.Join(".", octets);
        }

        /// <summary>True for four dot-separated decimal numbers of 0 to 255 (a host name is not an IP).</summary>
        public static bool IsIP(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;
            string[] parts = val.Trim().Split('.');
            if (parts.Length != 4)
                return false;
            foreach (string p in parts)
            {
                int n;
                if (p.Length == 0 || p.Length > 3 || !int.TryParse(p, NumberStyles.None, CultureInfo.InvariantCulture, out n) || n > 255)
                    return false;
            }
            return true;
        }
    }
}
