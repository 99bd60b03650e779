/*
 * Collects printer data over SNMP for one collector ID and sends it as an XML report to a SOAP
 * service. BilhetarImpressoras fetches the printer list from the service. For each printer it
 * reads identity, then counters, and then toners and other consumables only when at least one
 * counter came back; each reading comes either from fixed OIDs or from a scan of indexed OIDs 1 to
 * 19. Fully collected printers go to enviarBilhetagem, which serialises them and sends them
 * through WriteBinarFile, saving a local copy if that fails. One SNMPBL created per run is shared
 * by all readers, and problems accumulate as text in out strings rather than being thrown;
 * enviarLogServidor can then send that text to the service.
 */
using VELDAFEN.Bilhetador.SNMP;
using VELDAFEN.LORNEVIKConector;
using BraraDor;
using IMPRESSORA_WEB_NEW = VELDAFEN.LORNEVIKConector.IMPRESSORA_WEB_NEW;
using CONSUMIVEL_WEB_NEW = VELDAFEN.LORNEVIKConector.CONSUMIVEL_WEB_NEW;
using CONTADORES_WEB_NEW = VELDAFEN.LORNEVIKConector.CONTADORES_WEB_NEW;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;

namespace VELDAFEN.Bilhetador
{
    /// <summary>
    /// Apart from settings read at construction, the only state is the snmpBL field, which
    /// BilhetarImpressoras replaces on every call; the SNMP helpers receive that instance as a
    /// parameter instead of reading the field.
    /// </summary>
    public class BilhetarBL
    {

        //Debug
        bool debug = Convert.ToBoolean(ConfigurationManager.AppSettings["Debug"]);
        /// <summary>
        /// When true, HTML status pages named by the server for counters and toners are downloaded
        /// and forwarded; each use also needs a non-empty page address.
        /// </summary>
        bool capturaHTML = Convert.ToBoolean(ConfigurationManager.AppSettings["capturaHTML"]);
        /// <summary>
        /// Identifies this collector when enviarLogServidor sends logs; a missing key gives 0.
        /// BilhetarImpressoras does not read it and takes its ID as a parameter instead.
        /// </summary>
        int BilhetadorId = Convert.ToInt32(ConfigurationManager.AppSettings["BilhetadorId"]);


        //SNMP
        SNMPBL snmpBL;

        /// <summary>
        /// Runs one full collection cycle for idBilhetador. Failures are not thrown: each printer
        /// has its own try/catch, so one bad device only adds its message to erro and the loop
        /// moves on, and the outer catch covers list retrieval. log and erro are plain concatenated
        /// text that a caller can pass on to enviarLogServidor.
        /// </summary>
        public void BilhetarImpressoras(int idBilhetador, out string log, out string erro)
        {
            log = string.Empty;
            erro = string.Empty;
            // A new SNMPBL per run, shared by every reader below for all printers of this cycle.
            snmpBL = new SNMPBL();
            string erroAux = string.Empty;
            string LogAux = string.Empty;
            try
            {

                // Null here means the service call failed and obterLista has already written the
                // event log; an empty list is not null, so it is logged as zero equipment and ends
                // with the no-equipment message because nothing is collected.
                List<IMPRESSORA_WEB_NEW> equipamentos = obterLista(idBilhetador);
                if (equipamentos != null)
                {
                    log += "Iniciando a coleta para " + equipamentos.Count.ToString() + " equipamentos!";

                    List<IMPRESSORA_COLETA> ListaFinal = new List<IMPRESSORA_COLETA>();
                    
                    foreach (IMPRESSORA_WEB_NEW imp in equipamentos)
                    {
                        try
                        {
                            erroAux = "";
                            IMPRESSORA_COLETA printerCol = new IMPRESSORA_COLETA();
                            log += "Buscar dados da impressora " + imp._impressora_serial;

                            // On an SNMP failure obterDadosImpressora still returns a record
                            // carrying the serial the server sent, so the printer continues; only
                            // an empty serial skips it below.
                            printerCol = obterDadosImpressora(idBilhetador, imp, snmpBL, out LogAux, out erroAux);
                            erro += erroAux;
                            log += LogAux;


                            // Printers with an empty serial are neither collected nor reported,
                            // and no error text is added for them here.
                            if (!string.IsNullOrEmpty(printerCol.impressora_serial))
                            {

                                LogAux = "";
                                erroAux = "";

                                // Counters are read first because toners and consumables are read,
                                // and the printer added to ListaFinal, only when at least one
                                // counter entry came back.
                                printerCol.CONTADOR_FISICO = obterDadosContador(idBilhetador, imp._impressora_IP, imp._contadores, snmpBL, out LogAux, out erroAux);

                                erro += erroAux;
                                log += LogAux;

                                //Verifica coleta de toners
                                if (printerCol.CONTADOR_FISICO.Count > 0)
                                {
                                    // Consumables are split by the _toner flag: toners become
                                    // TONER_COLETA entries with colour, pages and yield, and the
                                    // rest become CONSUMIVEIS_COLETA entries carrying a percentage
                                    // string.
                                    List<CONSUMIVEL_WEB_NEW> consumiveisToner = imp._consumiveis.Where(a => a._toner == true).ToList();
                                    List<CONSUMIVEL_WEB_NEW> consumiveisOutros = imp._consumiveis.Where(a => a._toner == false).ToList();
                                    if (consumiveisToner.Count > 0)
                                    {
                                        LogAux = "";
                                        erroAux = "";

                                        List<TONER_COLETA> lstToners = new List<TONER_COLETA>();
                                        // The first toner's _tipo_busca picks the strategy for the
                                        // whole group: 0 reads each toner at its own fixed OIDs,
                                        // and any other value scans indexed OIDs by colour. If the
                                        // chosen reader returns null, AddRange throws
                                        // ArgumentNullException and the printer-level catch leaves
                                        // this printer out of the report.
                                        if(consumiveisToner.ElementAt(0)._tipo_busca == 0)
                                            lstToners.AddRange(obterDadosToner(idBilhetador, imp._impressora_IP, consumiveisToner, snmpBL, out LogAux, out erroAux));
                                        else
                                            lstToners.AddRange(obterDadosTonerPercorre(idBilhetador, imp._impressora_IP, consumiveisToner, snmpBL, out LogAux, out erroAux));
                                        printerCol.TONER = lstToners;

                                        log += LogAux;
                                        erro += erroAux;

                                        log += "\nColetado Toner  " + consumiveisToner.Count.ToString() + " toner do equipamento " + printerCol.impressora_serial;
                                        //Buscar html de toners
                                        if (!string.IsNullOrEmpty(consumiveisToner.ElementAt(0)._html_consumivel) && this.capturaHTML == true)
                                            obterHMTLToner(consumiveisToner.ElementAt(0)._html_consumivel, idBilhetador, imp._impressora_serial, imp._impressora_IP);
                                    }
                                    if (consumiveisOutros.Count > 0)
                                    {
                                        LogAux = "";
                                        erroAux = "";

                                        List<CONSUMIVEIS_COLETA> lstOutros = new List<CONSUMIVEIS_COLETA>();
                                        foreach (CONSUMIVEL_WEB_NEW cons in consumiveisOutros)
                                        {
                                            try
                                            {
                                                
                                                // Each non-toner consumable picks its own strategy
                                                // from its own _tipo_busca, unlike toners. A null
                                                // result, from no matching slot in the scan or a
                                                // failed read, is still added to the list;
                                                // enviarBilhetagem later skips such entries through
                                                // its empty catch.
                                                if (cons._tipo_busca == 0)
                                                    lstOutros.Add(obterDadosConsumivel(idBilhetador, imp._impressora_IP, cons, snmpBL, out LogAux, out erroAux));
                                                else
                                                    lstOutros.Add(obterDadosConsumivelPercorre(idBilhetador, imp._impressora_IP, cons, snmpBL, out LogAux, out erroAux));
                                                log += LogAux;
                                            }
                                            catch (Exception ex)
                                            {
                                                erro += "\nErro ao buscar consumivel " + cons._descricao + ": " + ex.Message;
                                            }
                                        }
                                        printerCol.CONSUMIVEIS = lstOutros;

                                        log += LogAux;
                                        erro += erroAux;

                                        log += "\nColetado Consumiveis  " + lstOutros.Count.ToString() + " consumiveis do equipamento " + printerCol.impressora_serial;
                                    }
                                    //Insere na coleção final
                                    ListaFinal.Add(printerCol);
                                    log += "\nColeta realizada para equipamento " + printerCol.ToString();
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            erro += "\n" + ex.Message;
                        }

                    }

                    // The send step runs only when at least one printer passed the serial and
                    // counter checks above.
                    if (ListaFinal.Count > 0)
                    {
                        log += "\nVai enviar a lista coletada de " + ListaFinal.Count.ToString();
                        string erroEnvio = "";
                        enviarBilhetagem(ListaFinal, out erroEnvio);
                    }
                    else
                        log += "\nNão foi possivel coletar nenhum equipamento!";
                }
                else
                {
                    // Reached only when obterLista failed; that error was already written to the
                    // event log there, and log and erro stay empty for this run.
                    System.Diagnostics.EventLog.WriteEntry("Bilhetador", "Retornado null na lisa de impressoras", System.Diagnostics.EventLogEntryType.Information);
                }
            }
            catch (Exception ex)
            {
                erro += "\n" + ex.Message;
            }


        }


        /// <summary>
        /// Fetches the printers assigned to idBilhetador from the SOAP service, disposing the
        /// client through the using block after the call. Any failure, including endpoint or
        /// network errors, is written to the Windows event log under the source Bilhetador and
        /// turned into a null return.
        /// </summary>
        private List<IMPRESSORA_WEB_NEW> obterLista(int idBilhetador)
        {
            try
            {
                var printer = new IMPRESSORA_WEB_NEW();

                using (LORNEVIKConectorSoapClient client = new LORNEVIKConectorSoapClient())
                {
                    string endereco = ConfigurationManager.AppSettings["Endereco"];
                    if (!string.IsNullOrEmpty(endereco))
                    {
                        if (endereco.ToUpper().Contains("HTTP"))
                            endereco = endereco + "/moabconector/moabconector.asmx";
                        else
                            endereco = "http://" + endereco + "/moabconector/moabconector.asmx";

                        client.Endpoint.Address = new EndpointAddress(endereco);
                    }

                    List<IMPRESSORA_WEB_NEW> retorno = client.ListarImpressorasNew(idBilhetador).ToList();
                    return retorno;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("Bilhetador", "Erro ao buscar impressoras: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return null;
            }

        }

        /// <summary>
        /// Builds the printer's collection record: colour, A3 and multi flags and the IP come from
        /// the server record, while manufacturer text and serial are read live over SNMP from two
        /// fixed OIDs. If anything outside the HTML step throws, the catch returns the same record
        /// with an empty manufacturer and the serial the server supplied, so the caller can still
        /// proceed.
        /// </summary>
        private IMPRESSORA_COLETA obterDadosImpressora(int idBilhetador, IMPRESSORA_WEB_NEW imp, SNMPBL snmpBL, out string Log, out string erro)
        {
            Log = string.Empty;
            erro = string.Empty;
            try
            {
                Log += "Ip vindo do servidor: " + imp._impressora_IP + "\n";
                IMPRESSORA_COLETA impColeta = new IMPRESSORA_COLETA();
                impColeta.impressora_color = imp._impressora_color;
                impColeta.impressora_IP = imp._impressora_IP;
                // These two reads are the only SNMP calls in this method; either one throwing
                // sends control to the fallback record in the outer catch.
                impColeta.impressora_fabricante = snmpBL.ObterOIDs(imp._impressora_IP, ".1.3.6.1.2.1.1.1.0");
                Log += "Fabricante: " + impColeta.impressora_fabricante + "\n";
                impColeta.impressora_serial = snmpBL.ObterOIDs(imp._impressora_IP, ".1.3.6.1.2.1.43.5.1.1.17.1");
                Log += "Serial: " + impColeta.impressora_serial + "\n";
                impColeta.impressora_A3 = imp._impressora_A3;
                impColeta.impressora_multi = imp._impressora_multi;



                //Verifica se existe endereço html ao invés de de oid para impressões/copias
                if (!string.IsNullOrEmpty(imp._impressora_pagina_html.Trim()) && this.capturaHTML == true && !string.IsNullOrEmpty(impColeta.impressora_serial))
                {
                    // HTML capture needs a non-blank page path, capturaHTML on and a serial read
                    // from the device; its failures only add to erro and never discard the SNMP
                    // data already gathered.
                    Log += "Tentando ler HTML dos contadores!\n";
                    try
                    {
                        using (WebClient client = new WebClient())
                        {
                            string diretorioHtml = string.Empty;
                            // Derives an HTML folder next to the executable: Substring(1) drops
                            // the opening quote of the command line, and the executable name with
                            // its closing quote is replaced by HTML. This relies on the process
                            // being started with a quoted path ending in that exact file name.
                            diretorioHtml = Environment.CommandLine.Substring(1).Replace("LORNEVIKFisico.exe\"", "HTML");
                            diretorioHtml = diretorioHtml.Replace("LORNEVIKFisico.exe\"", "HTML");
                            if (!Directory.Exists(diretorioHtml))
                                Directory.CreateDirectory(diretorioHtml);

                            // The local name holds the collector ID, the sanitised serial and the
                            // current month number, so runs within the same month use the same
                            // local path.
                            string enderecoArquivo = diretorioHtml + "\\" + idBilhetador + "_HTML_" + nomeArquivo(impColeta.impressora_serial) + "_" + DateTime.Now.Month + ".html";

                            client.DownloadFile("http://" + impColeta.impressora_IP + imp._impressora_pagina_html, enderecoArquivo);
                            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(enderecoArquivo)))
                            {
                                LORNEVIKConectorSoapClient ws = new LORNEVIKConectorSoapClient();
                                string endereco = ConfigurationManager.AppSettings["Endereco"];
                                if (!string.IsNullOrEmpty(endereco))
                                {
                                    if (endereco.ToUpper().Contains("HTTP"))
                                        endereco = endereco + "/moabconector/moabconector.asmx";
                                    else
                                        endereco = "http://" + endereco + "/moabconector/moabconector.asmx";

                                    ws.Endpoint.Address = new EndpointAddress(endereco);
                                }


                                // The downloaded file is read back from disk and sent through
                                // WriteBinarFile under a name that also includes the IP, unlike
                                // the local file name.
                                ws.WriteBinarFile(ms.ToArray(), idBilhetador.ToString() + "_HTML_" + nomeArquivo(impColeta.impressora_serial) + "_" + impColeta.impressora_IP + "_" + DateTime.Now.Month + ".html");
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        erro += "\nErro ao obter HTML da impressoras: " + ex.Message;
                    }
                }
                return impColeta;
            }
            catch (Exception ex)
            {
                // Fallback record: the manufacturer is blanked and the server's serial replaces
                // the SNMP one, so the printer is not skipped by the empty-serial check in
                // BilhetarImpressoras.
                IMPRESSORA_COLETA impColeta = new IMPRESSORA_COLETA();
                impColeta.impressora_color = imp._impressora_color;
                impColeta.impressora_IP = imp._impressora_IP;
                impColeta.impressora_fabricante = "";
                impColeta.impressora_serial = imp._impressora_serial;
                impColeta.impressora_A3 = imp._impressora_A3;
                impColeta.impressora_multi = imp._impressora_multi;

                erro += "\nErro ao obter dados da impressoras: " + ex.Message;
                return impColeta;
            }
        }

        /// <summary>
        /// Collects all counters for one printer, fixed ones first and scanned ones second, and
        /// appends a derived duplex counter. Errors are caught as a whole, so the entries collected
        /// before a failure are still returned; the result is never null, though it may be empty.
        /// </summary>
        private List<CONTADOR_FISICO_COLETA> obterDadosContador(int idBilhetador, string ip, CONTADORES_WEB_NEW[] conts, SNMPBL snmpBL, out string Log, out string erro)
        {
            Log = string.Empty;
            erro = string.Empty;
            List<CONTADOR_FISICO_COLETA> lst = new List<CONTADOR_FISICO_COLETA>();
            try
            {
                // _tipo_busca 0 marks counters read from a single OID, and 1 marks counters whose
                // several OIDs are summed per type; counters with any other value are not read.
                CONTADORES_WEB_NEW[] contFixo = conts.Where(a => a._tipo_busca == 0).ToArray();
                List<CONTADOR_FISICO_COLETA> contadFixo = obterDadosContadorFixo(idBilhetador, ip, contFixo, snmpBL);
                lst.AddRange(contadFixo);
                
                Log += "Foi obtido " + contadFixo.Count.ToString() + " contadores fixos de " + contFixo.Count().ToString() + "\n";

                CONTADORES_WEB_NEW[] contPercorre = conts.Where(a => a._tipo_busca == 1).ToArray();
                List<CONTADOR_FISICO_COLETA> contadPercorre = obterDadosContadorPercorre(idBilhetador, ip, contPercorre, snmpBL);
                lst.AddRange(contadPercorre);

                Log += "Foi obtido " + contadPercorre.Count.ToString() + " contadores percorre de " + contPercorre.Count().ToString() + "\n";

                //Verifica o duplex
                var totalFB = lst.FirstOrDefault(a => a.TIPO_CONTADOR_ID == (int)TipoContadorEnum.TOTAL_FB);
                // Duplex is derived only when a TOTAL_FB counter exists. It also needs an
                // IMPRESSAO counter; without one, dereferencing the null totalImpressao throws and
                // the catch returns the list without a duplex entry.
                if (totalFB != null)
                {
                    var totalImpressao = lst.FirstOrDefault(a => a.TIPO_CONTADOR_ID == (int)TipoContadorEnum.IMPRESSAO);
                    CONTADOR_FISICO_COLETA contDuplex = new CONTADOR_FISICO_COLETA();
                    contDuplex.CONTADOR_FISICO_DATA = DateTime.Now;
                    contDuplex.TIPO_CONTADOR_ID = (int)TipoContadorEnum.IMPRESSAO_DUPLEX;
                    // Pages printed minus TOTAL_FB, doubled: with IMPRESSAO at 1000 and TOTAL_FB
                    // at 800 the duplex count is (1000 - 800) * 2 = 400. When several counters
                    // share a type, only the first one in the list is used.
                    contDuplex.CONTADOR_FISICO_QUANTIDADE = (totalImpressao.CONTADOR_FISICO_QUANTIDADE - totalFB.CONTADOR_FISICO_QUANTIDADE) * 2;

                    lst.Add(contDuplex);

                    Log += "Foi calculado o duplex!\n";
                }
            }
            catch (Exception ex)
            {
                erro += "\nErro: " + ex.Message;
            }

            return lst;

        }

        /// <summary>
        /// Reads one integer per counter from its own OID. A single failed read discards the whole
        /// fixed set by returning null, which makes the AddRange in obterDadosContador throw and
        /// leaves that list empty.
        /// </summary>
        private List<CONTADOR_FISICO_COLETA> obterDadosContadorFixo(int idBilhetador, string ip, CONTADORES_WEB_NEW[] conts, SNMPBL snmpBL)
        {
            try
            {
                var lst = new List<CONTADOR_FISICO_COLETA>();

                foreach (var item in conts)
                {
                    var cont = new CONTADOR_FISICO_COLETA();
                    cont.CONTADOR_FISICO_DATA = DateTime.Now;
                    // Each entry gets its own timestamp just before its read, so entries in one
                    // list can differ slightly in time.
                    cont.CONTADOR_FISICO_QUANTIDADE = snmpBL.ObterOID(ip, item._oid);
                    cont.TIPO_CONTADOR_ID = item._tipo_contador;
                    lst.Add(cont);
                }
                return lst;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Groups scanned counters by _tipo_contador and returns one entry per distinct type
        /// holding the sum of all its OIDs; for example, two OIDs of the same type reading 120 and
        /// 80 give one entry of 200. Any failed read returns null and is written to the event log.
        /// </summary>
        private List<CONTADOR_FISICO_COLETA> obterDadosContadorPercorre(int idBilhetador, string ip, CONTADORES_WEB_NEW[] conts, SNMPBL snmpBL)
        {
            try
            {

                var lst = new List<CONTADOR_FISICO_COLETA>();
                List<int> tiposContador = conts.Select(a => a._tipo_contador).Distinct().ToList();
                //Agrega resultados
                foreach (int tipoC in tiposContador)
                {
                    CONTADOR_FISICO_COLETA cont = new CONTADOR_FISICO_COLETA();
                    cont.CONTADOR_FISICO_DATA = DateTime.Now;

                    int totalContador = 0;

                    foreach (CONTADORES_WEB_NEW value in conts)
                    {
                        if (value._tipo_contador == tipoC)
                            totalContador += snmpBL.ObterOID(ip, value._oid);
                    }

                    cont.TIPO_CONTADOR_ID = tipoC;
                    cont.CONTADOR_FISICO_QUANTIDADE = totalContador;
                    lst.Add(cont);
                }

                return lst;

            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Bilhetador", "Erro ao obter Contadores: " + ex.Message, EventLogEntryType.Error);
                return null;
            }

        }

        /// <summary>
        /// Reads toners that each have their own fixed OIDs. Each toner has its own try, so one
        /// failing toner is reported in erro and the event log while the rest continue; only a
        /// failure outside that loop returns null.
        /// </summary>
        private List<TONER_COLETA> obterDadosToner(int idBilhetador, string ip, List<CONSUMIVEL_WEB_NEW> conts, SNMPBL snmpBL, out string Log, out string erro)
        {
            Log = string.Empty;
            erro = string.Empty;
            try
            {
                var lst = new List<TONER_COLETA>();

                foreach (CONSUMIVEL_WEB_NEW cons in conts)
                {
                    try
                    {
                        TONER_COLETA toner = new TONER_COLETA();

                        //Armazena a data da leitura
                        toner.TONER_DATA_LEITURA = DateTime.Now;


                        //Busca a cor
                        string strCor = snmpBL.ObterOIDs(ip, cons._oid_descricao);
                        // Colour is classified by English or Portuguese keywords in the SNMP
                        // description, tested in the order black, cyan, magenta, yellow, so a
                        // description naming two colours takes the first match. Unmatched text
                        // becomes OUTRO and is noted in Log.
                        if (strCor.ToUpper().Contains("BLACK") || strCor.ToUpper().Contains("PRETO"))
                            toner.TIPO_TONER_ID = (int)TipoTonerEnum.BLACK;
                        else if (strCor.ToUpper().Contains("CYAN") || strCor.ToUpper().Contains("CIANO"))
                            toner.TIPO_TONER_ID = (int)TipoTonerEnum.CYAN;
                        else if (strCor.ToUpper().Contains("MAGENTA"))
                            toner.TIPO_TONER_ID = (int)TipoTonerEnum.MAGENTA;
                        else if (strCor.ToUpper().Contains("YELLOW") || strCor.ToUpper().Contains("AMARELO"))
                            toner.TIPO_TONER_ID = (int)TipoTonerEnum.YELLOW;
                        else
                        {
                            toner.TIPO_TONER_ID = (int)TipoTonerEnum.OUTRO;
                            Log += "Não veio toner para o OID " + cons._oid_descricao;
                        }

                        //Verifica porcentagem
                        if (toner.TIPO_TONER_ID > 0)
                        {
                            // Readings are taken only for a positive type ID; a toner that fails
                            // that check is not added to the list.
                            toner.TONER_PAGINAS = snmpBL.ObterOID(ip, cons._oid_paginas);
                            int Max = snmpBL.ObterOID(ip, cons._oid_max);
                            toner.TONER_RENDIMENTO = Max;

                            int Atual = snmpBL.ObterOID(ip, cons._oid_level);
                            // Level as a whole percentage of the maximum, truncated: Atual 350 of
                            // Max 1000 gives 35000 / 1000 = 35, and 999 of 1000 gives 99. A Max of
                            // 0 throws DivideByZeroException, which the per-toner catch reports,
                            // and that toner is skipped.
                            int PorcShort = System.Convert.ToInt32((Atual * 100) / Max);
                            toner.TONER_PORCENTAGEM = PorcShort;

                            //Busca o serial
                            try
                            {
                                // The toner serial is optional: an empty OID is not queried and a
                                // failed read is ignored, leaving the serial unset.
                                if (!string.IsNullOrEmpty(cons._oid_serial))
                                    toner.TONER_SERIAL = snmpBL.ObterOIDs(ip, cons._oid_serial);
                            }
                            catch { }

                            Log += "Lido toner fixo " + cons._oid_descricao + " com porcentagem: " + PorcShort.ToString() + "\n";
                            lst.Add(toner);
                        }
                    }
                    catch (Exception ex)
                    {
                        erro += "Erro ao obter consumivel " + cons._descricao + ": " + ex.Message;
                        EventLog.WriteEntry("Bilhetador", "Erro ao obter consumivel " + cons._descricao + ": " + ex.Message, EventLogEntryType.Error);
                    }
                }

                Log = "Foi lido " + lst.Count().ToString() + " tonner(s)\n";
                return lst;
            }
            catch (Exception ex)
            {
                erro += "Erro ao obter consumivel: " + ex.Message;
                EventLog.WriteEntry("Bilhetador", "Erro ao obter Contadores: " + ex.Message, EventLogEntryType.Error);
                return null;
            }
        }

        /// <summary>
        /// Finds toners by scanning indexes 1 to 19 appended to each consumable's base OIDs. A slot
        /// is taken only when its description names a cartridge or toner and both that description
        /// and the consumable's _busca text name the same colour. Every matching slot is added, so
        /// one consumable can contribute more than one entry. An exception from a serial or
        /// description read ends the whole method with null.
        /// </summary>
        private List<TONER_COLETA> obterDadosTonerPercorre(int idBilhetador, string ip, List<CONSUMIVEL_WEB_NEW> conts, SNMPBL snmpBL, out string Log, out string erro)
        {
            // Counts colour matches across all consumables of this printer, not per consumable; it
            // controls the early break at the end of the outer loop.
            int qtdeConsLidos = 0;
            Log = string.Empty;
            erro = string.Empty;
            List<TONER_COLETA> lst = new List<TONER_COLETA>();
            foreach (CONSUMIVEL_WEB_NEW cons in conts)
            {
                try
                {
                    // The base OIDs are used as plain prefixes: index 7 turns a base ending in a
                    // dot into that base followed by 7.
                    for (int i = 1; i <= 19; i++)
                    {
                        bool captura = false;
                        // The serial is read for every index before the slot is known to match, so
                        // a failing read here aborts the method even for slots that would be
                        // passed over.
                        string oidSerial = cons._oid_serial + i.ToString();
                        string serialToner = snmpBL.ObterOIDs(ip, oidSerial);
                        TONER_COLETA toner = new TONER_COLETA();

                        //trata string da busca
                        string strBusca = cons._busca;

                        string strCor = snmpBL.ObterOIDs(ip, cons._oid_descricao + i.ToString());
                        Log += " Toner percorre: " + strCor;
                        // A slot must mention CARTRIDGE, CARTUCHO or TONER before colour matching;
                        // other supplies at the same indexes are passed over.
                        if (strCor.ToUpper().Contains("CARTRIDGE") || strCor.ToUpper().Contains("CARTUCHO") || strCor.ToUpper().Contains("TONER")) //Se for toner
                        {
                            //Busca a cor
                            
                            if ((strCor.ToUpper().Contains("BLACK") || strCor.ToUpper().Contains("PRETO")) &&
                                (strBusca.ToUpper().Contains("BLACK") || strBusca.ToUpper().Contains("PRETO")))
                                                           {
                                toner.TIPO_TONER_ID = (int)TipoTonerEnum.BLACK;
                                captura = true;
                                //CORP-11 Total de toners armazenados
                                qtdeConsLidos++;
                            }
                            else if ((strCor.ToUpper().Contains("CYAN") || strCor.ToUpper().Contains("CIANO"))&&
                                (strBusca.ToUpper().Contains("CYAN") || strBusca.ToUpper().Contains("CIANO")))
                            {
                                toner.TIPO_TONER_ID = (int)TipoTonerEnum.CYAN;
                                captura = true;
                                qtdeConsLidos++;
                            }
                            else if (strCor.ToUpper().Contains("MAGENTA") &&
                                (strBusca.ToUpper().Contains("MAGENTA")))
                            {
                                toner.TIPO_TONER_ID = (int)TipoTonerEnum.MAGENTA;
                                captura = true;
                                qtdeConsLidos++;
                            }
                            else if ((strCor.ToUpper().Contains("YELLOW") || strCor.ToUpper().Contains("AMARELO")) &&
                                (strBusca.ToUpper().Contains("YELLOW") || strBusca.ToUpper().Contains("AMARELO")))
                            {
                                toner.TIPO_TONER_ID = (int)TipoTonerEnum.YELLOW;
                                captura = true;
                                qtdeConsLidos++;
                            }
                            else
                                captura = false;

                            if (captura)
                            {
                                Log = Log + " Entrou toner tipo " + toner.TIPO_TONER_ID + " - " + cons._oid_descricao;
                                //3 Busca as paginas
                                try
                                {
                                    // Page count is optional: a failed read leaves TONER_PAGINAS
                                    // unset and the toner is still added.
                                    toner.TONER_PAGINAS = snmpBL.ObterOID(ip, cons._oid_paginas + i.ToString());
                                }
                                catch { }

                                //2 Armazena o serial
                                toner.TONER_SERIAL = serialToner;



                                //Busca o rendimento
                                try
                                {
                                    // A failed yield read sets TONER_RENDIMENTO to null rather
                                    // than dropping the toner.
                                    int rendimento = snmpBL.ObterOID(ip, cons._oid_rendimento + i.ToString());
                                    toner.TONER_RENDIMENTO = rendimento;
                                }
                                catch
                                {
                                    toner.TONER_RENDIMENTO = null;
                                }

                                toner.TONER_GENUINO = true;
                                //Busca a porcentagem
                                try
                                {
                                    int Porc = snmpBL.ObterOID(ip, cons._oid_level + i.ToString());

                                    // Percentage is level over yield, truncated: level 4200 with
                                    // yield 12000 gives 420000 / 12000 = 35. When the yield is
                                    // null the lifted division gives null, which Convert.ToInt32
                                    // turns into 0; a zero yield throws, the error is reported and
                                    // the reading date is left unset.
                                    int PorcShort = System.Convert.ToInt32((Porc * 100) / toner.TONER_RENDIMENTO);
                                    toner.TONER_PORCENTAGEM = PorcShort;
                                    toner.TONER_DATA_LEITURA = DateTime.Now;
                                    Log += "Lido toner percorre " + strCor + " com porcentagem: " + PorcShort.ToString() + "\n";
                                }
                                catch (Exception ex)
                                {
                                    erro += "Erro ao obter consumivel " + cons._descricao + ": " + ex.Message;
                                    EventLog.WriteEntry("Bilhetador", "Erro ao obter consumivel " + cons._descricao + ": " + ex.Message, EventLogEntryType.Error);
                                }


                                // Added whether or not the percentage step succeeded.
                                lst.Add(toner);
                            }
                        }
                    }


                }
                catch (Exception ex)
                {
                    erro += "Erro ao obter toner percorre: " + ex.Message;
                    EventLog.WriteEntry("Bilhetador", "Erro ao obter toner percorre: " + ex.Message, EventLogEntryType.Error);
                    // Returning null here discards toners already found for earlier consumables;
                    // in BilhetarImpressoras the AddRange on null then throws and the printer is
                    // left out of the report.
                    return null;
                }
                //CORP-11 Total de toners armazenados
                if (qtdeConsLidos == 4)
                {
                    // Because qtdeConsLidos counts across consumables, further consumables are not
                    // scanned once four colour matches are found in total, for example after
                    // black, cyan, magenta and yellow each matched one slot. Each consumable that
                    // is scanned still has all 19 of its indexes read.
                    break;
                }

            }
            return lst.Distinct().ToList();
        }

        /// <summary>
        /// Scans indexes 1 to 19 for a non-toner consumable and returns the first slot whose
        /// description contains either the consumable's _descricao or its _busca text, with all
        /// three compared trimmed and upper-cased. Null is returned when no slot matches or any
        /// read throws; the error text only goes to erro.
        /// </summary>
        private CONSUMIVEIS_COLETA obterDadosConsumivelPercorre(int idBilhetador, string ip, CONSUMIVEL_WEB_NEW item, SNMPBL snmpBL, out string Log, out string erro)
        {
            Log = string.Empty;
            erro = string.Empty;
            CONSUMIVEIS_COLETA cons = new CONSUMIVEIS_COLETA();
            try
            {
                Log += "Lendo consumivel percorre, procurando por: " + item._descricao + " - " + item._busca + " - " + item._oid_descricao + "\n";
                for (int i = 1; i <= 19; i++)
                {

                    string oidSerial = item._oid_serial + i.ToString();
                    string serialToner = snmpBL.ObterOIDs(ip, oidSerial);

                    TONER_COLETA toner = new TONER_COLETA();

                    string strDesc = snmpBL.ObterOIDs(ip, item._oid_descricao + i.ToString());
                    if (strDesc.Trim().ToUpper().Contains(item._descricao.Trim().ToUpper()) || strDesc.Trim().ToUpper().Contains(item._busca.Trim().ToUpper()))
                    {
                        cons._Data = DateTime.Now;
                        // The search key is the configured _busca when set; otherwise it is the
                        // slot's description as read again from the device.
                        if (!string.IsNullOrEmpty(item._busca))
                            cons._ChaveDeBusca = item._busca;
                        else
                            cons._ChaveDeBusca = snmpBL.ObterOIDs(ip, item._oid_descricao + i.ToString());
                        cons._idConsumivel = item._id_consumivel;

                        //Busca o rendimento
                        int Max = snmpBL.ObterOID(ip, item._oid_rendimento + i.ToString());
                        int Atual = snmpBL.ObterOID(ip, item._oid_level + i.ToString());
                        // Same truncating percentage as the fixed reader: level 30 of capacity 120
                        // gives 3000 / 120 = 25, stored as the string 25. A zero capacity throws
                        // and the method returns null.
                        int PorcShort = System.Convert.ToInt32((Atual * 100) / Max);

                        //Busca a serial
                        try
                        {
                            cons._serial = snmpBL.ObterOIDs(ip, item._oid_serial + i.ToString());
                        }
                        catch { }

                        cons._Qtde = PorcShort.ToString();

                        Log += "Incluindo consumivel percorre, descrição: " + strDesc + "\n";
                        // Returning inside the loop means only the first matching slot is
                        // reported, even if later indexes also match.
                        return cons;

                    }
                }
            }
            catch (Exception ex)
            {
                erro += "Erro ao obter consumivel percorre: " + ex.Message;
                return null;
            }
            // Reached when none of the 19 slots matched.
            return null;
        }

        /// <summary>
        /// Reads one non-toner consumable at fixed OIDs and returns its level as a percentage
        /// string. Any failure other than in the optional serial read returns null after adding to
        /// erro and writing the event log.
        /// </summary>
        private CONSUMIVEIS_COLETA obterDadosConsumivel(int idBilhetador, string ip, CONSUMIVEL_WEB_NEW conts, SNMPBL snmpBL, out string Log, out string erro)
        {
            Log = string.Empty;
            erro = string.Empty;
            try
            {

                CONSUMIVEIS_COLETA cons = new CONSUMIVEIS_COLETA();

                //Armazena a data da leitura
                cons._Data = DateTime.Now;

                // A configured _busca is sent as the key; without one, the device's description
                // string is used.
                if (!string.IsNullOrEmpty(conts._busca))
                    cons._ChaveDeBusca = conts._busca;
                else
                    cons._ChaveDeBusca = snmpBL.ObterOIDs(ip, conts._oid_descricao);
                cons._idConsumivel = conts._id_consumivel;

                //Busca o rendimento
                int Max = snmpBL.ObterOID(ip, conts._oid_rendimento);
                int Atual = snmpBL.ObterOID(ip, conts._oid_level);
                // Integer percentage, truncated: 45 of 50 gives 4500 / 50 = 90. The calculation
                // comes before the serial read, so a zero maximum ends the method before the
                // serial is tried.
                int PorcShort = System.Convert.ToInt32((Atual * 100) / Max);


                //Busca a serial
                try
                {
                    cons._serial = snmpBL.ObterOIDs(ip, conts._oid_serial);
                }
                catch { }


                cons._Qtde = PorcShort.ToString();
                Log += "Lendo consumivel fixo, descrição: " + cons._ChaveDeBusca + "\n";
                return cons;

            }
            catch (Exception ex)
            {
                erro += "Erro ao obter consumivel fixo: " + ex.Message;
                EventLog.WriteEntry("Bilhetador", "Erro ao obter  consumivel fixo: " + ex.Message, EventLogEntryType.Error);

                return null;
            }
        }


        /// <summary>
        /// Builds the BilhetagemFisica XML of header, printers and footer, and uploads it. If the
        /// upload fails, the same XML is saved under C:\Dradanix\xml so a copy is kept.
        /// </summary>
        private void enviarBilhetagem(List<IMPRESSORA_COLETA> lst, out string erro)
        {
            erro = string.Empty;
            try
            {
                XElement xml = new XElement("BilhetagemFisica");

                XElement header = new XElement("Header");
                XElement impressoras = new XElement("Impressoras");
                XElement footer = new XElement("Footer");

                // Every timestamp in the report uses the same yyyy-MM-dd HH:mm:ss format on the
                // local clock, and the header names the sending machine.
                header.Add(new XElement("DataArquivo", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                header.Add(new XElement("NomeServidor", Environment.MachineName));

                //Impressoras
                int c = 0;

                foreach (IMPRESSORA_COLETA i in lst)
                {
                    XElement printer = new XElement("Impressora");
                    // IDs are positions in the list starting at 1, not printer identifiers, and
                    // Modelo is always sent empty.
                    printer.Add(new XElement("ID", (c + 1)));
                    printer.Add(new XElement("Serial", i.impressora_serial));
                    printer.Add(new XElement("IP", i.impressora_IP));
                    printer.Add(new XElement("Modelo", string.Empty));
                    printer.Add(new XElement("Fabricante", i.impressora_fabricante));



                    //Contadores
                    XElement cont = new XElement("Contadores");
                    // Each section has its own catch, so a failure while writing counters is added
                    // to erro, but the printer is still added with whatever counter elements were
                    // built.
                    try
                    {
                        foreach (CONTADOR_FISICO_COLETA co in i.CONTADOR_FISICO)
                        {
                            XElement item = new XElement("Contador");
                            item.Add(new XElement("TipoContadorID", co.TIPO_CONTADOR_ID));
                            item.Add(new XElement("Posicao", co.CONTADOR_FISICO_QUANTIDADE));
                            item.Add(new XElement("DataLeitura", co.CONTADOR_FISICO_DATA.ToString("yyyy-MM-dd HH:mm:ss")));
                            cont.Add(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        erro = erro + "\nXMLContador: " + ex.Message;
                    }


                    //Toner
                    XElement toners = new XElement("Toners");
                    // If TONER is null, the foreach throws, XMLToner is added to erro and the
                    // Toners element is still written, empty.
                    try
                    {
                        foreach (TONER_COLETA tnr in i.TONER)
                        {
                            try
                            {
                                XElement item = new XElement("Toner");
                                item.Add(new XElement("CorID", tnr.TIPO_TONER_ID));
                                item.Add(new XElement("TonerSerial", tnr.TONER_SERIAL));
                                item.Add(new XElement("Status", tnr.TONER_PORCENTAGEM));
                                // Value throws when the toner has no reading date; the empty catch
                                // below then leaves that toner out without any error text.
                                item.Add(new XElement("DataLeitura", tnr.TONER_DATA_LEITURA.Value.ToString("yyyy-MM-dd HH:mm:ss")));
                                item.Add(new XElement("Rendimento", tnr.TONER_RENDIMENTO));
                                item.Add(new XElement("Paginas", tnr.TONER_PAGINAS));
                                // A missing installation date is written as an empty element, so
                                // every Toner element has the same children.
                                if (tnr.TONER_DATA_INSTALACAO.HasValue)
                                    item.Add(new XElement("DataInstalacao", tnr.TONER_DATA_INSTALACAO.Value.ToString("yyyy-MM-dd HH:mm:ss")));
                                else
                                    item.Add(new XElement("DataInstalacao", string.Empty));
                                item.Add(new XElement("Genuino", tnr.TONER_GENUINO.ToString()));

                                toners.Add(item);
                            }
                            catch
                            {
                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        erro = erro + "\nXMLToner: " + ex.Message;
                    }

                    //Consumiveis
                    XElement consumiveis = new XElement("Consumiveis");
                    try
                    {


                        if (i != null)
                        {
                            foreach (CONSUMIVEIS_COLETA item in i.CONSUMIVEIS)
                            {
                                try
                                {
                                    // Consumables are written only when _Qtde is non-empty; null
                                    // entries from the readers throw inside this try and are
                                    // skipped silently.
                                    if (!string.IsNullOrEmpty(item._Qtde))
                                    {
                                        XElement itemConsumivel = new XElement("Consumivel");
                                        itemConsumivel.Add(new XElement("CONSUMIVEL_ID", item._idConsumivel));
                                        itemConsumivel.Add(new XElement("CONSUMIVEL_QTDE", item._Qtde));
                                        itemConsumivel.Add(new XElement("CONSUMIVEL_SERIAL", item._serial));
                                        if (item._Data.HasValue)
                                            itemConsumivel.Add(new XElement("CONSUMIVEL_DATA", item._Data.Value.ToString("yyyy-MM-dd HH:mm:ss")));
                                        else
                                            itemConsumivel.Add(new XElement("CONSUMIVEL_DATA", string.Empty));
                                        itemConsumivel.Add(new XElement("CONSUMIVEL_GENUINO", item._genuino.ToString()));

                                        consumiveis.Add(itemConsumivel);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        erro = erro + "\nXMLConsumiveis: " + ex.Message;
                    }


                    printer.Add(cont);
                    printer.Add(toners);
                    printer.Add(consumiveis);

                    impressoras.Add(printer);

                    c++;
                }

                footer.Add(new XElement("QuantidadeImpressoras", lst.Count));

                xml.Add(header);
                xml.Add(impressoras);
                xml.Add(footer);

                // The bytes sent use Encoding.Default and XElement.ToString, which writes no XML
                // declaration.
                MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(xml.ToString()));

                if (!System.IO.Directory.Exists(@"C:\Dradanix\xml"))
                    System.IO.Directory.CreateDirectory(@"C:\Dradanix\xml");

                // Only the send is inside this try, so a failed send falls back to saving the file
                // locally and notes XMLEnvio. A failure while building the XML goes to the outer
                // catch, which replaces erro rather than appending to it.
                try
                {
                    LORNEVIKConectorSoapClient ws = new LORNEVIKConectorSoapClient();
                    string endereco = ConfigurationManager.AppSettings["Endereco"];
                    if (!string.IsNullOrEmpty(endereco))
                    {
                        if (endereco.ToUpper().Contains("HTTP"))
                            endereco = endereco + "/moabconector/moabconector.asmx";
                        else
                            endereco = "http://" + endereco + "/moabconector/moabconector.asmx";

                        ws.Endpoint.Address = new EndpointAddress(endereco);
                    }

                    // The remote name is the machine name plus a timestamp to the second, so two
                    // reports from one machine in the same second share a name.
                    ws.WriteBinarFile(ms.ToArray(), Environment.MachineName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
                }
                catch (Exception ex)
                {

                    xml.Save(@"C:\Dradanix\xml\" + Environment.MachineName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
                    erro = erro + "\nXMLEnvio: " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                erro = "Erro engio geral: " + ex.Message;
            }
        }

        /// <summary>
        /// Downloads a toner status page from the printer, stores it in the HTML folder beside the
        /// executable and forwards it through WriteBinarFile. It repeats the steps of the
        /// counter-page capture in obterDadosImpressora, with a TONER marker in both file names.
        /// Errors only reach the event log, never the caller's log or erro.
        /// </summary>
        private void obterHMTLToner(string htmlEndereco, int idBilhetador, string serial, string IP)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    string diretorioHtml = string.Empty;
                    diretorioHtml = Environment.CommandLine.Substring(1).Replace("LORNEVIKFisico.exe\"", "HTML");
                    diretorioHtml = diretorioHtml.Replace("LORNEVIKFisico.exe\"", "HTML");
                    if (!Directory.Exists(diretorioHtml))
                        Directory.CreateDirectory(diretorioHtml);

                    // Local name from collector ID, TONER, sanitised serial and month: collector 5
                    // with serial AB/12 in March gives 5_TONER_AB_12_3.html.
                    string enderecoArquivo = diretorioHtml + "\\" + idBilhetador + "_TONER_" + nomeArquivo(serial) + "_" + DateTime.Now.Month + ".html";

                    client.DownloadFile("http://" + IP + htmlEndereco, enderecoArquivo);
                    using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(enderecoArquivo)))
                    {
                        LORNEVIKConectorSoapClient ws = new LORNEVIKConectorSoapClient();
                        string endereco = ConfigurationManager.AppSettings["Endereco"];
                        if (!string.IsNullOrEmpty(endereco))
                        {
                            if (endereco.ToUpper().Contains("HTTP"))
                                endereco = endereco + "/moabconector/moabconector.asmx";
                            else
                                endereco = "http://" + endereco + "/moabconector/moabconector.asmx";

                            ws.Endpoint.Address = new EndpointAddress(endereco);
                        }

                        ws.WriteBinarFile(ms.ToArray(), idBilhetador.ToString() + "_TONER_HTML_" + nomeArquivo(serial) + "_" + IP + "_" + DateTime.Now.Month + ".html");
                    }

                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Bilhetador", "Erro ao obter HTML da impressoras: " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Replaces each character the platform rejects in file names with an underscore, so
        /// AB/12:3 becomes AB_12_3 on Windows. Null and empty input are returned unchanged.
        /// </summary>
        private static string nomeArquivo(string valor)
        {
            if (string.IsNullOrEmpty(valor))
                return valor;
            char[] invalidos = Path.GetInvalidFileNameChars();
            return new string(valor.Select(ch => invalidos.Contains(ch) ? '_' : ch).ToArray());
        }

        /// <summary>
        /// Sends collected log and error text to the service as one report, tagged with rotina and
        /// the current time. The collector is identified by the BilhetadorId setting, not by a
        /// parameter, so it can differ from the ID passed to BilhetarImpressoras. Failure is
        /// reported through erroRet and the event log instead of being thrown.
        /// </summary>
        public void enviarLogServidor(string log, string erro, string rotina, out string erroRet)
        {
            erroRet = string.Empty;
            try
            {
                // The content is the label Rotina: and a line break, the log, a blank line, then
                // Erro: and the error text.
                string conteudo = "Rotina: \n" + log + "\n\nErro: " + erro;

                LORNEVIKConectorSoapClient client = new LORNEVIKConectorSoapClient();
                string endereco = ConfigurationManager.AppSettings["Endereco"];
                if (!string.IsNullOrEmpty(endereco))
                {
                    if (endereco.ToUpper().Contains("HTTP"))
                        endereco = endereco + "/moabconector/moabconector.asmx";
                    else
                        endereco = "http://" + endereco + "/moabconector/moabconector.asmx";

                    client.Endpoint.Address = new EndpointAddress(endereco);
                }

                client.EnviarLog(BilhetadorId, conteudo, DateTime.Now, rotina);
            }
            catch (Exception ex)
            {
                erroRet = "Erro envio do LOG: " + ex.Message;
                System.Diagnostics.EventLog.WriteEntry("Bilhetador", "Erro ao enviar log para o servidor: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }
    }
}
