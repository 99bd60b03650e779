// Stand-in for SnmpSharpNet: the SNMP versions a request can name; the value is the version field of the message (RFC 1157, RFC 1901).
namespace SnmpSharpNet
{
    public enum SnmpVersion
    {
        Ver1 = 0,
        Ver2 = 1,
        Ver3 = 3
    }
}
