/*
 * Records web-service events in local files. An event tagged "BILHETAGEM" overwrites a text file
 * named by its id, and any other event is added to an XML log by reading the whole file, adding
 * the new entry and rewriting the file with only the entries from the last three hours. Reading is
 * tolerant: a missing or unreadable file gives null and a malformed entry is skipped. Write
 * failures go to the Windows event log rather than to the caller. Database log inserts and
 * maintenance are passed on to LogDAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELMERA.Seguranca;
using WELMERA;
using BraraDor;
using System.IO;
using System.Xml.Linq;

namespace VELDAFEN.Seguranca
{
    public class LogBL
    {

        public bool EscreverLogWS(int idBilhetador, string log, DateTime dtEvento, string Evento)
        {
            try
            {

                BraraDor.LOG_EVENTO_WS LogEvento = new BraraDor.LOG_EVENTO_WS(idBilhetador, log, dtEvento, Evento);
                // A null here means there is no file yet or it could not be loaded, so a fresh
                // list is started and the earlier entries are not carried into the rewrite.
                List<BraraDor.LOG_EVENTO_WS> lst = lerarquivolog(@"C:\Dradanix");

                if (lst == null)
                    lst = new List<BraraDor.LOG_EVENTO_WS>();

                lst.Add(LogEvento);

                // The match ignores surrounding spaces and letter case, so " bilhetagem " takes
                // this branch; a null Evento throws here, and the catch returns false.
                if(Evento.Trim().ToUpper() == "BILHETAGEM")
                    EscreverLogBihetagem(log, idBilhetador, dtEvento);
                else
                    EscreverLogEventos(lst, @"C:\Dradanix");

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the whole document from the list on every call, so the saved file holds exactly
        /// the entries that pass the age filter.
        /// </summary>
        private void EscreverLogEventos(List<BraraDor.LOG_EVENTO_WS> lst, string caminho)
        {

            XElement root = new XElement("Logs");

            foreach (BraraDor.LOG_EVENTO_WS item in lst)
            {
                XElement eleLog = new XElement("Log");
                eleLog.Add(new XElement("idBilhetador", item.idBilhetador));
                eleLog.Add(new XElement("LOG", item.Log));
                eleLog.Add(new XElement("EVENTO", item.Evento));
                eleLog.Add(new XElement("dtVerificado", item.dtEvento));
                // Keeps only entries newer than three hours in local time; an entry stamped 09:00
                // is still written at 11:59 but dropped at 12:01, and a new entry with an older
                // date is dropped as well.
                if (item.dtEvento > DateTime.Now.AddHours(-3))
                    root.Add(eleLog);
            }

            try
            {
                if (!Directory.Exists(caminho))
                    Directory.CreateDirectory(caminho);

                // Save replaces the existing file rather than appending to it.
                root.Save(caminho + @"\LogEventos.xml");
            }
            catch (Exception e)
            {
                // If WriteEntry itself throws, that exception reaches EscreverLogWS, which returns
                // false.
                System.Diagnostics.EventLog.WriteEntry("LogEventosCota", "Erro ao gravar arquivo: " + e.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        private void EscreverLogBihetagem(string texto, int idBilhetador, DateTime dataBilhetagem)
        {
            try
            {
                // WriteAllText replaces the file, so each id keeps only its latest text; the
                // folder is not created here, so a missing folder ends in the catch below.
                System.IO.File.WriteAllText(@"C:\DradaNix\LOG\" + idBilhetador.ToString() + "_LOG.txt", texto);
            }
            catch (Exception e)
            {
                System.Diagnostics.EventLog.WriteEntry("EscreverLogBihetagem", "Erro ao gravar arquivo: " + e.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Exceptions from LogDAO are not caught here and reach the caller.
        /// </summary>
        public void inserirLog(LOG Log)
        {
            LogDAO logDAO = new LogDAO();
            logDAO.inserirLog(Log);
        }

        private List<BraraDor.LOG_EVENTO_WS> lerarquivolog(string caminho)
        {
            List<BraraDor.LOG_EVENTO_WS> lstEventos = new List<BraraDor.LOG_EVENTO_WS>();
            try
            {
                string CaminhoDestino = caminho;
                if (!Directory.Exists(CaminhoDestino))
                    Directory.CreateDirectory(CaminhoDestino);

                // Returns null rather than an empty list when the file is absent; the caller
                // treats both as "start a new list".
                if (!File.Exists(CaminhoDestino + @"\LogEventos.xml"))
                    return null;


                string DirCaminho = CaminhoDestino + @"\LogEventos.xml";
                XDocument xmlDoc = null;

                // The reader decodes the file as ISO-8859-1, and XDocument.Load uses that reader's
                // decoding.
                using (StreamReader sr = new StreamReader(DirCaminho, Encoding.GetEncoding("ISO-8859-1")))
                {
                    xmlDoc = XDocument.Load(sr);
                    var retorno = from c in xmlDoc.Descendants("Log")
                                  select c;
                    foreach (var item in retorno)
                    {
                        try
                        {
                            string strTexto = string.Empty;
                            // A missing child element throws a NullReferenceException, and a value
                            // that cannot be converted throws a format error; either way only this
                            // entry is skipped.
                            int idBilhetador = Convert.ToInt32(item.Element("idBilhetador").Value);
                            string LOG = item.Element("LOG").Value;
                            string EVENTO = item.Element("EVENTO").Value;
                            string dtVerificado = item.Element("dtVerificado").Value;
                            lstEventos.Add(new BraraDor.LOG_EVENTO_WS(idBilhetador, LOG, Convert.ToDateTime(dtVerificado), EVENTO));
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    return lstEventos;
                }
            }
            catch
            {
                // Any failure while opening or parsing the whole file yields null, and the caller
                // then starts a new list.
                return null;
            }
        }

        public void Manutencao()
        {
            LogDAO logDao = new LogDAO();
            logDao.Manutencao();
        }
    }
}
