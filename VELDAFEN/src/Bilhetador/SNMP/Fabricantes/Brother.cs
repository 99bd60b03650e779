/*
 * Reads one device counter through SNMPBL.ObterOID at a fixed OID, giving 0 when the query fails.
 */
namespace VELDAFEN.Bilhetador.SNMP.Fabricantes
{
    public class Brother
    {
        public int ObterContadorCopia(string ip)
        {
            try
            {
                return new SNMPBL().ObterOID(ip, ".1.3.6.1.4.1.2001.1.1.1.1.11.1.10.170.1.17.1");
            }
            catch
            {
                return 0;
            }
        }

    }
}
