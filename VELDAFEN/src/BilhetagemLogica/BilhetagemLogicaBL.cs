/*
 * Records print jobs as billing rows and builds reports over them. Jobs arrive as XML, either as a
 * document passed in (importarArquivo) or as files read from a folder (importarArquivoEmbarcado).
 * Each Job element is parsed and handed to inserirBilhetagemLogica or
 * inserirBilhetagemLogicaEmbarcado. These resolve the application, project, user and printer, pick
 * a rate by paper size and print type through TamanhoPapel and TipoImpressao, and store either a
 * costed row or a zero-cost row without a printer. ajustarBilhetagemLogica later rewrites stored
 * page counts from printer counter differences. The other methods pass filters to
 * BilhetagemLogicaDAO, turn totals into percentages, or compare physical counter readings with
 * logged pages, which ExportarFisicoXLogico writes to a spreadsheet stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using WELMERA.BilhetagemLogica;
using WELMERA;
using BraraDor;
using System.IO;
using VELDAFEN.Projeto;
using VELDAFEN.Fila;
using VELDAFEN.Faturamento;
using OfficeOpenXml;
using System.Drawing;
using VELDAFEN.Impressora;
using System.Configuration;

namespace VELDAFEN.BilhetagemLogica
{
    /// <summary>
    /// Has no fields: each method creates the BL and DAO helpers it needs for that call, so an
    /// instance keeps no state between calls.
    /// </summary>
    public class BilhetagemLogicaBL
    {
        /// <summary>
        /// Stores one job from the XML import path. It resolves the application from the document
        /// name, the project from the ticketer id, the user (created if absent) and the printer by
        /// IP. It then writes a costed BILHETAGEM_LOGICA row, or a zero-cost
        /// BILHETAGEM_LOGICA_SEM_IMPRESSORA row when no printer matches. It returns true once a
        /// project is found, even when a zero-page job is not written. It returns false when no
        /// project matches or when anything throws.
        /// </summary>
        public bool inserirBilhetagemLogica(string nome, string user, short paginasDocumento, short paginasImpressas, DateTime data, string qualidade, int idBilhetador, string IP, string tamanho, bool duplex, bool color, string IPOpcional, string IPOrigem, string MachineName, int? contadorIni, int? contadorCopia)
        {
            try
            {
                EventLog.WriteEntry("LORNEVIKBilhetagemLogica", "Iniciando a gravação dos dados no banco", EventLogEntryType.Information);

                BILHETAGEM_LOGICA bil = new BILHETAGEM_LOGICA();

                // The application key is the second dot-separated piece, not the last one:
                // "report.pdf" gives "pdf", but "a.b.docx" gives "b". A name with no dot makes
                // Nomedoc[1] throw, and the catch below turns that into application 6, the same
                // value used when the lookup finds nothing.
                string[] Nomedoc = nome.Split('.');
                try
                {
                    APLICATIVO Ap = new AplicativoBL().obterAplicativo(Nomedoc[1].ToString());
                    if (Ap == null)
                        bil.APLICATIVO_ID = 6;
                    else
                        bil.APLICATIVO_ID = Ap.APLICATIVO_ID;
                }
                catch
                {
                    bil.APLICATIVO_ID = 6;
                }

                // Ticketer ids 0 and 28 are remapped to 1 and 2 before the project lookup; any
                // other id is looked up as sent.
                if (idBilhetador == 0)
                    idBilhetador = 1;

                if (idBilhetador == 28)
                    idBilhetador = 2;

                // When no project matches the ticketer, nothing is written and control falls
                // through to return false.
                PROJETO Proj = new ProjetoBL().obterProjetoBilhetador(idBilhetador);
                if (Proj != null)
                {
                    // Users are scoped per project, so the same login under another project gets
                    // its own USUARIO_BILHETAGEM. On first sight it is inserted with empty extra
                    // fields.
                    USUARIO_BILHETAGEM us = new UsuarioBilhetagemDAO().ObterUsuarioBilhetagem(user, Proj.PROJETO_ID);
                    if (us == null)
                    {
                        us = new UsuarioBilhetagemBL().inserirUsuarioBilhetagem(user, "", "", Proj.PROJETO_ID, null);
                    }

                    // The port address cleaned by limparIP is tried first, then the PrintHostName
                    // value.
                    IMPRESSORA imp = new ImpressoraBL().obterImpressora(IP, Proj.PROJETO_ID);
                    if (imp == null)
                        imp = new ImpressoraBL().obterImpressora(IPOpcional, Proj.PROJETO_ID);

                    // Paper size is resolved once here because both branches store it.
                    int idTaman = TamanhoPapel(tamanho);


                    if (imp != null)
                    {
                        // When the printer's equipment is not color, the job is forced to mono
                        // before the print type is chosen, so a color job on such a device is
                        // billed at a mono rate. The no-printer branch below has no such check.
                        if (!imp.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO)
                        {
                            color = false;
                        }
                         // The type is chosen after the color override, so it reflects what the
                         // device can print.
                         int idTipo = TipoImpressao(duplex, color);

                        List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> tipoEqValor = new TipoEquipamentoValorImpressaoBL().obterValorImpressora(imp.IMPRESSORA_ID);


                        // Rates are looked up in this order: first the exact paper size and type;
                        // then, for duplex types 2 and 4, the simplex rate of the same color and
                        // size; finally the first rate listed for the printer, whatever its size
                        // or type. An empty rate list leaves Valor null, and the cost becomes 0.
                        TIPO_EQUIPAMENTO_VALOR_IMPRESSAO Valor = tipoEqValor.Where(v => v.TAMANHO_PAPEL_ID == idTaman && v.TIPO_IMPRESSAO_ID == idTipo).FirstOrDefault();
                        if (Valor == null)
                        {
                            if (idTipo == 2)
                                Valor = tipoEqValor.Where(v => v.TAMANHO_PAPEL_ID == idTaman && v.TIPO_IMPRESSAO_ID == 1).FirstOrDefault();
                            if (idTipo == 4)
                                Valor = tipoEqValor.Where(v => v.TAMANHO_PAPEL_ID == idTaman && v.TIPO_IMPRESSAO_ID == 3).FirstOrDefault();
                            if (Valor == null)
                                Valor = tipoEqValor.Select(v => v).FirstOrDefault();

                        }


                        bil.IMPRESSORA_ID = imp.IMPRESSORA_ID;
                        bil.TAMANHO_PAPEL_ID = idTaman;
                        bil.TIPO_IMPRESSAO_ID = idTipo;
                        bil.USUARIO_BILHETAGEM_ID = us.USUARIO_BILHETAGEM_ID;
                        bil.BILHETAGEM_LOGICA_QUALIDADE = qualidade;
                        bil.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO = Convert.ToInt16(paginasDocumento);
                        bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = Convert.ToInt16(paginasImpressas);
                        bil.BILHETAGEM_LOGICA_DOCUMENTO = nome;
                        // An origin address longer than 15 characters is stored as an empty
                        // string, not truncated.
                        bil.BILHETAGEM_LOGICA_IP_ORIGEM = IPOrigem.Length > 15 ? "" : IPOrigem;
                        bil.BILHETAGEM_LOGICA_MACHINE_NAME = MachineName;
                        // Job dates more than three months old are replaced by the current time;
                        // recent and future dates are kept. A job dated four months back is stored
                        // with the time of this call.
                        if (data < DateTime.Now.AddMonths(-3))
                            bil.BILHETAGEM_LOGICA_DATA = DateTime.Now;
                        else
                            bil.BILHETAGEM_LOGICA_DATA = data;

                        bil.PROJETO_ID = Proj.PROJETO_ID;
                        // The cost centre comes from the user record, not from the printer or the
                        // job.
                        bil.CENTRO_CUSTO_CLIENTE_ID = us.CENTRO_CUSTO_CLIENTE_ID;
                        // A zero printed count falls back to the document page count. This runs
                        // before the cost is computed, so the cost uses the document pages.
                        if (bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA == 0)
                            bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = bil.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO;

                        if (Valor != null)
                        {
                            // Cost is pages times the rate per thousand divided by 1000. Example:
                            // 10 pages at 50 per thousand gives 10 * 0.05 = 0.5. The page count
                            // here is the value after the zero fallback above.
                            bil.BILHETAGEM_LOGICA_CUSTO = (bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA * (Valor.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO / 1000));
                        }
                        else
                            bil.BILHETAGEM_LOGICA_CUSTO = 0;

                        // Counter readings are stored as sent, and ajustarBilhetagemLogica later
                        // uses them to correct page counts. Null means the job carried no readable
                        // counter.
                        bil.BILHETAGEM_LOGICA_CONTADOR = contadorIni;
                        bil.BILHETAGEM_LOGICA_CONTADOR_COPIA = contadorCopia;

                        // Only rows with a positive printed count are saved. A job whose printed
                        // and document counts are both 0 is dropped but still reported as true.
                        if (bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA > 0)
                            new BilhetagemLogicaDAO().inserirBilhetagemLogica(bil);
                        return true;
                    }

                    else
                    {
                        // With no matching printer, the job goes to a separate table. Its printer
                        // field holds the two tried addresses joined by " - ", and its cost is
                        // fixed at 0.
                        int idTipo = TipoImpressao(duplex, color);

                       BILHETAGEM_LOGICA_SEM_IMPRESSORA bilSem = new BILHETAGEM_LOGICA_SEM_IMPRESSORA();
                       bilSem.APLICATIVO_ID = bil.APLICATIVO_ID;
                       bilSem.BILHETAGEM_LOGICA_CUSTO = 0;
                       bilSem.IMPRESSORA_ID = (IP + " - " + IPOpcional);
                       bilSem.TAMANHO_PAPEL_ID = idTaman;
                       bilSem.TIPO_IMPRESSAO_ID = idTipo;
                       bilSem.USUARIO_BILHETAGEM_ID = us.USUARIO_BILHETAGEM_ID;
                       bilSem.BILHETAGEM_LOGICA_QUALIDADE = qualidade;
                       bilSem.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO = Convert.ToInt16(paginasDocumento);
                       bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = Convert.ToInt16(paginasImpressas);
                       bilSem.BILHETAGEM_LOGICA_DOCUMENTO = nome;
                       bilSem.BILHETAGEM_LOGICA_IP_ORIGEM = IPOrigem.Length > 15 ? "" : IPOrigem;
                       bilSem.BILHETAGEM_LOGICA_MACHINE_NAME = MachineName;
                       // Unlike the costed branch, the date here is stored as received, with no
                       // three-month replacement.
                       bilSem.BILHETAGEM_LOGICA_DATA = data;

                       bilSem.PROJETO_ID = Proj.PROJETO_ID;
                       bilSem.CENTRO_CUSTO_CLIENTE_ID = us.CENTRO_CUSTO_CLIENTE_ID;

                       // This branch uses the same zero fallback and positive-page rule as the
                       // costed branch, so zero-page jobs are not written.
                       // inserirBilhetagemLogicaEmbarcado, in contrast, writes them with 1 page.
                       if (bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA == 0)
                           bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = bilSem.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO;

                        if(bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA > 0)
                           new BilhetagemLogicaDAO().inserirBilhetagemLogicaSemImpressora(bilSem);
                       return true;
 
                    }

               }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception from the lookups or the insert is logged with its message only and
                // turned into false.
                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar logico: " + ex.Message);
             
                return false;
            }
        }

        /// <summary>
        /// Parses every Job element anywhere in the document and passes each one to
        /// inserirBilhetagemLogica, ignoring that method's result. The elements User, Color,
        /// TotalPages, PagesPrinted, printName, Document, PaperSize, PrintPort, PrintHostName,
        /// TimeSubmitted, idBilhetador, IP and MachineName are required. A missing one, or a value
        /// Convert cannot parse, throws, ends the loop and returns false, and jobs already stored
        /// stay in place.
        /// </summary>
        public bool importarArquivo(XDocument doc)
        {
            try
            {
                XDocument _doc = doc;
                var Lista = from c in _doc.Descendants("Job")
                            select c;
                foreach (var i in Lista)
                {
                    string user = i.Element("User").Value;
                    bool color = Convert.ToBoolean(i.Element("Color").Value);
                    // Page counts must fit in a short; a value over 32767 throws and aborts the
                    // remaining jobs.
                    short paginas = Convert.ToInt16(i.Element("TotalPages").Value);
                    short paginasImpressao = Convert.ToInt16(i.Element("PagesPrinted").Value);
                    string nomeImpressora = i.Element("printName").Value;
                    string nome = i.Element("Document").Value;
                    string tamanho = i.Element("PaperSize").Value;
                    string IP = limparIP(i.Element("PrintPort").Value);
                    string IPOpcional = i.Element("PrintHostName").Value;
                    // Convert.ToDateTime parses TimeSubmitted with the current culture, so the
                    // expected text format depends on the machine's settings.
                    DateTime data = Convert.ToDateTime(i.Element("TimeSubmitted").Value);
                    string qualidade = string.Empty;
                    // For the optional fields, a missing element (NullReferenceException on
                    // .Value) or a parse error is swallowed. The defaults then stand: empty
                    // quality, simplex and null counters.
                    try
                    {
                        qualidade = i.Element("PrintQuality").Value;
                    }
                    catch
                    {
                    }
                    bool duplex = false;
                    try
                    {
                        duplex = Convert.ToBoolean(i.Element("Duplex").Value);
                    }
                    catch
                    {
                    }
                    // The id is parsed as a short and widened to int, so ids above 32767 throw.
                    int idBilhetador = Convert.ToInt16(i.Element("idBilhetador").Value);

                    string IPOrigem = i.Element("IP").Value;
                    string MachineName = i.Element("MachineName").Value;


                    int? contadorIni = null;
                    try
                    {
                        contadorIni = Convert.ToInt32(i.Element("Contador").Value);
                    }
                    catch
                    {
                    }

                    int? contadorCopia = null;
                    try
                    {
                        contadorCopia = Convert.ToInt32(i.Element("ContadorCopia").Value);
                    }
                    catch
                    {
                    }

                    inserirBilhetagemLogica(nome, user, paginas, paginasImpressao, data, qualidade, idBilhetador, IP, tamanho, duplex, color, IPOpcional, IPOrigem, MachineName, contadorIni, contadorCopia);

                }

                // True means every Job was parsed and handed on, not that every one was stored.
                return true;

            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar logico: " + ex.Message);
                return false;
            }
        }

        private string limparIP(string IPoriginal)
        {
            try
            {
                string _ipTrat = IPoriginal.Replace("LPT1:", "");
                string _ip = string.Empty;
                foreach (char c in _ipTrat)
                {
                    if (Char.IsDigit(c) || c == '.')
                        _ip += c.ToString();
                }
                return _ip;
            }

            catch
            {
                return IPoriginal;
            }

        }

        /// <summary>
        /// Maps a paper-size name to its id by substring, checked in the order A4, A3, A0, A5, A6:
        /// "A4 Extra" gives 1, "A3" gives 2 and "A5" gives 5. Anything else, such as "Letter", also
        /// gives 1. Contains is case-sensitive, so "a3" gives 1 as well.
        /// </summary>
        private int TamanhoPapel(string tamanho)
        {

            if (tamanho.Contains("A4"))
                return 1;
            else if (tamanho.Contains("A3"))
                return 2;
            else if (tamanho.Contains("A0"))
                return 4;
            else if (tamanho.Contains("A5"))
                return 5;
            else if (tamanho.Contains("A6"))
                return 6;
            else
                return 1;

        }

      

        /// <summary>
        /// Encodes the flags as a type id: mono simplex 1, mono duplex 2, color simplex 3, color
        /// duplex 4. The four conditions cover every pair of flags, so the final else is never
        /// reached.
        /// </summary>
        private int TipoImpressao(bool duplex, bool color)
        {
            if (!color && !duplex)
                return 1;
            else if (!color && duplex)
                return 2;
            else if (color && !duplex)
                return 3;
            else if (color && duplex)
                return 4;
            else
                return 1;
        }

        /// <summary>
        /// idProjeto must have a value, because .Value throws on null, and the project must exist.
        /// Projects whose PROJETO_APROVACAO_TIPO is 1 use obterBilhetagemLogicaComMaquina; any
        /// other value uses obterBilhetagemLogica. Both receive the same arguments.
        /// </summary>
        public List<REL_LOGICO> obterBilhetagemLogica(int? idProjeto, int? idAgrupamento, int? idLocal, int? idCentroCusto, int? idTipo, int? idTamanho, DateTime? dtini, DateTime? dtFim, string Login, int? idEquipamento, int? idFila, int? idContrato, int? idAplicativo, int idPerfil, int idUsuario)
        {
            PROJETO Proj = new ProjetoBL().obterProjeto(idProjeto.Value);
            if (Proj.PROJETO_APROVACAO_TIPO == 1)
                return new BilhetagemLogicaDAO().obterBilhetagemLogicaComMaquina(idProjeto, idAgrupamento, idLocal, idCentroCusto, idTipo, idTamanho, dtini, dtFim, Login, idEquipamento, idFila, idContrato, idAplicativo, idPerfil, idUsuario);
            else
            return new BilhetagemLogicaDAO().obterBilhetagemLogica(idProjeto, idAgrupamento, idLocal, idCentroCusto, idTipo, idTamanho, dtini, dtFim, Login, idEquipamento, idFila, idContrato, idAplicativo,idPerfil, idUsuario);
        }


        public int ConsumoBilhetagemLogicaLogin(int idProjeto, string Login, DateTime dtInicio, DateTime dtFim)
        {
            return new BilhetagemLogicaDAO().ConsumoBilhetagemLogicaLogin(idProjeto, Login,dtInicio, dtFim);
        }

        /// <summary>
        /// Both outs are preset to 1000, but the DAO call takes them as out parameters and must
        /// assign them again, so the caller only ever sees the DAO's values.
        /// </summary>
        public int ConsumoBilhetagemLogicaAplicativo(int idAplicativo, out int mono, out int color, DateTime dtInicio, DateTime dtFim)
        {
            mono = 1000;
            color = 1000;
            return new BilhetagemLogicaDAO().ConsumoBilhetagemLogicaAplicativo(idAplicativo, out mono, out color, dtInicio, dtFim);
        }

        /// <summary>
        /// Works like the application variant, grouped by cost centre; the 1000 presets are
        /// replaced by the DAO's out values.
        /// </summary>
        public int ConsumoBilhetagemLogicaCentroCusto(int idCentroCusto, out int mono, out int color, DateTime dtInicio, DateTime dtFim)
        {
            mono = 1000;
            color = 1000;
            return new BilhetagemLogicaDAO().ConsumoBilhetagemLogicaCentroCusto(idCentroCusto, out mono, out color, dtInicio, dtFim);
        }

        /// <summary>
        /// Runs two separate DAO queries, with the last argument false for Mono and true for Color,
        /// and returns the constant 1. The counts come back only through the outs.
        /// </summary>
        public int ConsumoBilhetagemLogicaLogin(int idProjeto, string Login, DateTime dtInicio, DateTime dtFim, out int Mono, out int Color)
        {
            BilhetagemLogicaDAO bilDAO = new BilhetagemLogicaDAO();
            Mono = bilDAO.ConsumoBilhetagemLogicaLogin(idProjeto, Login, dtInicio, dtFim, false);
            Color = bilDAO.ConsumoBilhetagemLogicaLogin(idProjeto, Login, dtInicio, dtFim, true);
            return 1;
        }


        public List<V_GRAFICO> obterRanking(int idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            return new BilhetagemLogicaDAO().obterRanking(idProjeto, dtInicio, dtFim);
        }

        public List<V_GRAFICO> obterRankingOrigem(int idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            return new BilhetagemLogicaDAO().obterRankingOrigem(idProjeto, dtInicio, dtFim);
        }

        public List<V_GRAFICO> obterBilhetagemCentroCusto(int idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            return new BilhetagemLogicaDAO().obterBilhetagemCentroCusto(idProjeto, dtInicio, dtFim);
        }

        /// <summary>
        /// Overwrites one fixed log file with the Log text on each call, so only the latest message
        /// remains. If the write fails, the text is reported to the event log and the method
        /// returns false.
        /// </summary>
        public bool EnviaLog(int idBilhetador, string Log, DateTime dtEvento, string Evento)
        {
            try
            {
                string[] textdoc = { Log };
                File.WriteAllLines("C:\\Dradanix\\LogWebService.txt", textdoc);
                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKCota", "Erro ao receber Log: " + ex.Message + " - " + Log);
                return false;
            }
        }

        /// <summary>
        /// When qtde is given, the local and queue filters are dropped (passed as null), and the
        /// list is cut to the first qtde entries in the order the DAO returns them. Without qtde,
        /// both filters apply and nothing is cut. Each entry gets PERIODO as the two dates in
        /// current-culture short form, joined by " - ".
        /// </summary>
        public List<RANKING_IMPRESSAO> obterRankingLogin(int idProjeto, int? idAgrupamento, int? idLocal, int? idFila, DateTime dtini, DateTime dtFim, int? qtde)
        {
            List<RANKING_IMPRESSAO> listaRanking = new List<RANKING_IMPRESSAO>();
            if (qtde.HasValue)
                listaRanking = new BilhetagemLogicaDAO().obterRankingLogin(idProjeto, idAgrupamento, null, null, dtini, dtFim, qtde).Take(qtde.Value).ToList();
            else
                listaRanking = new BilhetagemLogicaDAO().obterRankingLogin(idProjeto, idAgrupamento, idLocal, idFila, dtini, dtFim, null).ToList();

            foreach (var i in listaRanking)
            {
                i.PERIODO = dtini.ToShortDateString() + " - " + dtFim.ToShortDateString();

            }
            return listaRanking;
        }

        /// <summary>
        /// Imports every .xml file directly under path; subfolders are ignored. The settings
        /// ApagarArquivos and CaminhoProcessado decide whether a processed file is deleted or
        /// moved, and a missing ApagarArquivos converts to false. All queues are loaded once and
        /// matched per job by the serial of their printer's inventory. The method returns true in
        /// every case; failures are logged or ignored.
        /// </summary>
        public bool importarArquivoEmbarcado(string path)
        {
            bool apagarArquivos = Convert.ToBoolean(ConfigurationManager.AppSettings["ApagarArquivos"]);
            string pastaProcessado = ConfigurationManager.AppSettings["CaminhoProcessado"];
            DirectoryInfo dir = new DirectoryInfo(path);//define o diretorio como objeto
            FileInfo[] files = dir.GetFiles("*.xml", SearchOption.TopDirectoryOnly);//obtém os arquivos xml do diretório raiz
            List<FILA> listaFilas = new VELDAFEN.Fila.FilaBL().obterFilas();
            foreach (FileInfo file in files)//itera no arquivo
            {
                try
                {
                    XDocument _doc;
                    // A file that cannot be loaded jumps to the outer catch, which ignores it. The
                    // file then stays in the folder and is read again by the next call.
                    _doc = XDocument.Load(file.FullName);
                    try
                    {
                        // The optional Header/DataArquivo date acts as a reference. If the header
                        // or the element is missing or cannot be parsed, Data stays null and job
                        // dates are used as they are.
                        DateTime? Data = null;
                        try
                        {
                            var Header = from const_header in _doc.Descendants("Header")
                                         select const_header;

                            Data = Convert.ToDateTime(Header.ElementAt(0).Element("DataArquivo").Value);
                        }
                        catch
                        {
                        }

                        var Lista = from c in _doc.Descendants("Job")
                                    select c;



                        foreach (var i in Lista)
                        {
                            string user = i.Element("User").Value;
                            bool color = Convert.ToBoolean(i.Element("Color").Value);
                            short paginas = Convert.ToInt16(i.Element("TotalPages").Value);
                            short paginasImpressao = Convert.ToInt16(i.Element("PagesPrinted").Value);
                            string nomeImpressora = i.Element("printName").Value;
                            string nome = i.Element("Document").Value;
                            string tamanho = i.Element("PaperSize").Value;
                            string IP = limparIP(i.Element("PrintPort").Value);
                            string IPOpcional = i.Element("PrintHostName").Value;
                            DateTime data = Convert.ToDateTime(i.Element("TimeSubmitted").Value);
                            // A job dated more than two days either side of the header date takes
                            // the header date. With a header on the 10th, a job on the 13th
                            // becomes the 10th, while a job on the 11th is kept.
                            if (Data != null)
                            {
                                if (data > Data.Value.AddDays(2) || data < Data.Value.AddDays(-2))
                                    data = Data.Value;
                            }
                            string qualidade = string.Empty;
                            try
                            {
                                qualidade = i.Element("PrintQuality").Value;
                            }
                            catch
                            {
                            }
                            bool duplex = false;
                            try
                            {
                                duplex = Convert.ToBoolean(i.Element("Duplex").Value);
                            }
                            catch
                            {
                            }
                            int idBilhetador = Convert.ToInt16(i.Element("idBilhetador").Value);

                            string IPOrigem = i.Element("IP").Value;
                            string MachineName = i.Element("MachineName").Value;

                            // The queue is found by comparing the printName element with the
                            // inventory serial of each queue's printer. When nothing matches, null
                            // is passed and the insert writes nothing.
                            FILA fla = listaFilas.Where(a => a.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == nomeImpressora).FirstOrDefault();

                            // The result is ignored. A parse exception in any job stops the
                            // remaining jobs of this file, and the file is still deleted or moved
                            // below.
                            inserirBilhetagemLogicaEmbarcado(nomeImpressora, nome, user, paginas, paginasImpressao, data, qualidade, idBilhetador, IP, tamanho, duplex, color, IPOpcional, IPOrigem, MachineName,fla);

                        }
                    }
                    catch (Exception ex)
                    {
                        EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar logico: " + ex.Message);
                    }

                    // The file leaves the folder even when its jobs failed, so the next call does
                    // not read it again. A failed move falls back to deleting the file.
                    if (apagarArquivos)
                        file.Delete();
                    else
                    {
                        try
                        {
                            file.MoveTo(pastaProcessado + @"\" + file.Name);//move o arquivo para a pasta de processados
                        }
                        catch
                        {
                            file.Delete();
                        }
                    }
                }
                catch
                {
                   
                }
            }
            return true;
        }

        /// <summary>
        /// Works like inserirBilhetagemLogica, but the project and printer come from the queue
        /// matched by serial instead of from the ticketer id and IP. There is no color-capability
        /// check, the date is stored as given, and no counters are stored. A job with zero pages
        /// and no printer is written with 1 page. Returns false when fi is null or on an exception.
        /// </summary>
        public bool inserirBilhetagemLogicaEmbarcado(string serial, string nome, string user, short paginasDocumento, short paginasImpressas, DateTime data, string qualidade, int idBilhetador, string IP, string tamanho, bool duplex, bool color, string IPOpcional, string IPOrigem, string MachineName, FILA fi)
        {
            try
            {
                BILHETAGEM_LOGICA bil = new BILHETAGEM_LOGICA();

                string[] Nomedoc = nome.Split('.');
                try
                {
                    APLICATIVO Ap = new AplicativoBL().obterAplicativo(Nomedoc[1].ToString());
                    if (Ap == null)
                        bil.APLICATIVO_ID = 6;
                    else
                        bil.APLICATIVO_ID = Ap.APLICATIVO_ID;
                }
                catch
                {
                    bil.APLICATIVO_ID = 6;
                }

         

                if (fi != null)
                {

                    // The project is reached through the queue's local and grouping; a null link
                    // in that chain throws, and the catch logs it.
                    PROJETO Proj = fi.LOCAL.AGRUPAMENTO.PROJETO;

                    USUARIO_BILHETAGEM us = new UsuarioBilhetagemDAO().ObterUsuarioBilhetagem(user, Proj.PROJETO_ID);
                    if (us == null)
                    {
                        us = new UsuarioBilhetagemBL().inserirUsuarioBilhetagem(user, "", "", Proj.PROJETO_ID, null);
                    }

                    // A queue with no printer falls back to a lookup by PrintHostName only; the
                    // port address is not tried here.
                    IMPRESSORA imp = fi.IMPRESSORA;
                    if (imp == null)
                        imp = new ImpressoraBL().obterImpressora(IPOpcional, Proj.PROJETO_ID);

                    int idTaman = TamanhoPapel(tamanho);
                    // The type comes straight from the job flags, so a color job on a mono device
                    // is priced at a color rate when one exists.
                    int idTipo = TipoImpressao(duplex, color);

                    if (imp != null)
                    {
                        List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> tipoEqValor = new TipoEquipamentoValorImpressaoBL().obterValorImpressora(imp.IMPRESSORA_ID);
                        // The rate fallback is the same as in inserirBilhetagemLogica.
                        TIPO_EQUIPAMENTO_VALOR_IMPRESSAO Valor = tipoEqValor.Where(v => v.TAMANHO_PAPEL_ID == idTaman && v.TIPO_IMPRESSAO_ID == idTipo).FirstOrDefault();
                        if (Valor == null)
                        {
                            if (idTipo == 2)
                                Valor = tipoEqValor.Where(v => v.TAMANHO_PAPEL_ID == idTaman && v.TIPO_IMPRESSAO_ID == 1).FirstOrDefault();
                            if (idTipo == 4)
                                Valor = tipoEqValor.Where(v => v.TAMANHO_PAPEL_ID == idTaman && v.TIPO_IMPRESSAO_ID == 3).FirstOrDefault();
                            if (Valor == null)
                                Valor = tipoEqValor.Select(v => v).FirstOrDefault();

                        }


                        bil.IMPRESSORA_ID = imp.IMPRESSORA_ID;
                        bil.TAMANHO_PAPEL_ID = idTaman;
                        bil.TIPO_IMPRESSAO_ID = idTipo;
                        bil.USUARIO_BILHETAGEM_ID = us.USUARIO_BILHETAGEM_ID;
                        bil.BILHETAGEM_LOGICA_QUALIDADE = qualidade;
                        bil.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO = Convert.ToInt16(paginasDocumento);
                        bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = Convert.ToInt16(paginasImpressas);
                        bil.BILHETAGEM_LOGICA_DOCUMENTO = nome;
                        bil.BILHETAGEM_LOGICA_IP_ORIGEM = IPOrigem.Length > 15 ? "" : IPOrigem;
                        bil.BILHETAGEM_LOGICA_MACHINE_NAME = MachineName;
                        // The date is not checked against the three-month window. These rows carry
                        // no counter readings, so ajustarBilhetagemLogica skips them.
                        bil.BILHETAGEM_LOGICA_DATA = data;
                        bil.PROJETO_ID = Proj.PROJETO_ID;
                        bil.CENTRO_CUSTO_CLIENTE_ID = us.CENTRO_CUSTO_CLIENTE_ID;
                        if (bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA == 0)
                            bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = bil.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO;
                        if (Valor != null)
                        {
                            bil.BILHETAGEM_LOGICA_CUSTO = (bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA * (Valor.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO / 1000));
                        }
                        else
                            bil.BILHETAGEM_LOGICA_CUSTO = 0;

                        //verifica se o bilhetador não enviou o número de paginas impressas "Cancelado em rede"
                        if (bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA > 0)
                            new BilhetagemLogicaDAO().inserirBilhetagemLogica(bil);
                        return true;
                    }
                    else
                    {
                        // The printer field joins the port address and PrintHostName with " - ",
                        // even though a queue was matched.
                        BILHETAGEM_LOGICA_SEM_IMPRESSORA bilSem = new BILHETAGEM_LOGICA_SEM_IMPRESSORA();
                        bilSem.APLICATIVO_ID = bil.APLICATIVO_ID;
                        bilSem.BILHETAGEM_LOGICA_CUSTO = 0;
                        bilSem.IMPRESSORA_ID = (IP + " - " + IPOpcional);
                        bilSem.TAMANHO_PAPEL_ID = idTaman;
                        bilSem.TIPO_IMPRESSAO_ID = idTipo;
                        bilSem.USUARIO_BILHETAGEM_ID = us.USUARIO_BILHETAGEM_ID;
                        bilSem.BILHETAGEM_LOGICA_QUALIDADE = qualidade;
                        bilSem.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO = Convert.ToInt16(paginasDocumento);
                        bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = Convert.ToInt16(paginasImpressas);
                        bilSem.BILHETAGEM_LOGICA_DOCUMENTO = nome;
                        bilSem.BILHETAGEM_LOGICA_IP_ORIGEM = IPOrigem.Length > 15 ? "" : IPOrigem;
                        bilSem.BILHETAGEM_LOGICA_MACHINE_NAME = MachineName;
                        bilSem.BILHETAGEM_LOGICA_DATA = data;
                        bilSem.PROJETO_ID = Proj.PROJETO_ID;
                        bilSem.CENTRO_CUSTO_CLIENTE_ID = us.CENTRO_CUSTO_CLIENTE_ID;

                        if (bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA == 0)
                            bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = bilSem.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO;
                        //verifica se o bilhetador não enviou o número de paginas impressas "Cancelado em rede"
                        if (bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA > 0)
                            new BilhetagemLogicaDAO().inserirBilhetagemLogicaSemImpressora(bilSem);
                        else
                        {
                            // Here a zero-page job is stored with one page instead of being
                            // dropped. The costed branch above and both branches of
                            // inserirBilhetagemLogica drop such jobs instead.
                            bilSem.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = 1;
                            new BilhetagemLogicaDAO().inserirBilhetagemLogicaSemImpressora(bilSem);
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar logico: " + ex.Message);
                return false;

            }
        }

        /// <summary>
        /// Corrects stored page counts from printer counters. Rows in the range are grouped per
        /// printer and walked by date. For each pair of successive rows that carry a counter, the
        /// counter difference is taken as the true page count of the earlier row; when the later
        /// row has a copy counter, the copy counter difference is subtracted first. A mismatch
        /// updates the earlier row, or deletes it when the difference is zero or negative. Errors
        /// are swallowed, both per printer and overall.
        /// </summary>
        public void ajustarBilhetagemLogica(int idProjeto, DateTime inicio, DateTime fim)
        {
            try
            {
                BilhetagemLogicaDAO bilDAO = new BilhetagemLogicaDAO();
                List<BILHETAGEM_LOGICA> listaBil = bilDAO.obterBilhetagemHoje(idProjeto, inicio, fim);
                //verifica se a bilhetagem for da impresssora
                List<IMPRESSORA> impressorasDia = listaBil.Select(a => a.IMPRESSORA).Distinct().ToList();
                foreach (IMPRESSORA imp in impressorasDia)
                {
                    try
                    {

                        // A contador of 0 means no earlier reading has been seen, so the first
                        // counted row of each printer is only recorded. A real counter value of 0
                        // has the same effect.
                        int contador = 0;
                        int contadorC = 0;
                        long idBilhetagemAnterior = 0;

                        //antes dela pega os contadores da impresssora
                        List<BILHETAGEM_LOGICA> listaBilImpressora = listaBil.Where(l => l.IMPRESSORA_ID == imp.IMPRESSORA_ID).OrderBy(p => p.BILHETAGEM_LOGICA_DATA).ToList();
                        int TotalPaginasBilhetagemAnterior = 0;
                        foreach (BILHETAGEM_LOGICA bilLog in listaBilImpressora)
                        {
                            if(bilLog.BILHETAGEM_LOGICA_CONTADOR.HasValue)
                            {
                                if (contador != 0)
                                {
                                    int difContadorPreto = 0;
                                    // Suppose the earlier row has counter 1000, copy 200 and 5
                                    // pages, and the later row has counter 1010 and copy 204. The
                                    // difference is 1010 - 1000 - (204 - 200) = 6, so the earlier
                                    // row is updated from 5 to 6. Without a copy counter on the
                                    // later row, the difference would be 10.
                                    if(bilLog.BILHETAGEM_LOGICA_CONTADOR_COPIA.HasValue)
                                        difContadorPreto = bilLog.BILHETAGEM_LOGICA_CONTADOR.Value - contador - (bilLog.BILHETAGEM_LOGICA_CONTADOR_COPIA.Value - contadorC);  
                                    else
                                        difContadorPreto = bilLog.BILHETAGEM_LOGICA_CONTADOR.Value - contador;




                                    if (TotalPaginasBilhetagemAnterior != difContadorPreto)
                                    {
                                        if(difContadorPreto > 0)
                                            bilDAO.AtualizarBilhetagemLogica(idBilhetagemAnterior, difContadorPreto);
                                        else
                                            bilDAO.ApagarBilhetagemLogica(idBilhetagemAnterior);

                                    }
                                }
                                // .Value is used on the printed count, so a row whose count is
                                // null throws and ends processing for this printer.
                                TotalPaginasBilhetagemAnterior = bilLog.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA.Value;
                                idBilhetagemAnterior = bilLog.BILHETAGEM_LOGICA_ID;
                                contador = bilLog.BILHETAGEM_LOGICA_CONTADOR.Value;
                                // When this row has no copy counter, contadorC keeps its previous
                                // value. The next difference is then taken against the last copy
                                // reading seen, or against 0.
                                if (bilLog.BILHETAGEM_LOGICA_CONTADOR_COPIA.HasValue)
                                    contadorC = bilLog.BILHETAGEM_LOGICA_CONTADOR_COPIA.Value;
                            }
                        }
                    }
                    catch (Exception ex)
                    { }
                }

            }
            catch (Exception ex)
            { }
        }
      

        /// <summary>
        /// Turns grouped counts into percentage shares of their total: counts 30 and 10 give 75 and
        /// 25. An empty list returns an empty list. A non-empty list whose counts sum to 0 throws
        /// DivideByZeroException from the decimal division.
        /// </summary>
        public List<object[]> obterBilhetagemAgrupamento(DateTime dtInicio, DateTime dtFim, int idprojeto)
        {
            List<V_GRAFICO> lista = new BilhetagemLogicaDAO().obterBilhetagemAgrupamento(dtInicio, dtFim, idprojeto);
            List<object[]> gerente = new List<object[]>();
            decimal total = (decimal)(lista.Select(a => a._QUANTIDADE).Sum());
            foreach (V_GRAFICO g in lista)
            {
                decimal porcento = (decimal)g._QUANTIDADE;
                gerente.Add(new object[] { g._CAMPO, (porcento * 100 / total) });
            }
            return gerente;
        }

        /// <summary>
        /// Does the same percentage conversion as obterBilhetagemAgrupamento, over the DAO's
        /// per-queue figures.
        /// </summary>
        public List<object[]> obterBilhetagemFila(DateTime dtInicio, DateTime dtFim, int idprojeto)
        {
            List<V_GRAFICO> lista = new BilhetagemLogicaDAO().obterBilhetagemFila(dtInicio, dtFim, idprojeto);
            List<object[]> gerente = new List<object[]>();
            decimal total = (decimal)(lista.Select(a => a._QUANTIDADE).Sum());
            foreach (V_GRAFICO g in lista)
            {
                decimal porcento = (decimal)g._QUANTIDADE;
                gerente.Add(new object[] { g._CAMPO, (porcento * 100 / total) });
            }
            return gerente;
        }

        /// <summary>
        /// Does the same percentage conversion as obterBilhetagemAgrupamento, over the DAO's
        /// per-application figures.
        /// </summary>
        public List<object[]> obterBilhetagemAplicativo(DateTime dtInicio, DateTime dtFim, int idprojeto)
        {
            List<V_GRAFICO> lista = new BilhetagemLogicaDAO().obterBilhetagemAplicativo(dtInicio, dtFim, idprojeto);
            List<object[]> gerente = new List<object[]>();
            decimal total = (decimal)(lista.Select(a => a._QUANTIDADE).Sum());
            foreach (V_GRAFICO g in lista)
            {
                decimal porcento = (decimal)g._QUANTIDADE;
                gerente.Add(new object[] { g._CAMPO, (porcento * 100 / total) });
            }
            return gerente;
        }
     


        /// <summary>
        /// Compares each printer's physical counter readings with its logged pages. Logged rows are
        /// fetched once and then filtered per printer to those strictly between the chosen start
        /// and end readings. A printer whose readings or links are missing throws and is left out
        /// of the list. An exception outside the loop returns null.
        /// </summary>
        public List<FISICOXLOGICO> obterFisicoXLogico(int idProjeto, int? idAgrupamento, int? idLocal, DateTime dtinicio, DateTime dtfim, int idPerfil, int idUsuario)
        {
            try
            {
                ContadorBL conBL = new ContadorBL();
                List<FISICOXLOGICO> lista = new List<FISICOXLOGICO>();
                // The window starts four days early because the start reading can lie before
                // dtinicio, and rows between that reading and dtinicio must be present for the
                // filter below.
                List<REL_LOGICO> listaLogico = obterBilhetagemLogica(idProjeto, idAgrupamento, idLocal, null, null, null, dtinicio.AddDays(-4), dtfim.AddDays(1), string.Empty, null, null, null, null, idPerfil, idUsuario);
                List<IMPRESSORA> Impressoras = new ImpressoraBL().obterListaImpressoras(idProjeto, idAgrupamento, idLocal, dtinicio, dtfim);
                foreach (IMPRESSORA item in Impressoras)
                {
                    try
                    {

                        FISICOXLOGICO fis = new FISICOXLOGICO();
                        fis.Local = item.FILA.LOCAL.LOCAL_NOME;
                        fis.IP = item.IMPRESSORA_IP;
                        fis.Serial = item.INVENTARIO.INVENTARIO_SERIAL;
                        fis.Tipo = item.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                        fis.Fila = item.FILA.FILA_NOME;
                        CONTADOR_FISICO ContadorInicio;
                        CONTADOR_FISICO contadorAnteior, contadorProximo;
                        contadorAnteior = conBL.obterUltimoContador(item.IMPRESSORA_ID, dtinicio, 1);
                        contadorProximo = conBL.obterProximoContador(item.IMPRESSORA_ID, dtinicio, 1);
                        // The start reading is whichever of the readings from obterUltimoContador
                        // and obterProximoContador has the smaller gap to dtinicio, computed as
                        // below. With dtinicio at 08:00, an earlier reading at 06:00 and a later
                        // one at 09:00, the gaps are 2h and 1h, so the 09:00 reading is used.
                        // Equal gaps, or no earlier reading, pick the later one.
                        if (contadorAnteior != null)
                        {
                            System.TimeSpan diferencadataCA = dtinicio - contadorAnteior.CONTADOR_FISICO_DATA.Value;
                            System.TimeSpan diferencadataCP = contadorProximo.CONTADOR_FISICO_DATA.Value - dtinicio;
                            if (diferencadataCA < diferencadataCP)
                                ContadorInicio = contadorAnteior;
                            else
                                ContadorInicio = contadorProximo;
                        }
                        else
                            ContadorInicio = contadorProximo;
                        fis.ContadorInicial = ContadorInicio.CONTADOR_FISICO_QUANTIDADE.Value;
                        fis.DataInicial = ContadorInicio.CONTADOR_FISICO_DATA.Value.ToShortDateString() + " " + ContadorInicio.CONTADOR_FISICO_DATA.Value.ToShortTimeString();
                        // The end reading comes from obterUltimoContador at dtfim, with no choice
                        // of the closest reading. QtdeFisico is the end reading minus the start
                        // reading.
                        CONTADOR_FISICO ContadorFim = conBL.obterUltimoContador(item.IMPRESSORA_ID, dtfim, 1);
                        fis.ContadorFinal = ContadorFim.CONTADOR_FISICO_QUANTIDADE.Value;
                        fis.DataFim = ContadorFim.CONTADOR_FISICO_DATA.Value.ToShortDateString() + " " + ContadorFim.CONTADOR_FISICO_DATA.Value.ToShortTimeString();
                        fis.QtdeFisico = fis.ContadorFinal - fis.ContadorInicial;


                        List<REL_LOGICO> listaLogicoItem = listaLogico.Where(a => a.IMPRESSORA_ID == item.IMPRESSORA_ID
                            && a.BILHETAGEM_LOGICA_DATA > ContadorInicio.CONTADOR_FISICO_DATA.Value 
                            && a.BILHETAGEM_LOGICA_DATA < ContadorFim.CONTADOR_FISICO_DATA.Value).ToList();

                        int bilFisico = listaLogicoItem.Select(a => a.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).Sum();

                        // Only rows strictly after the start reading's time and strictly before
                        // the end reading's time are summed, so a job logged exactly at a reading
                        // time is not counted.
                        int bilLogico = listaLogico.Where(a => a.IMPRESSORA_ID == item.IMPRESSORA_ID
                            && a.BILHETAGEM_LOGICA_DATA > ContadorInicio.CONTADOR_FISICO_DATA.Value 
                            && a.BILHETAGEM_LOGICA_DATA < ContadorFim.CONTADOR_FISICO_DATA.Value).Select(a => a.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).Sum();
                        fis.QtdeLogico = bilLogico;
                        // Example: counters 5000 to 5600 give 600 physical pages. With 500 logged,
                        // por is 120 and the difference is -20. With zero logged pages there is no
                        // percentage, and the printer is listed without a difference.
                        if (fis.QtdeLogico != 0)
                        {
                            decimal por = (decimal)(fis.ContadorFinal - fis.ContadorInicial) / (decimal)(fis.QtdeLogico) * 100;
                            decimal dif = 100 - por;
                            fis.Diferenca = string.Format("{0:0.##}", dif);
                        }
                        lista.Add(fis);
                    }
                    catch
                    { }
                }

                return lista;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds an in-memory .xlsx with one sheet. It has a merged gray title across A1:L1,
        /// headers in row 2, and one row per printer from row 3, with columns in the order of the
        /// headers. ep.Save writes the package into msStream before the package is disposed, and
        /// the stream is then returned.
        /// </summary>
        public MemoryStream ExportarFisicoXLogico(int idProjeto, int? idAgrupamento, int? idLocal, DateTime dtinicio, DateTime dtfim, int idPerfil, int idUsuario)
        {
            MemoryStream msStream = new MemoryStream();
            List<FISICOXLOGICO> lista = obterFisicoXLogico(idProjeto, idAgrupamento, idLocal, dtinicio, dtfim, idPerfil, idUsuario);
            using (ExcelPackage ep = new ExcelPackage(msStream))
            {
                //pega a faixação da planilha
                ExcelWorksheet sh = ep.Workbook.Worksheets.Add("RelatorioFisicoXLogico");
                //títulos
                sh.Cells["A1:L1"].Value = "RELATÓRIO FISICO X LÓGICO";
                sh.Cells["A1:L1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                sh.Cells["A1:L1"].Merge = true;
                sh.Cells["A1:L1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;

                sh.Cells["A1:L1"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                sh.Cells[2, 1].Value = "Local";
                sh.Cells[2, 2].Value = "Fila";
                sh.Cells[2, 3].Value = "Tipo";
                sh.Cells[2, 4].Value = "Serial";
                sh.Cells[2, 5].Value = "IP";
                sh.Cells[2, 6].Value = "DataInicial";
                sh.Cells[2, 7].Value = "DataFim";
                sh.Cells[2, 8].Value = "ContadorInicial";
                sh.Cells[2, 9].Value = "ContadorFinal";
                sh.Cells[2, 10].Value = "QtdeFisico";
                sh.Cells[2, 11].Value = "QtdeLogico";
                sh.Cells[2, 12].Value = "Diferença";

                //Dados 
                int i = 3; //é a linha inicial

                foreach (FISICOXLOGICO l in lista)
                {
                    sh.Cells[i, 1].Value = l.Local;
                    sh.Cells[i, 2].Value = l.Fila;
                    sh.Cells[i, 3].Value = l.Tipo;
                    sh.Cells[i, 4].Value = l.Serial;
                    sh.Cells[i, 5].Value = l.IP;
                    sh.Cells[i, 6].Value = l.DataInicial;
                    sh.Cells[i, 7].Value = l.DataFim;
                    sh.Cells[i, 8].Value = l.ContadorInicial;
                    sh.Cells[i, 9].Value = l.ContadorFinal;
                    sh.Cells[i, 10].Value = l.QtdeFisico;
                    sh.Cells[i, 11].Value = l.QtdeLogico;
                    sh.Cells[i, 12].Value = l.Diferenca;

                    i++;
                }

                // Columns are fitted after all rows are written, so the widths take the data into
                // account and not just the headers.
                sh.Column(1).AutoFit();
                sh.Column(2).AutoFit();
                sh.Column(3).AutoFit();
                sh.Column(4).AutoFit();
                sh.Column(5).AutoFit();
                sh.Column(6).AutoFit();
                sh.Column(7).AutoFit();
                sh.Column(8).AutoFit();
                sh.Column(9).AutoFit();
                sh.Column(10).AutoFit();
                sh.Column(11).AutoFit();
                sh.Column(12).AutoFit();
                //Propriedades do arquivo
                ep.Workbook.Properties.Title = "Relatorio_fisico_logico";
                ep.Workbook.Properties.Author = "LORNEVIK-System";
                ep.Workbook.Properties.Subject = "Planilha comparação fisico x logico";
                ep.Workbook.Properties.Company = "CyvoTo";
                ep.Workbook.Properties.HyperlinkBase = new Uri("http://www.cyvoto.net.br/");
                ep.Workbook.Properties.SetCustomPropertyValue("Checked by", "CyvoTo");

                ep.Save();

            }
            return msStream;
        }
    }
}
