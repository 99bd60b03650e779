/*
 * Runs as a Windows service that watches the print queues the local print server lists, can check
 * each new job against page quotas, and records each printed job in a database or as an XML file.
 * The spooler monitor raises printerMonitor_JobAdded for each new job. That handler reads printer
 * counters over SNMP, counts pages, checks quotas through VerificaCota or VerificaUser, and
 * pauses, resumes or cancels the job through WMI before handing the page count to JobRegister.
 * Allowed jobs are let through by briefly switching queues between paused or offline and running,
 * using winspool SetPrinter calls. A timer separately deletes old jobs, cancels jobs named by .del
 * marker files and empties two folders shortly after midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Management;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Security.Permissions;
using System.Xml.Linq;
using PrinterQueueWatch;
using BraraDor.Spool;

namespace LORNEVIKLogico
{
    /// <summary>
    /// Service class whose fields, including the printer list, the monitor and the configuration
    /// values, are used both by the timer handler and by the monitor's job-added handler.
    /// </summary>
    public class LORNEVIKLogico : ServiceBase
    {

        /// <summary>
        /// Its Elapsed handler is attached in OnStart, and the handler stops and restarts the timer
        /// itself so one housekeeping pass never overlaps the next.
        /// </summary>
        private System.Timers.Timer timer1 = new System.Timers.Timer();

        /// <summary>
        /// Built once in the constructor and never refreshed, so a queue created after startup is
        /// not found here and JobAdded falls back to the port reported by the monitor.
        /// </summary>
        List<Printers> lstPrinters;

        /// <summary>
        /// These settings are read once, when the service object is built. A missing boolean key
        /// becomes false, a missing integer key becomes 0 and a missing string key stays null,
        /// because the Convert calls return those defaults for a null string.
        /// </summary>
        private bool debug = Convert.ToBoolean(ConfigurationManager.AppSettings["debug"]);
        private bool cotaUser = Convert.ToBoolean(ConfigurationManager.AppSettings["cotaUser"]);
        /// <summary>
        /// Passed to the user quota lookup, to VerificaUser for the alert project lookup, and to
        /// the database insert in JobRegister.
        /// </summary>
        private int idBilhetador = Convert.ToInt32(ConfigurationManager.AppSettings["idBilhetador"]);
        /// <summary>
        /// Age limit in hours for the purge in timer1_Elapsed; a job older than this many hours is
        /// deleted from the spooler.
        /// </summary>
        private int HorasJob = Convert.ToInt32(ConfigurationManager.AppSettings["HorasJob"]);
        /// <summary>
        /// Chooses between the two job flows in printerMonitor_JobAdded, and gates every
        /// housekeeping step in timer1_Elapsed.
        /// </summary>
        private bool FilaVirtual = Convert.ToBoolean(ConfigurationManager.AppSettings["FilaVirtual"]);
        private bool BDLocal = Convert.ToBoolean(ConfigurationManager.AppSettings["BDLocal"]);
        /// <summary>
        /// Compared exactly, with case, against the job's printer name to decide whether a job went
        /// to the main virtual queue.
        /// </summary>
        private string PrinterVirtual = ConfigurationManager.AppSettings["PrinterVirtual"];
        /// <summary>
        /// Folder scanned for marker files whose name is a job id followed by .del.
        /// </summary>
        private string CaminhoApagar = ConfigurationManager.AppSettings["CaminhoApagar"];
        /// <summary>
        /// Compared after trimming and upper-casing with the job's user name; matching jobs have
        /// their user replaced by the one found through ObterUsuarioOriginal.
        /// </summary>
        private string usuarioRobo = ConfigurationManager.AppSettings["usuarioRobo"];
        /// <summary>
        /// Emptied by the midnight cleanup; ObterUsuarioOriginal reads the same appSettings key
        /// again instead of using this field.
        /// </summary>
        private string caminhoRedir = ConfigurationManager.AppSettings["caminhoRedir"];
        /// <summary>
        /// Folder emptied by the midnight cleanup in the same time window as caminhoRedir.
        /// </summary>
        private string caminhoJobs = ConfigurationManager.AppSettings["caminhoJobs"];

        private System.ComponentModel.IContainer components = null;

        //auxiliares
        const UInt32 PRINTER_ACCESS_ADMINISTER = 0x00000004;

        ////////////////////////////////////////////////
        // The status and control to PAUSE the printer
        ////////////////////////////////////////////////
        const UInt32 PRINTER_STATUS_OFFLINE = 0x00000080;
        /// <summary>
        /// Command codes passed as the last argument of SetPrinter at level 0, where no printer
        /// structure is supplied and the command alone acts on the queue.
        /// </summary>
        const UInt32 PRINTER_CONTROL_PAUSE = 1;
        const UInt32 PRINTER_CONTROL_RESUME = 2;
        const UInt32 PRINTER_CONTROL_PURGE = 3;
        const UInt32 PRINTER_CONTROL_SET_STATUS = 4;

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern Int32 GetLastError();

        /// <summary>
        /// The handle comes back as an int and is passed unchanged to SetPrinter and ClosePrinter
        /// through the CS wrapper methods.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool OpenPrinter(string pPrinterName, out int phPrinter, ref PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool ClosePrinter(int hPrinter);

        /// <summary>
        /// Called only at level 0 in the wrappers below, so pPrinter is either zero or a status
        /// value, never a structure.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool SetPrinter(Int32 hPrinter, UInt32 Level, IntPtr pPrinter, UInt32 Command);

        /// <summary>
        /// Created and wired to printerMonitor_JobAdded in InitializeComponent; queues are added to
        /// it one by one in iniciarConfiguracaoImpressoras.
        /// </summary>
        PrinterQueueWatch.PrinterMonitorComponent printerMonitor;
        
        /// <summary>
        /// Builds the monitor and the printer list before the service starts, so JobAdded events
        /// can find a printer's port and quality from the first job.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public LORNEVIKLogico()
        {
            // Must run before iniciarConfiguracaoImpressoras, because it creates printerMonitor.
            // In the reverse order every AddPrinter call would throw, each printer would be logged
            // as an error and left out of lstPrinters.
            InitializeComponent();

            PrintServer ps = new PrintServer();
            iniciarConfiguracaoImpressoras();

            // The affinity mask 2 has only bit 1 set, so the process runs on a single logical
            // processor; the same mask is set again in GerarXMLColetado and in the job-added
            // handler.
            Process.GetCurrentProcess().ProcessorAffinity = (IntPtr)2;

        }
        
        /// <summary>
        /// Starts the housekeeping timer. Job checking does not depend on it, since the monitor
        /// events are wired in the constructor.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
            // The setting is in minutes and is converted to milliseconds; for example Intervalo 5
            // gives 300000 ms, and a missing key gives one minute.
            timer1.Interval = ConfigurationManager.AppSettings["Intervalo"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["Intervalo"]) * 60000 : 60000;
            timer1.Start();
        }

        protected override void OnStop()
        {

        }

        /// <summary>
        /// Housekeeping pass, run only in FilaVirtual mode: delete spooler jobs older than
        /// HorasJob, cancel jobs marked by .del files, then empty the redirect and jobs folders
        /// just after midnight.
        /// </summary>
        void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped during the pass and restarted at the end, so a slow WMI query or folder scan
            // delays the next tick instead of running two passes at once.
            timer1.Stop();


            try
            {
                // With FilaVirtual false the whole pass does nothing, and the timer just restarts.
                if (FilaVirtual)
                {
                    try
                    {
                    // The query has no filter, so jobs on every queue of this machine are
                    // candidates for deletion.
                    string WMIPrintJob = "SELECT * FROM Win32_PrintJob";
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIPrintJob);
                    ManagementObjectCollection queryCollection = searcher.Get();

                    if (debug)
                        EventLog.WriteEntry("Jobs " + queryCollection.Count.ToString());

                    int contadorJob = 0;
                    foreach (ManagementObject printjob in queryCollection)
                    {

                        try
                        {
                            string tempoImpressao = string.Empty;
                            // TimeSubmitted is a WMI datetime string whose first fourteen
                            // characters are year, month, day, hour, minute and second; they are
                            // cut out and rejoined as a yyyy-MM-dd HH:mm:ss text that
                            // Convert.ToDateTime can parse.
                            tempoImpressao = printjob.Properties["TimeSubmitted"].Value.ToString();
                            DateTime dtImpressao = Convert.ToDateTime(tempoImpressao.Substring(0, 4) + "-" + tempoImpressao.Substring(4, 2) + "-" + tempoImpressao.Substring(6, 2) + " " + tempoImpressao.Substring(8, 2) + ":" + tempoImpressao.Substring(10, 2) + ":" + tempoImpressao.Substring(12, 2));
                            int minHora = -1 * HorasJob;
                            // With HorasJob 4, the cutoff is four hours before now, so a job
                            // submitted five hours ago is deleted and one submitted three hours
                            // ago is kept.
                            if (dtImpressao < DateTime.Now.AddHours(minHora))
                            {
                                printjob.Delete();
                                contadorJob++;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A job whose time cannot be read or that cannot be deleted is only
                            // logged, and the loop moves on to the next job.
                            EventLog.WriteEntry("Erro ao apagar jobs antigos: " + ex.Message);
                        }
                    }

                    if (debug)
                        EventLog.WriteEntry("Jobs apagados " + contadorJob.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Reached when the WMI query itself fails; the .del step and the cleanup
                        // below still run.
                        EventLog.WriteEntry("Erro ao apagar jobs antigos: " + ex.Message);
                    }

                    
                    // Any failure in this step, such as a missing folder or a file name that is
                    // not a number, ends the step silently, and the files not yet processed wait
                    // for the next tick.
                    try
                    {
                        if (!string.IsNullOrEmpty(CaminhoApagar))
                        {
                            DirectoryInfo directory = new DirectoryInfo(CaminhoApagar);

                            // Only files directly in the folder with the .del extension are
                            // treated as cancel requests.
                            FileInfo[] files = directory.GetFiles("*.del", SearchOption.TopDirectoryOnly);

                            if (files.Count() > 0)
                            {

                                if (debug)
                                    EventLog.WriteEntry("Apagando " + files.Count().ToString());


                                foreach (FileInfo file in files)
                                {
                                    // A marker named 123.del gives the job id 123, which
                                    // CancelPrintJob looks for on every queue.
                                    string jobId = file.Name.Replace(".del", "");

                                    CancelPrintJob(Convert.ToInt32(jobId));

                                    // The marker is removed even when CancelPrintJob found no job
                                    // with that id, so each request is tried only once.
                                    file.Delete();
                                }

                            }
                        }
                    }
                    catch
                    { }



                    try
                    {
                        // True only from 00:00 to 00:04. With the default one-minute interval
                        // several ticks fall inside it, while an interval longer than five minutes
                        // can skip it on some nights.
                        if (DateTime.Now.Hour < 1 && DateTime.Now.Minute < 5)
                        {
                            if (!string.IsNullOrEmpty(caminhoRedir))
                            {


                                DirectoryInfo directory = new DirectoryInfo(caminhoRedir);

                                // Every file directly in the folder is deleted; subfolders and
                                // their contents are left untouched.
                                FileInfo[] files = directory.GetFiles("*", SearchOption.TopDirectoryOnly);

                                if (files.Count() > 0)
                                {
                                    foreach (FileInfo file in files)
                                    {
                                        file.Delete();
                                    }
                                }
                            }
                        }
                    }
                    catch
                    { }



                    try
                    {
                        // Same midnight window and rule as the step above, applied to the jobs
                        // folder.
                        if (DateTime.Now.Hour < 1 && DateTime.Now.Minute < 5)
                        {
                            if (!string.IsNullOrEmpty(caminhoJobs))
                            {
                                DirectoryInfo directory = new DirectoryInfo(caminhoJobs);

                                FileInfo[] files = directory.GetFiles("*", SearchOption.TopDirectoryOnly);

                                if (files.Count() > 0)
                                {
                                    foreach (FileInfo file in files)
                                    {
                                        file.Delete();
                                    }
                                }
                            }
                        }
                    }
                    catch
                    { }
                }

            }
            catch (Exception ex)
            {
                // Catches anything the inner blocks let through, so the restart below always runs.
                EventLog.WriteEntry(ex.Message);
            }

            timer1.Start();
        }

        /// <summary>
        /// Writes the given jobs into one timestamped XML file in an arquivos folder beside the
        /// executable. JobRegister calls it with a single job whenever BDLocal is false.
        /// </summary>
        private void GerarXMLColetado(List<PrintJobInt> listaJobs)
        {

            try
            {
                
                if (debug)
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Gerando XML coletado!", System.Diagnostics.EventLogEntryType.Information);

                // Pins the process to the same single processor as the constructor does.
                Process.GetCurrentProcess().ProcessorAffinity = (IntPtr)2;

                // The executable name is stripped from the entry assembly path to get its folder.
                // This only works while the file is still named LORNEVIKLogico.exe.
                string path = System.Reflection.Assembly.GetEntryAssembly().Location.Replace("LORNEVIKLogico.exe", "");

                // The file has the root BilhetagemLogica with a Header of file time and machine
                // name, a Jobs list and a Footer holding the job count.
                XElement xXml = new XElement("BilhetagemLogica");
                XElement xHeader = new XElement("Header");
                XElement xJobs = new XElement("Jobs");
                XElement xFooter = new XElement("Footer");

                // Reads the setting again into a local that hides the field of the same name; both
                // come from the same appSettings key.
                int idBilhetador = Convert.ToInt32(ConfigurationManager.AppSettings["idBilhetador"]);


                xHeader.Add(new XElement("DataArquivo", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                xHeader.Add(new XElement("NomeServidor", Environment.MachineName));


                // Jobs are written in list order.
                for (int i = 0; i < listaJobs.Count; i++)
                {
                    PrintJobInt auxiliar = listaJobs[i];

                    XElement xJobLogin = new XElement("Job");
                    // ID is the 1-based position in this list, not the spooler job id, so a file
                    // from JobRegister always holds a single job with ID 1.
                    xJobLogin.Add(new XElement("ID", (i + 1)));
                    // Character 31 is replaced by a space in each text field. A null field makes
                    // Replace throw, which is caught by the outer handler, so no file is written
                    // for that call.
                    xJobLogin.Add(new XElement("User", auxiliar.User.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("Color", auxiliar.Color));
                    xJobLogin.Add(new XElement("PagesPrinted", auxiliar.PagesPrinted));
                    xJobLogin.Add(new XElement("TotalPages", auxiliar.TotalPages));
                    xJobLogin.Add(new XElement("printName", auxiliar.printName.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("Document", auxiliar.Document.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("PaperSize", auxiliar.PaperSize.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("PrintPort", auxiliar.PrintPort.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("TimeSubmitted", auxiliar.TimeSubmitted));
                    xJobLogin.Add(new XElement("PrintQuality", auxiliar.PrintQuality.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("Duplex", auxiliar.Duplex));
                    xJobLogin.Add(new XElement("idBilhetador", idBilhetador));
                    xJobLogin.Add(new XElement("IP", auxiliar.IP.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("MachineName", auxiliar.MachineName.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("PrintHostName", auxiliar.PrintHostName.Replace(Convert.ToChar(31), ' ')));
                    xJobLogin.Add(new XElement("Contador", auxiliar.Contador.ToString()));
                    xJobLogin.Add(new XElement("ContadorCopia", auxiliar.ContadorCopia.ToString()));

                    xJobs.Add(xJobLogin);
                }

                // The footer count equals the number of Job elements written above.
                xFooter.Add(new XElement("QuantidadeJobs", listaJobs.Count));

                xXml.Add(xHeader);
                xXml.Add(xJobs);
                xXml.Add(xFooter);

                try
                {
                    path = System.Reflection.Assembly.GetEntryAssembly().Location.Replace("LORNEVIKLogico.exe", "");
                    // The folder is created on first use, so the first job written after install
                    // needs no setup.
                    path += Path.DirectorySeparatorChar + "arquivos";

                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);

                    // The name holds the machine name and the time to the second, and Save
                    // replaces an existing file, so two calls within the same second leave only
                    // the later file.
                    xXml.Save(path + Path.DirectorySeparatorChar + Environment.MachineName + "_Logic_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "GerarXMLColetado em : " + path + Path.DirectorySeparatorChar + Environment.MachineName + "_Logic_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml", System.Diagnostics.EventLogEntryType.Information);

                   
                }
                catch (Exception e)
                {
                    // Write errors are logged and not rethrown, so JobRegister and the job-added
                    // handler continue normally.
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "GerarXMLColetado Erro ao gravar : " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                }

                
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "GerarXMLColetado Erro ao gravar : " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                // Runs after every call, whether the file was written or not.
                GC.Collect();
            }
        }

        //Método responsável por verificar a cota
        private bool VerificaCota(string printPort, string user, string documento, bool color, int qtde, out string mensagem)
        {

            // Printing is allowed unless a check below lowers this flag. No check sets it back to
            // true, so any one failed quota blocks the job, and mensagem keeps the text of the
            // last failed check.
            bool retornoImpressao = true;
            mensagem = string.Empty;
            string serial = string.Empty;


            try
            {
                VELDAFEN.Bilhetador.SNMP.SNMPBL snmpBL = new VELDAFEN.Bilhetador.SNMP.SNMPBL();
                //Lendo o serial
                serial = snmpBL.ObterOIDs(printPort, ".1.3.6.1.2.1.43.5.1.1.17.1");
                // The device's answer is cut at its first hyphen; for example "ABC-1" becomes
                // "ABC", and that prefix is used to look up the queue.
                if (!string.IsNullOrEmpty(serial))
                {
                    string[] serialAuxiliar = serial.Split('-');
                    serial = serialAuxiliar[0];
                }


            }
            catch (Exception)
            {
                // When the SNMP read fails the serial stays empty, and the queue lookup below
                // still runs with that empty value.
                if (debug)
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Obtendo fila!" + serial, System.Diagnostics.EventLogEntryType.Information);
            }

            WELMERA.FILA fila = null;

            if (debug)
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Obtendo fila!" + serial, System.Diagnostics.EventLogEntryType.Information);

            try
            {
                //Obtendo o id da fila pelo serial no OID
                fila = new VELDAFEN.Fila.FilaBL().obterFila(serial);
            }
            catch (Exception ex)
            {

                if (debug)
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Erro:" + ex.Message + " - Stack" + ex.StackTrace, System.Diagnostics.EventLogEntryType.Information);
            }

            // A queue without a record allows the job straight away, so the application, cost
            // centre and user quotas are never checked for that printer.
            if (fila == null)
            {
                //Não foi encontrado a fila, impressora não cadastrada pelo admin
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Não foi encontrado a fila para o serial " + serial, System.Diagnostics.EventLogEntryType.Information);
                return true;
            }

            if (debug)
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Fila: " + fila.FILA_ID, System.Diagnostics.EventLogEntryType.Information);


            

            //Se a impressora for colorida vai verificar a cota color!
            bool colorido = fila.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO;

            // The colorido flag comes from the equipment record of the queue, and it chooses color
            // or mono limits for the queue, application and cost centre checks; the user check
            // below uses the caller's color flag instead.
            if (debug)
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Impressora colorida: " + colorido.ToString(), System.Diagnostics.EventLogEntryType.Information);


            //Obtendo a cota por fila                       
            VELDAFEN.BilhetagemLogica.CotaBL cotaBL = new VELDAFEN.BilhetagemLogica.CotaBL();
            // A null result means the queue has no limit and this check is skipped.
            WELMERA.COTA_FILA cotaFila = cotaBL.obterCotaFilaPorId(fila.FILA_ID);

            if (cotaFila != null)
            {

                if (colorido)
                {
                    // The job is refused only when the remaining amount is strictly smaller than
                    // qtde; with 10 pages left, a 10-page job passes and an 11-page job is
                    // refused.
                    if (cotaFila.COTA_FILA_QTDE_COLOR < qtde)
                    {
                        mensagem = "Cota da fila ultrapassada";
                        retornoImpressao = false;

                    }
                }
                else
                {
                    if (cotaFila.COTA_FILA_QTDE < qtde)
                    {
                        mensagem = "Cota da fila ultrapassada";
                        retornoImpressao = false;

                    }
                }
            }

            if (debug)
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Passou Cota Fila!", System.Diagnostics.EventLogEntryType.Information);

            // The application is looked up by the last three characters of the document name, so
            // "report.pdf" gives "pdf". A name shorter than three characters makes Substring
            // throw, and the exception leaves this method.
            WELMERA.APLICATIVO aplicativo = new VELDAFEN.BilhetagemLogica.AplicativoBL().obterAplicativo(documento.Substring(documento.Length - 3));

            if (aplicativo != null)
            {

                //Obtendo a cota por Aplicativo                       
                try
                {
                    // Only the application quota lookup and comparison are inside this try; an
                    // error there is logged and that check is simply skipped.
                    BraraDor.COTA_USER cotaAplicativo = new VELDAFEN.BilhetagemLogica.CotaBL().ObterCotaAplicativoQtde(aplicativo.APLICATIVO_ID);
                    if (cotaAplicativo != null)
                    {
                        if (colorido)
                        {
                            if (cotaAplicativo.qtdeColor < qtde)
                            {
                                mensagem = "Cota de aplicativo ultrapassada";
                                retornoImpressao = false;
                            }
                        }
                        else
                        {
                            if (cotaAplicativo.qtdeMono < qtde)
                            {
                                mensagem = "Cota de aplicativo ultrapassada";
                                retornoImpressao = false;

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Erro ao obter cota aplicativo! " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                }

            }

            if (debug)
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Passou cota aplicativo!", System.Diagnostics.EventLogEntryType.Information);



            // The cost centre is found from the user name; this lookup sits outside any try, so
            // its exceptions leave the method.
            WELMERA.CENTRO_CUSTO_CLIENTE centroCusto = new VELDAFEN.BilhetagemLogica.CentroCustoClienteBL().obterCentroCustoCliente(user);

            if (centroCusto != null)
            {


                //Obtendo a cota por centro de custo                       
                try
                {

                    BraraDor.COTA_USER cotaCentroCusto = new VELDAFEN.BilhetagemLogica.CotaBL().ObterCotaCentroCusto(centroCusto.CENTRO_CUSTO_CLIENTE_ID);
                    if (cotaCentroCusto != null)
                    {
                        if (colorido)
                        {
                            if (cotaCentroCusto.qtdeColor < qtde)
                            {
                                mensagem = "Cota de centro de custo ultrapassada";
                                retornoImpressao = false;
                            }
                        }
                        else
                        {
                            if (cotaCentroCusto.qtdeMono < qtde)
                            {
                                mensagem = "Cota de centro de custo ultrapassada";
                                retornoImpressao = false;
                            }
                        }
                    }


                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Erro ao obter cota centro de custo! " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                }

            }

            if (debug)
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "passou cota centro de custo!", System.Diagnostics.EventLogEntryType.Information);

            //Obtendo a cota por usuario                       
            BraraDor.COTA_USER cotaUsuario = new VELDAFEN.BilhetagemLogica.CotaBL().ObterCotaUsuarioQtde(idBilhetador, user);

            if (cotaUsuario != null)
            {
                // The caller's color flag decides between the color and mono user limits here,
                // unlike the earlier checks, which use the equipment flag.
                if (color)
                {
                    if (cotaUsuario.qtdeColor < qtde)
                    {

                        // Before refusing, the user's login on the device at printPort is removed
                        // through apagarLoginOkidata, whose failures are only logged.
                        apagarLoginOkidata(printPort, user);
                        mensagem = "Cota do usuário ultrapassada";
                        retornoImpressao = false;
                    }
                }
                else
                {

                    if (cotaUsuario.qtdeMono < qtde)
                    {
                        apagarLoginOkidata(printPort, user);
                        mensagem = "Cota do usuário ultrapassada";
                        retornoImpressao = false;
                    }
                }
            }

            if (debug)
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Resultado da cota: " + retornoImpressao.ToString() + " - user:" + user + " - printport:" + printPort + " - paginas:" + qtde + " - Color:" + color, System.Diagnostics.EventLogEntryType.Information);

            // True means the job may print. The caller cancels the job or opens the queue, since
            // this method does not act on the job itself.
            return retornoImpressao;
        }

        //Método que registro as informações no banco
        void JobRegister(PrinterQueueWatch.PrintJob Job, PrinterQueueWatch.PrinterInformation Inf, string port, string quality, int qtdePaginas, int? Contador, int? ContadorCopia)
        {

            // Records one finished job. With BDLocal it inserts a row directly; otherwise it
            // builds a PrintJobInt and writes it through GerarXMLColetado. Any failure is logged
            // under the job's document name.
            try
            {
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Incluindo as informações no banco! " + Job.UserName + " - " + Job.Document, System.Diagnostics.EventLogEntryType.Information);

                //obtendo todos IP do computador
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                //Atribuindo o IP no ultimo endereço do servidor, por regra sempre tentar conseguir do SNMP, porem atribuir o valor para caso tenha falha
                string LocalIPAddress1 = string.Empty;
                try
                {
                    // A host with fewer than two addresses leaves the IP empty instead of failing
                    // the registration.
                    LocalIPAddress1 = localIPs[1].ToString();
                }
                catch
                {
                }


                if (BDLocal)
                {
                    if (debug)
                        System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Incluindo as informações no banco! " + Job.UserName + " - " + Job.Document, System.Diagnostics.EventLogEntryType.Information);

                    VELDAFEN.BilhetagemLogica.BilhetagemLogicaBL bl = new VELDAFEN.BilhetagemLogica.BilhetagemLogicaBL();
                    // TotalPages and the page count are narrowed to Int16. A value above 32767
                    // throws, the outer catch logs it, and the job is not recorded.
                    bl.inserirBilhetagemLogica(Job.Document, Job.UserName, (Convert.ToInt16(Job.TotalPages)), Convert.ToInt16(qtdePaginas), DateTime.Now, quality, this.idBilhetador, port, "A4 210 x 297 mm", Job.Duplex, Job.Color, Inf.ServerName, LocalIPAddress1, Job.MachineName, Contador, ContadorCopia );
                } 
                else
                {
                    //gerar xml e enviar
                    List<PrintJobInt> listaJobs = new List<PrintJobInt>();
                    // A single job is sent per file; each field is copied in its own try so that
                    // one unreadable job property does not stop the rest.
                    PrintJobInt jb = new PrintJobInt();
                    //Atribuindo o IP no ultimo endereço do servidor, por regra sempre tentar conseguir do SNMP, porem atribuir o valor para caso tenha falha
                    try
                    {
                        // Reads the same list index as above, so the value does not change on this
                        // path.
                        LocalIPAddress1 = localIPs[1].ToString();
                    }
                    catch
                    {
                    }

                    jb.User = Job.UserName;
                    

                    try
                    {
                        jb.Color = Job.Color;
                    }
                    catch
                    {
                        jb.Color = false;
                    }

                    try
                    {
                        // A count of zero or below is recorded as 1; for example qtdePaginas 0
                        // gives PagesPrinted 1.
                        jb.PagesPrinted = qtdePaginas > 0 ? qtdePaginas : 1;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.TotalPages = Job.TotalPages;
                    }
                    catch
                    {
                        // When the job's page total cannot be read it is recorded as 1.
                        jb.TotalPages = 1;
                    }

                    try
                    {
                        jb.printName = Job.PrinterName;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.Document = Job.Document;
                    }
                    catch
                    {
                    }

                    try
                    {
                        // The paper size is fixed for every job, in both the database and the XML
                        // path.
                        jb.PaperSize = "A4 210 x 297 mm";
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Holds the host address chosen above, not an address read from the
                        // printer.
                        jb.IP = LocalIPAddress1;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.MachineName = Job.MachineName;
                    }
                    catch
                    {
                    }

                    try
                    {
                        // The port chosen by the job-added handler, which comes from lstPrinters
                        // when the queue was found there.
                        jb.PrintPort = port;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.PrintQuality = quality;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.Duplex = Job.Duplex;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.PrintHostName = Inf.ServerName;
                    }
                    catch
                    {
                    }

                    try
                    {
                        // The submit time comes from the job, while the file name in
                        // GerarXMLColetado uses the time of writing.
                        jb.TimeSubmitted = Job.Submitted;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.Contador = Contador;
                    }
                    catch
                    {
                    }

                    try
                    {
                        jb.ContadorCopia = ContadorCopia;
                    }
                    catch
                    {
                    }

                    listaJobs.Add(jb);

                    // Writes and logs the file; errors there are handled inside GerarXMLColetado
                    // and do not reach the catch below.
                    this.GerarXMLColetado(listaJobs);
                }
            }
            catch (Exception ex)
            {
                // Registration errors are logged with the document name and not rethrown, so the
                // job-added handler finishes normally.
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Não foi possivel registrar job " + Job.Document + " : " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Blocks the calling thread by looping on the clock until the given number of seconds has
        /// passed, with no sleep inside the loop.
        /// </summary>
        private void Wait(int seconds)
        {
            DateTime wt = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < wt)
            {
            }
        }




        /// <summary>
        /// Writes one JobImpressao XML twice: into a Jobs folder named by the job id and into an IP
        /// folder named by the IP argument. A newer job with the same id or IP replaces the older
        /// file.
        /// </summary>
        private void gerarXMLimpressao(int jobId, string Document, string user, string qualit, DateTime dt, int totalPages, string machine, string IP)
        {


            //Verifica se o diretório existe senão existir ele vai criar
            string path = string.Empty;
            // Both folders sit beside the executable and are created on first use.
            path = System.Reflection.Assembly.GetEntryAssembly().Location.Replace("LORNEVIKLogico.exe", "");
            path += Path.DirectorySeparatorChar + "Jobs";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);


            // The job id is padded to five digits, so 42 becomes 00042.xml; an id with more digits
            // keeps its full length.
            string serialXML = jobId.ToString().PadLeft(5, '0');


            XElement xXml = new XElement("JobImpressao");
            xXml.Add(new XElement("ID", jobId));
            xXml.Add(new XElement("Document", Document));
            xXml.Add(new XElement("user", user));
            xXml.Add(new XElement("qualit", qualit));
            // The element holds the time passed in by the caller, which the job-added handler sets
            // to the moment of writing.
            xXml.Add(new XElement("dt", dt));
            xXml.Add(new XElement("totalPages", totalPages));
            xXml.Add(new XElement("Machine", machine));

            //verificar se exise job com o mesmo id. Se existir apaga o anterior
            string arquivo = path + Path.DirectorySeparatorChar + serialXML + ".xml";
            // Deleting first and then saving leaves exactly one file for this id.
            if (System.IO.File.Exists(arquivo)) System.IO.File.Delete(arquivo);
            xXml.Save(arquivo);


            //Criando o arquivo pelo IP da impressora
            path = System.Reflection.Assembly.GetEntryAssembly().Location.Replace("LORNEVIKLogico.exe", "");
            path += Path.DirectorySeparatorChar + "IP";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);


            // The only shown caller passes the printer port here, so the second file is named
            // after the port.
            serialXML = IP;

            
            //verificar se exise job com o mesmo IP da impressora. Se existir apaga o anterior
            arquivo = path + Path.DirectorySeparatorChar + serialXML + ".xml";
            if (System.IO.File.Exists(arquivo)) System.IO.File.Delete(arquivo);
            // This file holds the latest job for that port and is replaced by each later job on
            // it.
            xXml.Save(arquivo);


        }


        //Método que vai Verificar cota do usuario e registrar as informações
        private bool VerificaUser(string userName, string documento, string printerName, string printPort, int qtde,
                                 int printJobID, bool color, int idBilhetador)
        {
            // Starts false, so an exception inside VerificaCota is treated like a refused quota:
            // the job is cancelled and the queue is closed.
            bool retornoImpressao = false;
            string mensagem = "";
            
            try
            {
                
                //Efetuando Procedimento para imprimir ou bloquear a impressão dos jobs
                retornoImpressao = VerificaCota(printPort, userName, documento, color, qtde, out mensagem);

                if (debug)
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Resultado da cota: " + retornoImpressao.ToString(), System.Diagnostics.EventLogEntryType.Information);

            }
            catch (Exception ex)
            {
                // This error is written under a different event source from the rest of the
                // service.
                EventLog.WriteEntry("Printer cota Spool", "Não foi possivel enviar a impressão! \nErro: " + ex.Message, EventLogEntryType.Error);

            }


            // Allowed jobs are let through by opening the queue for about five seconds and then
            // closing it again.
            if (retornoImpressao)
            {

                if (debug)
                    EventLog.WriteEntry("LORNEVIKLogico", "Vai imprimir: " + printerName + " - " + userName + " - " + documento, EventLogEntryType.Information);


                // Resume clears a paused queue and habilitarFila sets its status back to zero;
                // both are needed because desabilitarFila and PausarFila apply both states.
                ReiniciarFila(printerName);

                habilitarFila(printerName);

                // Resumes only the job with this id on this queue; other paused jobs on the queue
                // stay paused.
                resumePrinterJob(printerName, printJobID);

                // Gives the spooler five seconds to start sending the job before the queue is set
                // offline and paused again.
                Wait(5);

                desabilitarFila(printerName);

                PausarFila(printerName);

            }
            else
            {

                if (debug)
                    EventLog.WriteEntry("LORNEVIKLogico", "Ultrapassou a cota!" + mensagem, EventLogEntryType.Information);


                // Alert emails go out only when the job was found and deleted; if the cancel
                // fails, no alert is sent.
                if (CancelPrintJob(printJobID))
                {
                    retornoImpressao = false;
                    //Email de alerta para os contatos do projeto
                    WELMERA.PROJETO projeto = new VELDAFEN.Projeto.ProjetoBL().obterProjetoBilhetador(idBilhetador);

                    // The alert list comes from the project linked to this idBilhetador, and every
                    // contact in it gets a quota email naming the user.
                    List<WELMERA.ALERTA> listaAlerta = new VELDAFEN.Mail.AlertaBL().obterListAlerta(10, projeto.PROJETO_ID);
                    VELDAFEN.Mail.MailBL Mail = new VELDAFEN.Mail.MailBL();
                    foreach (WELMERA.ALERTA ale in listaAlerta)
                    {
                        Mail.sendEmailAlertaCota(userName, "", ale.ALERTA_EMAIL);
                    }


                    if (debug)
                    {
                        EventLog.WriteEntry("LORNEVIKLogico", "Job foi cancelado! (Color)", EventLogEntryType.Warning);
                    }
                }







                // Here FilaVirtual is always false, since the one caller runs only in that mode,
                // so after a refusal the queue is always set offline and paused.
                if (!FilaVirtual)
                {
                    if (debug)
                    {
                        EventLog.WriteEntry("LORNEVIKLogico", "Pausando a fila", EventLogEntryType.Warning);
                    }
                    desabilitarFila(printerName);
                    PausarFila(printerName);
                }


            }
            return retornoImpressao;
        }
     
        /// <summary>
        /// Handles each new spooler job. In FilaVirtual mode, jobs on the PrinterVirtual queue can
        /// be quota-checked and are written to the Jobs folder, while jobs on other queues are only
        /// registered. Otherwise the job is paused and then either checked through VerificaUser or
        /// resumed. The finally block waits for printing and registers the page count.
        /// </summary>
        private void printerMonitor_JobAdded(object sender, PrintJobEventArgs e)
        {
            try
            {
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Adicionado Job de impressão", System.Diagnostics.EventLogEntryType.Information);

                // The handler pins the process to the same single processor as the constructor.
                Process.GetCurrentProcess().ProcessorAffinity = (IntPtr)2;
                PrinterMonitorComponent c = (PrinterMonitorComponent)sender;
                // The job, its printer name and its counters are read live from this event
                // argument throughout the handler.
                PrintJobEventArgs pje = (PrintJobEventArgs)e;
                string debugMsg = "";

                bool retornoRegra = true;
                int contadorInicialOkidata = 0;
                // Stays null when neither copy counter can be read; JobRegister passes it on as it
                // stands.
                int? ContadorCopiaInicial = null;

                //obtendo a porta da impressora colocando valor default para caso não achar na lista de impressora
                string printPort = c.PrinterInformation.PortName;
                string printQuality = "";

                // Matches the job's queue name exactly against the list built at startup; a match
                // supplies the port and print quality, and no match keeps the monitor's port and
                // an empty quality.
                Printers printer = lstPrinters.Where(p => p.Name == pje.PrintJob.PrinterName).FirstOrDefault();
                
                if (printer != null)
                {
                    printPort = printer.PortName;

                    if (!string.IsNullOrEmpty(printer.PrintQuality))
                        printQuality = printer.PrintQuality;
                }


                // Page count later passed to JobRegister; it stays 1 on any path that never counts
                // pages.
                int qtdecopias = 1;


                VELDAFEN.Bilhetador.SNMP.SNMPBL snmp = new VELDAFEN.Bilhetador.SNMP.SNMPBL();
                VELDAFEN.Bilhetador.SNMP.Fabricantes.OkiData okidata = new VELDAFEN.Bilhetador.SNMP.Fabricantes.OkiData();
                VELDAFEN.Bilhetador.SNMP.Fabricantes.Brother brother = new VELDAFEN.Bilhetador.SNMP.Fabricantes.Brother();
                try
                {
                    //Se não estiver ativado a fila virtual então passará direto
                    if (FilaVirtual)
                    {


                        if (debug)
                            EventLog.WriteEntry("LORNEVIKLogico", "Entrou na Fila virtual!", EventLogEntryType.Information);

                        try
                        {
                            // Reads the printer's page counter before the job prints; the finally
                            // block reads it again and uses the difference when it is larger than
                            // the spooler count.
                            if (snmp.ObterFabricante(printPort) == (int)VELDAFEN.Util.EnumeradoresGerais.Fabricante.OkiData)
                                contadorInicialOkidata = okidata.ObterContadorOkidata(printPort);
                            else
                                contadorInicialOkidata = snmp.ObterContador(printPort);
                        }
                        catch
                        { }

                        try
                        {
                            // A reading of 0 from the first reader is treated as no answer, and
                            // the second reader is tried.
                            ContadorCopiaInicial = okidata.ObterContadorCopia(printPort);
                            if (ContadorCopiaInicial == 0)
                                ContadorCopiaInicial = brother.ObterContadorCopia(printPort);
                        }
                        catch
                        { }





                        // Only jobs sent to the main virtual queue are quota-checked and written
                        // to the Jobs folder in this mode.
                        if (PrinterVirtual == pje.PrintJob.PrinterName)
                        {

                            if (debug)
                                EventLog.WriteEntry("LORNEVIKLogico", "Documento impresso na impressora padrão!", EventLogEntryType.Information);

                            if (cotaUser)
                            {

                                if (debug)
                                    EventLog.WriteEntry("LORNEVIKLogico", "Configurado Cota User!", EventLogEntryType.Information);


                                //Verificar a cota do usuario e registrar as informações


                                string mensagem = "";

                                //Aguarda o fim do spool do job
                                if (pje.PrintJob.Spooling)
                                {
                                    // Loops until the spooler reports that the job has finished
                                    // spooling, because page counts are not final before that.
                                    while (pje.PrintJob.Spooling)
                                    {
                                    }
                                }


                                //Qtde será atribuida atraves de algum contador
                                int auxiliar = 1;
                                // The page count is the largest of 1, TotalPages, PagesPrinted and
                                // LogicalPagesPerPhysicalPage; for example 3, 0 and 1 give 3.
                                if (pje.PrintJob.TotalPages > auxiliar)
                                {
                                    auxiliar = pje.PrintJob.TotalPages;
                                    debugMsg += "\nUtilizado: TotalPages" + "\n";
                                }
                                if (pje.PrintJob.PagesPrinted > auxiliar)
                                {
                                    auxiliar = pje.PrintJob.PagesPrinted;
                                    debugMsg += "\nUtilizado: PagesPrinted" + "\n";
                                }
                                if (pje.PrintJob.LogicalPagesPerPhysicalPage > auxiliar)
                                {
                                    auxiliar = pje.PrintJob.LogicalPagesPerPhysicalPage;
                                    debugMsg += "\nUtilizado: LogicalPagesPerPhysicalPage" + "\n";
                                }

                                int paginaTotal = auxiliar;
                                // The count is multiplied by the copies; 3 pages with 2 copies
                                // gives 6.
                                qtdecopias = paginaTotal * pje.PrintJob.Copies;



                                bool cota = VerificaCota(printPort, pje.PrintJob.UserName, pje.PrintJob.Document, pje.PrintJob.Color, qtdecopias, out mensagem);

                                if (!cota)
                                {
                                    // A refused job is deleted from the spooler; unlike
                                    // VerificaUser, no alert email is sent on this path.
                                    CancelPrintJob(pje.PrintJob.JobId);
                                }

                                // Set to false whether or not the quota passed, so the finally
                                // block neither waits for printing nor registers this job.
                                retornoRegra = false;
                            }

                            // After this log the job is written to the Jobs and IP folders, with
                            // the port as the IP argument, even when it was just cancelled.
                            if (debug)
                                EventLog.WriteEntry("LORNEVIKLogico", "Gerado XML na pasta jobs!", EventLogEntryType.Information);


                            //GeraXMLOrigem
                            gerarXMLimpressao(pje.PrintJob.JobId, pje.PrintJob.Document, pje.PrintJob.UserName, "", DateTime.Now, pje.PrintJob.TotalPages, pje.PrintJob.MachineName, printPort);
                        }
                        else
                        {

                            // Jobs on any other queue skip the quota check and are registered once
                            // printed.
                            if (debug)
                                EventLog.WriteEntry("LORNEVIKLogico", "Documento impressora em outra fila que não a padrão! " + pje.PrintJob.PrinterName, EventLogEntryType.Information);



                            //Caso a impressão seja do URedirect a Okidata vai efetuar o processo de obter o usuario original do job redirecionado
                            if (pje.PrintJob.UserName.ToUpper().Trim() == usuarioRobo.ToUpper().Trim())
                            {

                                // A job sent by the robot user takes the user found in the
                                // redirect files; if none is found within three minutes, the user
                                // name becomes empty.
                                string usuarioOriginal = ObterUsuarioOriginal(printPort, pje.PrintJob.Document);
                                pje.PrintJob.UserName = usuarioOriginal;

                                if (debug)
                                    EventLog.WriteEntry("LORNEVIKLogico", "Job enviado pelo robo, login recuparado: " + usuarioOriginal, EventLogEntryType.Information);
                            }

                            // Makes the finally block wait for printing and then register the job.
                            retornoRegra = true;
                        }
                    }
                    else
                    {

                        // In this mode each job is held paused so that it prints only after the
                        // decision below.
                        if (debug)
                            EventLog.WriteEntry("LORNEVIKLogico", "Não esta configurado para fila virtual! Jobs será pausado!", EventLogEntryType.Information);

                        //Pausar job para o mesmo aguardar o LORNEVIKDesktop reiniciar o job
                        try
                        {
                            // A failed pause is logged and the handler carries on; the quota check
                            // below still runs.
                            PausePrintJob(pje.PrintJob.PrinterName, pje.PrintJob.JobId);
                        }
                        catch (Exception ex)
                        {
                            EventLog.WriteEntry("LORNEVIKLogico", "Não foi possivel pausar o job: " + ex.Message, EventLogEntryType.Error);
                        }

                        //Se for okidata vai fazer essa gambiarra louca pra obter o contador da impressora pois por algum motivo ele ficar diferente do snmp (por algum motivo ele fica pelo menos 5 paginas a mais)
                        int fabricante = 0;
                        try
                        {
                            // The maker code is kept in fabricante because it later decides
                            // whether a device login is created.
                            fabricante = snmp.ObterFabricante(printPort);
                            if (fabricante == (int)VELDAFEN.Util.EnumeradoresGerais.Fabricante.OkiData)
                                contadorInicialOkidata = okidata.ObterContadorOkidata(printPort);
                            else
                                contadorInicialOkidata = snmp.ObterContador(printPort);
                        }
                        catch
                        { }

                        try
                        {
                            ContadorCopiaInicial = okidata.ObterContadorCopia(printPort);
                            if (ContadorCopiaInicial == 0)
                                ContadorCopiaInicial = brother.ObterContadorCopia(printPort);
                        }
                        catch
                        { }

                        // With cotaUser the job waits for the quota decision; without it the job
                        // is resumed right away.
                        if (cotaUser)
                        {

                            //Aguarda o fim do spool do job
                            if (pje.PrintJob.Spooling)
                            {
                                while (pje.PrintJob.Spooling)
                                {
                                }
                            }


                            //Qtde será atribuida atraves de algum contador
                            int auxiliar = 1;
                            if (pje.PrintJob.TotalPages > auxiliar)
                            {
                                auxiliar = pje.PrintJob.TotalPages;
                                debugMsg += "\nUtilizado: TotalPages" + "\n";
                            }
                            if (pje.PrintJob.PagesPrinted > auxiliar)
                            {
                                auxiliar = pje.PrintJob.PagesPrinted;
                                debugMsg += "\nUtilizado: PagesPrinted" + "\n";
                            }
                            if (pje.PrintJob.LogicalPagesPerPhysicalPage > auxiliar)
                            {
                                auxiliar = pje.PrintJob.LogicalPagesPerPhysicalPage;
                                debugMsg += "\nUtilizado: LogicalPagesPerPhysicalPage" + "\n";
                            }

                            int paginaTotal = auxiliar;
                            qtdecopias = paginaTotal * pje.PrintJob.Copies;



                            bool color = false;
                            // Only this one hard-coded queue name counts as color for the user
                            // quota; every other queue is checked against the mono limit.
                            if (pje.PrintJob.PrinterName == "Colorida ES8473 MFP(PCL6)")
                                color = true;

                            if (debug)
                                EventLog.WriteEntry("LORNEVIKLogico", "Verificando cota! User: " + pje.PrintJob.UserName + " - " + pje.PrintJob.PrinterName + " - Paginas:" + pje.PrintJob.TotalPages, EventLogEntryType.Information);


                            debugMsg += "Verificando cota do usuario: " + pje.PrintJob.UserName;
                            // The result decides registration. After an allowed job on a printer
                            // whose maker code matches OkiData, a login for the user is created on
                            // the device with a fixed password.
                            retornoRegra = VerificaUser(pje.PrintJob.UserName, pje.PrintJob.Document, pje.PrintJob.PrinterName, printPort, qtdecopias, pje.PrintJob.JobId, color, idBilhetador);

                            //cria login do usuario na okidata
                            if (fabricante == (int)VELDAFEN.Util.EnumeradoresGerais.Fabricante.OkiData & retornoRegra) criarloginOkidata(printPort, pje.PrintJob.UserName, "1234");

                           


                            // Debug text only; it is written to the event log in the finally block
                            // when debug is on.
                            debugMsg += "\nPrinted: " + pje.PrintJob.Printed;
                            debugMsg += "\nMachineName" + pje.PrintJob.MachineName;
                            debugMsg += "\nDocumento: " + pje.PrintJob.Printed;
                            debugMsg += "\nStatusDescription: " + pje.PrintJob.StatusDescription;
                            debugMsg += "\nDuplex: " + pje.PrintJob.Duplex;
                            debugMsg += "\nTotalPages: " + pje.PrintJob.TotalPages;
                            debugMsg += "\nPagesPrinted: " + pje.PrintJob.PagesPrinted;
                            debugMsg += "\nCopies: " + pje.PrintJob.Copies;
                            debugMsg += "\nLogicalPagesPerPhysicalPage: " + pje.PrintJob.LogicalPagesPerPhysicalPage;
                            debugMsg += "\nSpooling: " + pje.PrintJob.Spooling;
                            debugMsg += "\nPortName: " + printer.PortName;
                            debugMsg += "\nColor: " + printer.Color + "\n";

                        }
                        else
                        {
                            // Logged on every job in this mode, whether or not debug is on.
                            EventLog.WriteEntry("LORNEVIKLogico", "Sem cota!", EventLogEntryType.Information);

                            debugMsg = "Não esta configurado para cota!";
                            try
                            {
                                // Resumes the paused job straight away; a failure is logged and
                                // the job stays paused.
                                resumePrinterJob(pje.PrintJob.PrinterName, pje.PrintJob.JobId);
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry("LORNEVIKLogico", "Não foi possivel liberar o job: " + ex.Message, EventLogEntryType.Error);
                            }


                            debugMsg += "\nPrinted: " + pje.PrintJob.Printed;
                            debugMsg += "\nMachineName" + pje.PrintJob.MachineName;
                            debugMsg += "\nDocumento: " + pje.PrintJob.Printed;
                            debugMsg += "\nStatusDescription: " + pje.PrintJob.StatusDescription;
                            debugMsg += "\nDuplex: " + pje.PrintJob.Duplex;
                            debugMsg += "\nTotalPages: " + pje.PrintJob.TotalPages;
                            debugMsg += "\nPagesPrinted: " + pje.PrintJob.PagesPrinted;
                            debugMsg += "\nCopies: " + pje.PrintJob.Copies;
                            debugMsg += "\nLogicalPagesPerPhysicalPage: " + pje.PrintJob.LogicalPagesPerPhysicalPage;
                            debugMsg += "\nSpooling: " + pje.PrintJob.Spooling + "\n";






                            // Without a quota the page count is still needed, because it is passed
                            // to JobRegister.
                            if (pje.PrintJob.Spooling)
                            {

                                while (pje.PrintJob.Spooling)
                                {
                                    //Segura a informação até terminar de ler o job.
                                }

                                // When spooling ends with no page total yet, the handler waits two
                                // seconds before reading the counts.
                                if (pje.PrintJob.TotalPages == 0)
                                    this.Wait(2);


                                //Qtde será atribuida atraves de algum contador
                                int auxiliar1 = 1;
                                if (pje.PrintJob.TotalPages > auxiliar1)
                                {
                                    auxiliar1 = pje.PrintJob.TotalPages;
                                    debugMsg += "\nUtilizado: TotalPages" + "\n";
                                }
                                if (pje.PrintJob.PagesPrinted > auxiliar1)
                                {
                                    auxiliar1 = pje.PrintJob.PagesPrinted;
                                    debugMsg += "\nUtilizado: PagesPrinted" + "\n";
                                }
                                if (pje.PrintJob.LogicalPagesPerPhysicalPage > auxiliar1)
                                {
                                    auxiliar1 = pje.PrintJob.LogicalPagesPerPhysicalPage;
                                    debugMsg += "\nUtilizado: LogicalPagesPerPhysicalPage" + "\n";
                                }

                                int paginaTotal1 = auxiliar1;
                                qtdecopias = paginaTotal1 * pje.PrintJob.Copies;
                            }
                            else
                            {
                                // Same largest-value rule as the other branches, used when the job
                                // had already finished spooling.
                                int auxiliar2 = 1;
                                if (pje.PrintJob.TotalPages > auxiliar2)
                                    auxiliar2 = pje.PrintJob.TotalPages;
                                if (pje.PrintJob.PagesPrinted > auxiliar2)
                                    auxiliar2 = pje.PrintJob.PagesPrinted;
                                if (pje.PrintJob.LogicalPagesPerPhysicalPage > auxiliar2)
                                    auxiliar2 = pje.PrintJob.LogicalPagesPerPhysicalPage;

                                int paginaTotal2 = auxiliar2;
                                qtdecopias = paginaTotal2 * pje.PrintJob.Copies;
                            }
                        }
                    }
                    // Records in the debug text whether the job was allowed.
                    debugMsg += "\nImprimiu: " + retornoRegra + "\n";
                }
                catch (Exception ex)
                {
                    // An error in the decision steps is logged, and the finally block still waits
                    // and may register with the values gathered so far.
                    EventLog.WriteEntry("LORNEVIKLogico", "Erro Jobadd \n- Message:" + ex.Message + " \n- StackTrace:" + ex.StackTrace, EventLogEntryType.Error);
                }
                finally
                {
                    // A job deleted before it prints never reaches the printed state.
                    while (!pje.PrintJob.Printed)
                    {
                        // Loops until the spooler marks the job printed, leaving early for a
                        // refused or deleted job; a job that stays unprinted holds this thread
                        // here.
                        if (!retornoRegra || pje.PrintJob.Deleted)
                        {
                            break;
                        }
                    }

                    // Gives the printer three seconds to update its page counter before the final
                    // reading.
                    Wait(3);

                    int contadorFinal = 0;
                    try
                    {
                        if (snmp.ObterFabricante(printPort) == (int)VELDAFEN.Util.EnumeradoresGerais.Fabricante.OkiData)
                            contadorInicialOkidata = okidata.ObterContadorOkidata(printPort);
                        else
                            contadorFinal = snmp.ObterContador(printPort);

                    }
                    catch
                    { }


                    // Printed pages by counter difference; for example an initial 1000 and a final
                    // 1006 give 6.
                    int qtdeFinal = contadorFinal - contadorInicialOkidata;

                    // The larger of the spooler count and the counter difference is recorded; with
                    // 4 counted pages and a difference of 6, 6 is registered.
                    if (qtdecopias < qtdeFinal)
                        qtdecopias = qtdeFinal;


                    if (debug)
                    {
                        debugMsg += "\n";
                        debugMsg += "\nContador Inicial: " + contadorInicialOkidata;
                        debugMsg += "\nContador Final: " + contadorFinal;
                        debugMsg += "\nqtdeFinal: " + qtdecopias;
                        EventLog.WriteEntry("LORNEVIKLogico", debugMsg, EventLogEntryType.Information);
                    }


                    if (retornoRegra)
                    {
                        //Faz o registro do envio para o banco
                        if (debug)
                            EventLog.WriteEntry("LORNEVIKLogico", "Acionando JobRegister!", EventLogEntryType.Information);

                        // The counter value and copy counter read before printing are stored along
                        // with the page count.
                        JobRegister(pje.PrintJob, c.PrinterInformation, printPort, printQuality, qtdecopias , contadorInicialOkidata, ContadorCopiaInicial);
                    }
                }





                // Forces a collection after each job, on both the success and the logged-error
                // path.
                GC.Collect();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKLogico", "Erro Jobadd \n- Message:" + ex.Message + " \n- StackTrace:" + ex.StackTrace, EventLogEntryType.Error);
            }
        }




        /// <summary>
        /// Adds every queue the local print server lists to the monitor and builds the name-to-port
        /// list used by the job-added handler.
        /// </summary>
        private void iniciarConfiguracaoImpressoras()
        {
            try
            {
                // Assigned before anything else that can fail, so the job-added handler always
                // finds a list, even an empty one.
                lstPrinters = new List<Printers>();

                PrintServer ps = new PrintServer();

                //colocando numa stringBuilder todas impressoras com monitoramento habilitado para fins de log
                StringBuilder AuxiliarImpressoras = new StringBuilder();
                AuxiliarImpressoras.Append("Iniciando monitoramento das seguintes impressoras: \n");
                foreach (PrinterInformation pInf in ps.Printers)
                {
                    try
                    {

                        AuxiliarImpressoras.Append(pInf.PrinterName + "\n");
                        // Must succeed before the printer is added to lstPrinters; if it throws,
                        // the queue is neither watched nor listed.
                        printerMonitor.AddPrinter(pInf.PrinterName);


                        Printers impressora = new Printers();
                        impressora.HostName = pInf.PrinterName;
                        impressora.Name = pInf.PrinterName;
                        impressora.PortName = pInf.PortName;
                        // Duplex is set to true for every printer regardless of the queue's
                        // settings.
                        impressora.Duplex = true;
                        impressora.Color = pInf.Colour;
                        // Stored as text; the job-added handler passes it to JobRegister as the
                        // print quality when it is not empty.
                        impressora.PrintQuality = pInf.PrintQuality.ToString();
                        string location = pInf.Location;


                        lstPrinters.Add(impressora);
                    }
                    catch(Exception ex)
                    {
                        // A printer that cannot be read is logged and skipped, and the rest are
                        // still added.
                        System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Erro ao ler impressoras: " + ex.Message);
                    }



                }



                if (debug)
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", AuxiliarImpressoras.ToString());
            }
            catch
            {
                //se falhar nao faz nada pq nao é essencial.
            }
        }

        /// <summary>
        /// Finds the real user of a job resent by the robot user. It searches the redirect folder's
        /// XML files for the same document name submitted in the last three minutes and returns the
        /// first match, or an empty string.
        /// </summary>
        private string ObterUsuarioOriginal(string portName, string document)
        {
            string retorno = string.Empty;



            try
            {
                // Reads the folder from appSettings again rather than using the caminhoRedir
                // field.
                string pathRedirecionado = System.Configuration.ConfigurationManager.AppSettings["caminhoRedir"];
                DirectoryInfo directory = new DirectoryInfo(pathRedirecionado);

                // Only files directly in the folder whose names start with the port are read; port
                // PORT1 gives the mask PORT1*.xml.
                FileInfo[] files = directory.GetFiles(portName + "*.xml", SearchOption.TopDirectoryOnly);

                if (debug)
                    EventLog.WriteEntry("LORNEVIKLogico", "Obtendo o usuario do documento: " + document + " porname: " + portName + "\nEncontrato " + files.Count().ToString() + " arquivos!");

                foreach (FileInfo fi in files)
                {

                    try
                    {

                        XDocument xml = null;
                        // The files are decoded as ISO-8859-1, so text written in that encoding
                        // keeps its accented characters.
                        using (StreamReader reader = new StreamReader(fi.FullName, System.Text.Encoding.GetEncoding("ISO-8859-1")))
                        {
                            xml = XDocument.Load(reader);

                            var xJobs = from c in xml.Descendants("JobRedirecionado") select c;

                            foreach (XElement xe in xJobs)
                            {
                                DateTime dtimp = Convert.ToDateTime(xe.Element("dt").Value);
                                // Entries older than three minutes are skipped; an entry from two
                                // minutes ago is checked, while one from four minutes ago is not.
                                DateTime dtaux = DateTime.Now.AddMinutes(-3);

                               
                                if (dtimp > dtaux)
                                {
                                    string docfile = xe.Element("Document").Value;
                                    if (debug)
                                        EventLog.WriteEntry("LORNEVIKLogico", "docfile:" + docfile + " - document:" + document);

                                    // Document names are compared without regard to case.
                                    if (docfile.ToUpper() == document.ToUpper())
                                    {


                                        int idImpressao = Convert.ToInt32(xe.Element("IDOriginal").Value);


                                        retorno = xe.Element("user").Value;

                                        // Returns at the first match, so when several recent
                                        // entries carry the same document name the first one found
                                        // wins.
                                        return retorno;





                                    }
                                }

                                if (debug)
                                    EventLog.WriteEntry("LORNEVIKLogico", "dtimp:" + dtimp + " - dtaux:" + dtaux);
                            }
                        }




                    }
                    catch
                    {


                    }
                }



                // Reached when no file held a match; a file that fails to parse is skipped by the
                // empty catch above.
                return "";
            }
            catch
            {
                return "";
            }






        }

        /// <summary>
        /// Deletes the first spooler job, on any queue, whose id equals printJobID. It returns true
        /// only when one was found and deleted, and false when none matched or WMI failed.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public bool CancelPrintJob(Int32 printJobID)
        {

            

            bool isFound = false;

            if (debug)
                EventLog.WriteEntry("LORNEVIKLogico", "Cancelando job: " + printJobID.ToString(), EventLogEntryType.Information);

            try
            {

                string WMIPrintJob = "SELECT * FROM Win32_PrintJob";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIPrintJob);
                ManagementObjectCollection queryCollection = searcher.Get();

                foreach (ManagementObject printjob in queryCollection)
                {
                    string name = printjob.Properties["Name"].Value.ToString();
                    // The WMI job name is the queue name and the job id separated by a comma, so
                    // the part after the comma is the id.
                    int jobId = Convert.ToInt32(name.Split(Convert.ToChar(","))[1]);


                    // Only the id is compared, not the queue name, so the search stops at the
                    // first queue holding a job with this id.
                    if (jobId == printJobID)
                    {
                        printjob.Delete();
                        isFound = true;
                        break;
                    }
                }

                return isFound;

            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKLogico", "Não foi possivel cancelar o job: " + ex.Message, EventLogEntryType.Error);
                return false;
            }
        }

       

        /// <summary>
        /// Resumes through WMI every job matching both the queue name, compared without case, and
        /// the job id. Exceptions are not caught here and reach the caller.
        /// </summary>
        private void resumePrinterJob(string printerName, int printJobID)
        {
            #region Obtendo o Jobs e resumindo-o

            string WMIPrintJob = "SELECT * FROM Win32_PrintJob";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIPrintJob);
            ManagementObjectCollection queryCollection = searcher.Get();

            foreach (ManagementObject printjob in queryCollection)
            {
                string name = printjob.Properties["Name"].Value.ToString();
                string PrinterQueue = name.Split(Convert.ToChar(","))[0];
                int jobId = Convert.ToInt32(name.Split(Convert.ToChar(","))[1]);
                string document = printjob.Properties["Document"].Value.ToString();

                if (String.Compare(PrinterQueue, printerName, true) == 0)
                {
                    if (jobId == printJobID)
                    {
                        printjob.InvokeMethod("Resume", null);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// For each spooler job submitted more than five minutes ago, deletes it when its status
        /// reads PRINTED, and otherwise opens its queue and resumes it.
        /// </summary>
        private void ReiniciaJobAtrasado()
        {
            try
            {
                string nomeImpressora = "";

                try
                {
                    string WMIPrintJob = "SELECT * FROM Win32_PrintJob ";

                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIPrintJob);
                    ManagementObjectCollection queryCollection = searcher.Get();


                    if (queryCollection.Count > 0)
                    {
                        foreach (ManagementObject printjob in queryCollection)
                        {
                            try
                            {
                                nomeImpressora = printjob.Properties["Name"].Value.ToString();
                                string tempoImpressao = string.Empty;
                                tempoImpressao = printjob.Properties["TimeSubmitted"].Value.ToString();

                                DateTime dtImpressao;
                                try
                                {
                                    // Uses the same fourteen-character date cut as timer1_Elapsed.
                                    dtImpressao = Convert.ToDateTime(tempoImpressao.Substring(0, 4) + "-" + tempoImpressao.Substring(4, 2) + "-" + tempoImpressao.Substring(6, 2) + " " + tempoImpressao.Substring(8, 2) + ":" + tempoImpressao.Substring(10, 2) + ":" + tempoImpressao.Substring(12, 2));
                                }
                                catch
                                {
                                    // An unreadable time counts as now, so that job is not treated
                                    // as late.
                                    dtImpressao = DateTime.Now;
                                }
                                // The cutoff is five minutes: a job submitted six minutes ago is
                                // handled, one submitted four minutes ago is left alone.
                                if (dtImpressao < DateTime.Now.AddMinutes(-5))
                                {
                   

                                    string status = (string)printjob["JobStatus"];
                                    // Status is compared after trimming and upper-casing; a null
                                    // status throws and the job is skipped by the empty catch.
                                    if (status.ToUpper().Trim() == "PRINTED")
                                        printjob.Delete();
                                    else
                                    {
                                        string name = printjob.Properties["Name"].Value.ToString();
                                        string PrinterQueue = name.Split(Convert.ToChar(","))[0];

                                        // The queue is resumed and its status cleared before the
                                        // job is resumed, since a job cannot print from a paused
                                        // or offline queue.
                                        ReiniciarFila(PrinterQueue);
                                        habilitarFila(PrinterQueue);

                                        int jobIdAux = Convert.ToInt32(name.Split(Convert.ToChar(","))[1]);
                                        string docuemntAux = printjob.Properties["Document"].Value.ToString();

                                        printjob.InvokeMethod("Resume", null);

                                        if (debug)
                                            EventLog.WriteEntry("LORNEVIKLogico", "Imprimindo job atrasado!", EventLogEntryType.Information);
                                    }

                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                catch (Exception)
                {

                }

                GC.Collect();
            }
            catch
            { }
        }

        /// <summary>
        /// Pauses the first job matching both the id and the queue name, compared without case, and
        /// returns whether one was paused; WMI errors reach the caller.
        /// </summary>
        public static bool PausePrintJob(string printerName, int printJobID)
        {
            #region Obtendo o Jobs e pausando-o

            bool retorno = false;


            // The WQL query is already filtered by job id, so the loop only has to check the queue
            // name.
            string WMIPrintJob = "SELECT * FROM Win32_PrintJob where JobId = "+ printJobID;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIPrintJob);
            ManagementObjectCollection queryCollection = searcher.Get();

            foreach (ManagementObject printjob in queryCollection)
            {
                string name = printjob.Properties["Name"].Value.ToString();
                string PrinterQueue = name.Split(Convert.ToChar(","))[0];
                int jobId = Convert.ToInt32(name.Split(Convert.ToChar(","))[1]);
                string document = printjob.Properties["Document"].Value.ToString();

                if (String.Compare(PrinterQueue, printerName, true) == 0)
                {
                    if (jobId == printJobID)
                    {
                        printjob.InvokeMethod("Pause", null);
                        retorno = true;
                        break;
                    }
                }
            }
            return retorno;
            #endregion
        }

        #region "Métodos Okidata"


        /// <summary>
        /// Creates a login for the user on the device at the given address through OkidataBL; an
        /// error is logged and returns false.
        /// </summary>
        bool criarloginOkidata(string IP, string login, string senha)
        {

            try
            {
                if (debug)
                    EventLog.WriteEntry("LORNEVIKLogicoOki", "Criando login " + login + " da impressora " + IP);


                VELDAFEN.Impressora.OkidataBL bl = new VELDAFEN.Impressora.OkidataBL();
                return bl.CriarLogin(IP, login, senha);

            }
            catch (Exception ex)
            {


                EventLog.WriteEntry("LORNEVIKLogicoOki", ex.Message, EventLogEntryType.Error);

                return false;
            }
        }

        /// <summary>
        /// Removes the user's device login through OkidataBL; an error is logged and returns false,
        /// so the quota refusal still goes ahead.
        /// </summary>
        bool apagarLoginOkidata(string IP, string login)
        {
            try
            {
                if (debug)
                    EventLog.WriteEntry("LORNEVIKLogicoOki", "Apagando login " + login + " da impressora " + IP);

                VELDAFEN.Impressora.OkidataBL bl = new VELDAFEN.Impressora.OkidataBL();
                return bl.apagarLogin(IP, login);

            }
            catch (Exception ex)
            {


                EventLog.WriteEntry("LORNEVIKLogicoOki", ex.Message, EventLogEntryType.Error);

                return false;
            }
        }


        #endregion

        #region Métodos responsáveis por controlar a fila
        /// <summary>
        /// Sets the queue's status to offline. Failures to open, change or close the queue are
        /// swallowed, so callers get no signal that the step failed.
        /// </summary>
        private void desabilitarFila(string nomeimpressora)
        {
            try
            {
                int hPrinter = CSOpenPrinter(nomeimpressora);
                CSDisablePrinter(hPrinter);
                CSClosePrinter(hPrinter);
            }
            catch { }

        }

        /// <summary>
        /// Clears the queue's status back to zero, undoing desabilitarFila; errors are swallowed
        /// like the other queue helpers.
        /// </summary>
        private void habilitarFila(string nomeImpressora)
        {
            try
            {
                int hPrinter = CSOpenPrinter(nomeImpressora);
                CSEnablePrinter(hPrinter);
                CSClosePrinter(hPrinter);

            }
            catch { }
        }

        /// <summary>
        /// Pauses the whole queue, so new jobs wait in the spooler until it is resumed.
        /// </summary>
        private void PausarFila(string nomeImpressora)
        {
            try
            {
                int hPrinter = CSOpenPrinter(nomeImpressora);
                CSPausePrinter(hPrinter);
                CSClosePrinter(hPrinter);
            }
            catch { }
        }

        /// <summary>
        /// Resumes a paused queue; VerificaUser and ReiniciaJobAtrasado call it before clearing the
        /// offline status.
        /// </summary>
        private void ReiniciarFila(string nomeImpressora)
        {
            try
            {
                //Open the printer.
                int hPrinter = CSOpenPrinter(nomeImpressora);
                CSResumePrinter(hPrinter);
                CSClosePrinter(hPrinter);
            }
            catch {
            }
        }


        /// <summary>
        /// Interactive console walkthrough that disables, enables, pauses and resumes one queue,
        /// waiting for Enter after each step; only ApplicationException is caught.
        /// </summary>
        private void consultarImpressoras(string nomeImpressora)
        {

            try
            {
                //Open the printer.
                int hPrinter = CSOpenPrinter(nomeImpressora);


                CSDisablePrinter(hPrinter);
                Console.WriteLine("The printer is disabled");
                Console.ReadLine();
                CSEnablePrinter(hPrinter);
                Console.WriteLine("The printer is enabled");
                Console.ReadLine();
                CSPausePrinter(hPrinter);
                Console.WriteLine("The printer is paused");
                Console.ReadLine();
                CSResumePrinter(hPrinter);
                Console.WriteLine("The printer is resumed");
                Console.ReadLine();

                //Close the printer.
                CSClosePrinter(hPrinter);
            }
            catch (ApplicationException e)
            {
                Console.WriteLine("Exception: {0}", e.Message);
            }
        }



        /// <summary>
        /// Opens the queue with administer access and returns its handle, or throws
        /// ApplicationException carrying the Win32 error code.
        /// </summary>
        private static int CSOpenPrinter(string printerName)
        {
            bool retCode;
            int hPrinter;
            PRINTER_DEFAULTS defaultUserPrintersDataType;

            defaultUserPrintersDataType.pDatatype = IntPtr.Zero;
            defaultUserPrintersDataType.pDevMode = IntPtr.Zero;
            defaultUserPrintersDataType.DesiredAccess = PRINTER_ACCESS_ADMINISTER;

            // Access rights are passed through PRINTER_DEFAULTS, with no data type and no device
            // mode.
            retCode = OpenPrinter(printerName, out hPrinter, ref defaultUserPrintersDataType);
            if (!retCode)
            {
                throw new ApplicationException("Cannot open printer '" + printerName + "' " + Marshal.GetLastWin32Error());
            }
            return hPrinter;
        }

        /// <summary>
        /// Every handle from CSOpenPrinter should end here; a failed close throws with the Win32
        /// error code.
        /// </summary>
        private static void CSClosePrinter(int hPrinter)
        {
            if (!ClosePrinter(hPrinter))
            {
                throw new ApplicationException("Cannot close printer " + Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Level 0 with a null printer structure means the command alone pauses the queue.
        /// </summary>
        private static void CSPausePrinter(int hPrinter)
        {
            if (!SetPrinter(hPrinter, 0, IntPtr.Zero, PRINTER_CONTROL_PAUSE))
            {
                throw new ApplicationException("Cannot pause printer " + Marshal.GetLastWin32Error());
            }
        }

        private static void CSResumePrinter(int hPrinter)
        {
            if (!SetPrinter(hPrinter, 0, IntPtr.Zero, PRINTER_CONTROL_RESUME))
            {
                throw new ApplicationException("Cannot resume printer " + Marshal.GetLastWin32Error());
            }
        }

        private static void CSDisablePrinter(int hPrinter)
        {
            // Sets the offline status through the status command; CSEnablePrinter later sets the
            // status to zero.
            if (!SetPrinter(hPrinter, 0, new IntPtr(PRINTER_STATUS_OFFLINE), PRINTER_CONTROL_SET_STATUS))
            {
                throw new ApplicationException("Cannot disable printer " + Marshal.GetLastWin32Error());
            }
        }

        private static void CSEnablePrinter(int hPrinter)
        {
            // A zero status value clears the offline state set by CSDisablePrinter.
            if (!SetPrinter(hPrinter, 0, IntPtr.Zero, PRINTER_CONTROL_SET_STATUS))
            {
                throw new ApplicationException("Cannot enable printer " + Marshal.GetLastWin32Error());
            }
        }

        #endregion

        #region Metodos auxiliares internos do .Net
        /// <summary>
        /// Disposes the container, and with it the printer monitor created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Names the service, creates the monitor inside the container and connects its JobAdded
        /// event; the constructor calls it before adding any printer.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "LORNEVIKLogico";
            this.printerMonitor = new PrinterMonitorComponent(this.components);
            this.printerMonitor.JobAdded += new PrinterMonitorComponent.PrintJobEventHandler(printerMonitor_JobAdded);

        }


        #endregion

        /// <summary>
        /// Sequential layout matches the field order of the native PRINTER_DEFAULTS structure
        /// passed by reference to OpenPrinter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public uint DesiredAccess;
        }


    }
}
