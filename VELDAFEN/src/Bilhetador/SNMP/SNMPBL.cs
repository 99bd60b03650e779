/*
 * Wraps SnmpSharpNet's SimpleSnmp for single-OID GET requests, using a community string read from
 * configuration. ObterOID and ObterOIDs first try SNMP v1; on any failure they resolve a host name
 * to an address and retry with v2, then give 0 or an empty string. ObterFabricante reads the
 * standard sysDescr object and maps vendor names to ids 1–11, and ObterSerial reads the
 * Printer-MIB serial number. Because 0 and "" stand for failure, callers cannot tell them apart
 * from a real zero or an empty value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SnmpSharpNet;
using System.Net;

namespace VELDAFEN.Bilhetador.SNMP
{
    public class SNMPBL
    {
        //Comunidade SNMP
        private string community = string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["community"]) ? "public" : System.Configuration.ConfigurationManager.AppSettings["community"].ToString();

        /// <summary>
        /// Reads the standard Printer-MIB prtMarkerLifeCount for marker 1 using v1 only, with no v2
        /// retry.
        /// </summary>
        public int ObterContador(string ip)
        {

            try
            {

                SimpleSnmp snmp = new SimpleSnmp(ip, community);

                Dictionary<Oid, AsnType> result = snmp.Get(SnmpVersion.Ver1, new string[] { ".1.3.6.1.2.1.43.10.2.1.4.1.1" });

                // Only the first returned pair is used; no reply, an empty result or a non-numeric
                // value all end in the catch and return 0.
                KeyValuePair<Oid, AsnType> o = (KeyValuePair<Oid, AsnType>)result.ElementAt<KeyValuePair<Oid, AsnType>>(0);

                return Convert.ToInt32(o.Value.ToString());
            }
            catch
            {
                return 0;
            }
        }

        public int ObterOID(string ip, string oid)
        {
            try
            {
                SimpleSnmp snmp = new SimpleSnmp(ip, community);
                // The OID is trimmed, so values with stray spaces from configuration still work.
                Dictionary<Oid, AsnType> result = snmp.Get(SnmpVersion.Ver1, new string[] { oid.Trim() });

                KeyValuePair<Oid, AsnType> o = result.ElementAt<KeyValuePair<Oid, AsnType>>(0);
                return Convert.ToInt32(o.Value.ToString());
            }
            catch (Exception ex)
            {
                // Any v1 failure triggers the retry, including a reply whose value is not numeric,
                // so such a host is queried twice.
                try
                {
                    //Consulta SNMP v2
                    if (!IpAddress.IsIP(ip))
                    {
                        IPAddress[] addrs = Dns.GetHostAddresses(ip);
                        // Only the first resolved address is tried.
                        ip = addrs[0].ToString();
                    }
                    SimpleSnmp snmp2c = new SimpleSnmp(ip, community);

                    Dictionary<Oid, AsnType> result2c = snmp2c.Get(SnmpVersion.Ver2, new string[] { oid.Trim() });

                    KeyValuePair<Oid, AsnType> o = result2c.ElementAt<KeyValuePair<Oid, AsnType>>(0);
                    return Convert.ToInt32(o.Value.ToString());

                }
                catch (Exception exc)
                {
                    //2 tentativas de consulta SNMP falsas
                    return 0;
                }
            }
        }


        /// <summary>
        /// Same v1-then-v2 flow as ObterOID, but the raw text value is returned, so non-numeric
        /// replies succeed on the first attempt.
        /// </summary>
        public string ObterOIDs(string ip, string oid)
        {
            try
            {
                SimpleSnmp snmp = new SimpleSnmp(ip, community); 

                Dictionary<Oid, AsnType> result = snmp.Get(SnmpVersion.Ver1, new string[] { oid.Trim() });

                KeyValuePair<Oid, AsnType> o = result.ElementAt<KeyValuePair<Oid, AsnType>>(0);
                return o.Value.ToString();
            }
            catch (Exception ex)
            {
                try
                {
                    //Consulta SNMP v2
                    if (!IpAddress.IsIP(ip))
                    {
                        IPAddress[] addrs = Dns.GetHostAddresses(ip);
                        ip = addrs[0].ToString();
                    }

                    SimpleSnmp snmp2c = new SimpleSnmp(ip, community);

                    Dictionary<Oid, AsnType> result2c = snmp2c.Get(SnmpVersion.Ver2, new string[] { oid.Trim() });

                    KeyValuePair<Oid, AsnType> o = result2c.ElementAt<KeyValuePair<Oid, AsnType>>(0);
                    return o.Value.ToString();
                }
                catch (Exception exc)
                {
                    //2 tentativas de consulta SNMP falsas
                    return string.Empty;
                }
            }
        }


        /// <summary>
        /// Sends a v3 GET to the broadcast address; any failure is written to the "Bilhetador"
        /// event log source and returns an empty string.
        /// </summary>
        public string ObterOIDsTeste(string oid)
        {

            try
            {
                SimpleSnmp snmp = new SimpleSnmp("255.255.255.255", community);
                Dictionary<Oid, AsnType> result = snmp.Get(SnmpVersion.Ver3, new string[] { oid.Trim() });

                KeyValuePair<Oid, AsnType> o = result.ElementAt<KeyValuePair<Oid, AsnType>>(0);
                return o.Value.ToString();
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("Bilhetador", "Erro ao obter dados SNMP: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return string.Empty;
            }
        }


        /// <summary>
        /// The first match wins, so the order of checks matters; e.g. "HP ETHERNET
        /// MULTI-ENVIRONMENT" contains "HP " (with the space) and gives 7. An empty reply matches
        /// nothing and gives 11, and 0 comes back only if an exception is raised here.
        /// </summary>
        public int ObterFabricante(string ip)
        {
            try
            {

                int idFabricante = 0;
                string val = ObterOIDs(ip, ".1.3.6.1.2.1.1.1.0");

                if (val.ToUpper().Contains("LEXMARK"))
                    idFabricante = 1;
                else if (val.ToUpper().Contains("XEROX"))
                    idFabricante = 2;
                else if (val.ToUpper().Contains("SHARP"))
                    idFabricante = 3;
                else if (val.ToUpper().Contains("BROTHER"))
                    idFabricante = 4;
                else if (val.ToUpper().Contains("SAMSUNG"))
                    idFabricante = 5;
                else if (val.ToUpper().Contains("RICOH"))
                    idFabricante = 6;
                else if (val.ToUpper().Contains("HEWLETT") || val.ToUpper().Contains("HP "))
                    idFabricante = 7;
                else if (val.ToUpper().Contains("EPSON"))
                    idFabricante = 8;
                else if (val.ToUpper().Contains("OKI"))
                    idFabricante = 9;
                else if (val.ToUpper().Contains("KYOCERA"))
                    idFabricante = 10;
                else
                    idFabricante = 11;




                return idFabricante;
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("Bilhetador", "Erro ao obter dados SNMP: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return 0;
            }
        }

        /// <summary>
        /// Returns an empty string when neither v1 nor v2 gets a reply.
        /// </summary>
        public string ObterSerial(string ip)
        {

            return ObterOIDs(ip, ".1.3.6.1.2.1.43.5.1.1.17.1");
        }
    }
}
