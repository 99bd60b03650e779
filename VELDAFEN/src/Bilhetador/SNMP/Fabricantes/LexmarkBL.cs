/*
 * Declares an empty LexmarkBL class with no members.
 */
using SnmpSharpNet;

namespace VELDAFEN.Bilhetador.SNMP.Fabricantes
{
    public class LexmarkBL
    {
    }
}
