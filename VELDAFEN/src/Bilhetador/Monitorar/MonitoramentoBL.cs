/*
 * Finds printers on a /24 network over SNMP, saves what it finds as XML in a LOCAL folder next to
 * the executable, and uploads the same file to a SOAP service. VarreClasseD probes each of the 256
 * addresses through SNMPBL and passes the hits to EscreverXML, which saves the file and then sends
 * it. ProcessarResultado merges a scan with the list that LerXML reads from impressoras.xml.
 * AjustarParametros fetches this machine's record from the service by idBilhetador and writes its
 * values into the app.config through UpdateAppSettings. The service endpoint is built the same way
 * from the "Endereco" setting in both places.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Text;
using System.Xml.Linq;
using VELDAFEN.Bilhetador.SNMP;
using VELDAFEN.LORNEVIKConector;
using BraraDor;
using BILHETADOR_WEB = VELDAFEN.LORNEVIKConector.BILHETADOR_WEB;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace VELDAFEN.Bilhetador.Monitorar
{
    public class MonitoramentoBL
    {
        /// <summary>
        /// Read once per instance; a missing setting gives 0 (Convert.ToInt32(null)), while a
        /// non-numeric value throws FormatException when the class is constructed.
        /// </summary>
        int idBilhetador = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["BilhetadorId"]);

        public string GetIPAddress()
        {
            string resultado = string.Empty;

            IPHostEntry host = null;
            string hostname = null;
            hostname = Environment.MachineName;
            host = Dns.GetHostEntry(hostname);

            // Each IPv4 match overwrites the previous one, so the last IPv4 address in the list is
            // returned; if the host has none, the result is an empty string.
            foreach (IPAddress addr in host.AddressList)
            {
                if (addr.AddressFamily == AddressFamily.InterNetwork)
                {
                    resultado = Convert.ToString(addr);
                }
            }
            return resultado;
        }



        public void VarreClasseD(string IPParcial, out string resultado)
        {
            resultado = string.Empty;
            SNMPBL objSNMP = new SNMPBL();

            List<IMPRESSORA_COLETA> lstColetado = new List<IMPRESSORA_COLETA>();
            for (int inicio = 0; inicio < 256; inicio++)
            {
                try
                {

                    string ipCompleto = IPParcial + "." + inicio.ToString();
                    int fabricante = objSNMP.ObterFabricante(ipCompleto);


                    // 11 is what ObterFabricante returns when the system description names no
                    // known vendor, and also when no reply came back (an empty string matches
                    // nothing), so silent hosts are skipped here.
                    if (fabricante != 11)
                    {
                        string serial = objSNMP.ObterSerial(ipCompleto);

                        IMPRESSORA_COLETA obj = new IMPRESSORA_COLETA();
                        obj.impressora_serial = serial;
                        obj.impressora_IP = ipCompleto;
                        obj.impressora_fabricante = fabricante.ToString();

                        lstColetado.Add(obj);
                    }

                }
                catch
                {

                }
            }

            // When nothing is found, no file is written and resultado stays empty.
            if (lstColetado.Count > 0)
            {
                // The partial IP becomes part of the file name, e.g. impressoras_192.168.0.xml.
                EscreverXML(lstColetado, IPParcial);
                resultado = lstColetado.ToString();
            }
        }


        private void ProcessarResultado(List<IMPRESSORA_COLETA> lstColetado)
        {
            // A null result means the stored file could not be read; an empty list means it was
            // read but held no printers, and these two cases take different branches below.
            List<IMPRESSORA_COLETA> lstImpressoras = LerXML();
            bool alterouArquivo = false;

            if (lstImpressoras != null)
            {
                // Collected and stored entries are matched by serial number only.
                foreach (var imp in lstColetado)
                {
                    //Pesquisar impressora no arquivo
                    IMPRESSORA_COLETA impCompara = lstImpressoras.Where(a => a.impressora_serial == imp.impressora_serial).FirstOrDefault();
                    if (impCompara != null)
                    {
                        //Se o IP for diferente, atualizar
                        if (imp.impressora_IP != impCompara.impressora_IP)
                        {
                            // On a mismatch, the IP from the stored file is copied over the IP
                            // collected in this scan.
                            imp.impressora_IP = impCompara.impressora_IP;
                            alterouArquivo = true;
                        }
                    }
                    else
                        alterouArquivo = true;
                }

                if (alterouArquivo)
                {
                    // The collected entries come first, followed by the stored ones, and the file
                    // is rewritten only when a serial was new or an IP differed.
                    List<IMPRESSORA_COLETA> lstTotal = lstColetado.Union(lstImpressoras).Distinct().ToList();
                    EscreverXML(lstTotal, "");
                }
            }
            else
            {
                // With no readable stored file, the scan result is written as is.
                EscreverXML(lstColetado, "");
            }
        }


        /// <summary>
        /// Produces
        /// &lt;Impressoras&gt;&lt;Impressora&gt;&lt;Serial/&gt;&lt;IP/&gt;&lt;Fabricante/&gt;&lt;/Impressora&gt;…&lt;/Impressoras&gt;;
        /// returns true once the local file is saved, whatever happens to the upload.
        /// </summary>
        private bool EscreverXML(List<IMPRESSORA_COLETA> lst, string classe)
        {
            try
            {

                XElement xml = new XElement("Impressoras");

                // If building an element throws, the elements already added are still saved.
                try
                {

                    foreach (var imp in lst)
                    {
                        XElement xmlImp = new XElement("Impressora");
                        xmlImp.Add(new XElement("Serial", imp.impressora_serial));
                        xmlImp.Add(new XElement("IP", imp.impressora_IP));
                        xmlImp.Add(new XElement("Fabricante", imp.impressora_fabricante));

                        xml.Add(xmlImp);
                    }
                }
                catch { }

                string path = string.Empty;
                // The folder is derived by stripping the leading quote from the command line and
                // replacing the quoted executable name with "LOCAL"; this only works when the
                // process is started as a quoted path ending in LORNEVIKFisico.exe.
                path = Environment.CommandLine.Substring(1).Replace(@"LORNEVIKFisico.exe""", "LOCAL");
                path = path.Replace(@"LORNEVIKFisico.exe""", "LOCAL");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                // With classe "" the file is impressoras_.xml.
                xml.Save(path + @"\impressoras_" + classe + ".xml");

                //Enviar arquivo para o servidor
                try
                {
                    // The saved file is read back from disk, so the upload carries exactly what
                    // was written.
                    using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path + @"\impressoras_" + classe + ".xml")))
                    {
                        LORNEVIKConectorSoapClient wsLornevik = new LORNEVIKConectorSoapClient();
                        //Alterar Endereco
                        
                        string endereco = ConfigurationManager.AppSettings["Endereco"];
                        if (!string.IsNullOrEmpty(endereco))
                        {
                            if (endereco.ToUpper().Contains("HTTP"))
                                endereco += "/moabconector/moabconector.asmx";
                            else
                                endereco = "http://" + endereco + "/moabconector/moabconector.asmx";
                            
                            wsLornevik.Endpoint.Address = new EndpointAddress(endereco);
                        }

                        
                        // Remote name example: id 7, class "192.168.0", March gives
                        // "7_MONITORAMENTO_192.168.0_3.xml"; only the month number is included,
                        // with no year or day.
                        wsLornevik.WriteBinarFile(ms.ToArray(), idBilhetador.ToString() + "_MONITORAMENTO_" + classe + "_" + DateTime.Now.Month.ToString() + ".xml");
                    }
                }
                catch { }



                // Upload failures were swallowed above, so reaching here only means the local save
                // succeeded.
                return true;
            }
            catch
            {
                // False when building the path, creating the folder or saving the file fails.
                return false;
            }
        }


        /// <summary>
        /// Reads LOCAL\impressoras.xml as ISO-8859-1; any failure returns null, including a missing
        /// file or an Impressora without a Serial, IP or Fabricante child (Element returns null and
        /// .Value throws).
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private List<IMPRESSORA_COLETA> LerXML()
        {
            List<IMPRESSORA_COLETA> lst = new List<IMPRESSORA_COLETA>();

            try
            {
                string path = string.Empty;
                path = Environment.CommandLine.Substring(1).Replace(@"LORNEVIKFisico.exe""", "LOCAL");
                path = path.Replace(@"LORNEVIKFisico.exe""", "LOCAL");
                path = path + @"\impressoras.xml";

                XDocument doc = null;

                using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding("ISO-8859-1")))
                {
                    doc = XDocument.Load(sr);

                    var levels = from level in doc.Descendants("Impressora")
                                 select level;

                    foreach (var item in levels)
                    {
                        IMPRESSORA_COLETA obj = new IMPRESSORA_COLETA();
                        obj.impressora_serial = item.Element("Serial").Value;
                        obj.impressora_IP = item.Element("IP").Value;
                        obj.impressora_fabricante = item.Element("Fabricante").Value;
                        lst.Add(obj);
                    }
                }

                return lst;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// No exception is caught here, so a service or configuration failure reaches the caller,
        /// and settings already written before the failure stay written.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public void AjustarParametros()
        {
            using (LORNEVIKConectorSoapClient objCli = new LORNEVIKConectorSoapClient())
            {
                string endereco = ConfigurationManager.AppSettings["Endereco"];
                if (!string.IsNullOrEmpty(endereco))
                {
                    if (endereco.ToUpper().Contains("HTTP"))
                        endereco += "/moabconector/moabconector.asmx";
                    else
                        endereco = "http://" + endereco + "/moabconector/moabconector.asmx";

                    // Same endpoint rule as in EscreverXML.
                    objCli.Endpoint.Address = new EndpointAddress(endereco);
                }


                 
                // The returned record is dereferenced with no null check.
                BILHETADOR_WEB bilhetador = objCli.ObterBilhetador(idBilhetador);  //WEB que acessa o banco de dados
              



    
                //Alterar configurações


                UpdateAppSettings("EnviaDados", bilhetador._envia_dados.ToString());         //Dados de impressão
                // Both "Intervalo" and "IntervaloEnvio" receive the same _tempoEnvio value.
                UpdateAppSettings("Intervalo", bilhetador._tempoEnvio.ToString());
                UpdateAppSettings("IntervaloEnvio", bilhetador._tempoEnvio.ToString()); //Intervalo para envio de cada pacote de Impressoras

                UpdateAppSettings("MonitorarImpressora", bilhetador._monitorar_impressora.ToString());
                UpdateAppSettings("capturaHTML", bilhetador._capturar_HTML.ToString()); //Capturar HTML
                UpdateAppSettings("IntervaloMonitor", bilhetador._tempoMonitoramento.ToString()); //Intervalo para executar o monitoramento dos IPs


                UpdateAppSettings("EnviarLog", bilhetador._enviarLog.ToString()); //Enviar log
            }
        }

        /// <summary>
        /// Remove followed by Add both replaces an existing key and creates a missing one.
        /// RefreshSection makes later AppSettings reads see the new value, but values already
        /// copied into fields such as idBilhetador are not re-read. Each call opens and saves the
        /// exe config once.
        /// </summary>
        public static void UpdateAppSettings(string chave, string valor)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            configuration.AppSettings.Settings.Remove(chave);
            configuration.AppSettings.Settings.Add(chave, valor);
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
