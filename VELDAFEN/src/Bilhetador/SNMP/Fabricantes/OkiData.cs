/*
 * Reads two device counters through SNMPBL.ObterOID, each at a fixed OID, and gives 0 on failure;
 * ObterContadorCopia uses the same OID as Brother.ObterContadorCopia.
 */
namespace VELDAFEN.Bilhetador.SNMP.Fabricantes
{
    public class OkiData
    {
        public int ObterContadorOkidata(string ip)
        {
            try
            {
                return new SNMPBL().ObterOID(ip, ".1.3.6.1.4.1.2001.1.1.1.1.11.1.10.170.1.8.1");
            }
            catch
            {
                return 0;
            }
        }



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
