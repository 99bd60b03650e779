using System;
using System.IO;
using PrinterAgent;
using VELDAFEN.Bilhetador.SNMP;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// SNMPBL against the printer stand-in (an SNMP agent in this process). SNMPBL always asks port 161,
    /// so the agent binds 127.0.0.1:161 (the tests run as root).
    /// </summary>
    public class SnmpTests
    {
        [Fact]
        public void LeSerialEContadorDaImpressora()
        {
            string serial = "SN" + Guid.NewGuid().ToString("N").Substring(0, 10);
            int contador = new Random().Next(1000, 1000000);
            string arquivo = Path.GetTempFileName();
            File.WriteAllLines(arquivo, new[]
            {
                "1.3.6.1.2.1.1.1.0 string Lexmark MS610dn",
                "1.3.6.1.2.1.43.5.1.1.17.1 string " + serial,
                "1.3.6.1.2.1.43.10.2.1.4.1.1 counter " + contador
            });
            // The community set in App.config, which every query uses.
            var agente = new Agent("127.0.0.1", 161, arquivo, "lornevik");
            agente.Start();
            try
            {
                var snmp = new SNMPBL();
                // As BilhetarBL reads a printer: the serial, then each counter OID from the portal's list.
                Assert.Equal(serial, snmp.ObterOIDs("127.0.0.1", ".1.3.6.1.2.1.43.5.1.1.17.1"));
                Assert.Equal(contador, snmp.ObterOID("127.0.0.1", ".1.3.6.1.2.1.43.10.2.1.4.1.1"));
                Assert.Equal(1, snmp.ObterFabricante("127.0.0.1"));
                Assert.Equal(contador, snmp.ObterContador("127.0.0.1"));
            }
            finally
            {
                agente.Stop();
                File.Delete(arquivo);
            }
        }

        [Fact]
        public void EnderecoSemImpressoraDaSerialVazioContadorZeroEFabricante11()
        {
            // Nothing answers at this address: BilhetarBL then skips the printer and VarreClasseD the host.
            const string silencioso = "127.0.0.253";
            var snmp = new SNMPBL();
            Assert.Equal(string.Empty, snmp.ObterSerial(silencioso));
            Assert.Equal(0, snmp.ObterOID(silencioso, ".1.3.6.1.2.1.43.10.2.1.4.1.1"));
            Assert.Equal(11, snmp.ObterFabricante(silencioso));
        }
    }
}
