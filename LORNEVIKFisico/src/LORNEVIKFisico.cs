/*
 * Runs a Windows service driven by two timers. One timer calls IniciarProcessamento with the
 * configured BilhetadorId and can forward the resulting log to a server. The other calls
 * AjustarParametros and, when MonitorarImpressora is set, starts one background scan thread for
 * each of 256 addresses built from this machine's address. Each handler stops its timer, runs its
 * work with exceptions written to the event log, then restarts the timer.
 */
using System;
using System.ServiceProcess;
using System.Timers;
using VELDAFEN;
using VELDAFEN.Bilhetador;
using System.Threading;
using VELDAFEN.Bilhetador.Monitorar;
using VELDAFEN.Bilhetador.SNMP;
using System.Configuration;
using System.Security.Permissions;
namespace LORNEVIKFisico
{
    public class LORNEVIKFisico : ServiceBase
    {
        /// <summary>
        /// Holds the scan threads, one slot for each last part from 0 to 255; each monitoring run
        /// replaces the array.
        /// </summary>
        Thread[] t1;
        #region Propriedades
        /// <summary>
        /// These properties read appSettings on every access, so edits to the config are picked up.
        /// A missing key gives 0 or false, and an unparsable value throws, which the timer handlers
        /// catch and log.
        /// </summary>
        private int BilhetadorId
        {
            get
            {
                return ConfigurationManager.AppSettings["BilhetadorId"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["BilhetadorId"]) : 0;
            }
        }
        private bool GerarLogDebug
        {
            get
            {
                return ConfigurationManager.AppSettings["GerarLogDebug"] != null ? Convert.ToBoolean(ConfigurationManager.AppSettings["GerarLogDebug"]) : false;
            }
        }
        private bool enviarLog
        {
            get
            {
                return ConfigurationManager.AppSettings["EnviarLog"] != null ? Convert.ToBoolean(ConfigurationManager.AppSettings["EnviarLog"]) : false;
            }
        }
        private bool MonitorarImpressora
        {
            get
            {
                return ConfigurationManager.AppSettings["MonitorarImpressora"] != null ? Convert.ToBoolean(ConfigurationManager.AppSettings["MonitorarImpressora"]) : false;
            }
        }
        #endregion

        System.Timers.Timer timer1 = new System.Timers.Timer();
        System.Timers.Timer timer2 = new System.Timers.Timer();
        private System.ComponentModel.IContainer components = null;
        public LORNEVIKFisico()
        {
            InitializeComponent();
            timer1.Start();
            timer2.Start();
        }

        protected override void OnStart(string[] args)
        {
            timer1.Elapsed += new System.Timers.ElapsedEventHandler(timer1_Elapsed);
            // Intervalo is in minutes: 5 gives 5 × 60 × 1000 = 300000 ms. With no key the interval
            // is 60000 ms, one minute.
            timer1.Interval = ConfigurationManager.AppSettings["Intervalo"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["Intervalo"]) * 60 * 1000 : 60000;
            timer1.Start();

            timer2.Elapsed += new System.Timers.ElapsedEventHandler(timer2_Elapsed);
            // IntervaloMonitor is in hours: 2 gives 7200000 ms. The default of 3600000 ms is one
            // hour.
            timer2.Interval = ConfigurationManager.AppSettings["IntervaloMonitor"] != null ? Convert.ToInt32(ConfigurationManager.AppSettings["IntervaloMonitor"]) * 60 * 60 * 1000 : 3600000;
            timer2.Start();
        }
        protected override void OnStop()
        {
        }

        private void timer1_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a long run from being overlapped by later ticks. Restarting at
            // the end makes the next wait count from when this run finished.
            timer1.Stop();
            try
            {
                if (GerarLogDebug)
                    EventLog.WriteEntry("Vai iniciar o processo em " + DateTime.Now.Hour.ToString());
                this.IniciarProcessamento(this.BilhetadorId);
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the timer restarts below either way, so one
                // failed run does not stop later ones.
                EventLog.WriteEntry(ex.Message);
            }
            timer1.Start();
        }
        private void timer2_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer2.Stop();
            try
            {
                this.AjustarParametros();
                if (MonitorarImpressora)
                    this.IniciarMonitoramento();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(ex.Message);
            }
            timer2.Start();
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private void IniciarMonitoramento()
        {
            if (GerarLogDebug)
                EventLog.WriteEntry("Iniciando monitoramento de impressoras!" + DateTime.Now.Hour.ToString());
            MonitoramentoBL blMonitoramento = new MonitoramentoBL();
            var ip = blMonitoramento.GetIPAddress();
            var ips = ip.Split('.');
            var ipNow = ips[0] + "." + ips[1];

            //varrendo a classe D
            SNMPBL blSnmp = new SNMPBL();
            t1 = new Thread[256];
            for (int i = 0; i < 256; i++)
            {
                try
                {
                    // IPNow is declared inside the loop, so each lambda captures its own value
                    // rather than one variable shared by every iteration.
                    string IPNow = ipNow + "." + i;
                    if (t1[i] == null || !t1[i].IsAlive)
                    {
                        this.t1[i] = new Thread(() => this.VarreClasseD(IPNow));
                        this.t1[i].IsBackground = true;
                        this.t1[i].Priority = ThreadPriority.Lowest;
                        this.t1[i].Start();
                    }
                }
                catch
                {
                }
            }
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        private void IniciarProcessamento(int idBilhetador)
        {
            string erro = string.Empty;
            string log = string.Empty;
            BilhetarBL blBilhetador = new BilhetarBL();
            // log and erro are filled by the call. Both go to the server only when EnviarLog is
            // set.
            blBilhetador.BilhetarImpressoras(idBilhetador, out log, out erro);
            if (GerarLogDebug)
                EventLog.WriteEntry("Resultado do Log!\n" + log);
            if (enviarLog)
            {
                string erroEnviarLog = string.Empty;
                // The erro text from BilhetarImpressoras is sent together with the log under the
                // label "Bilhetagem". A send failure comes back only through erroEnviarLog.
                blBilhetador.enviarLogServidor(log, erro, "Bilhetagem", out erroEnviarLog);
                if (!string.IsNullOrEmpty(erroEnviarLog))
                    EventLog.WriteEntry("Erro ao enviar LOG!" + erroEnviarLog);
            }
        }

        private void AjustarParametros()
        {
            MonitoramentoBL blMonitor = new MonitoramentoBL();
            blMonitor.AjustarParametros();
        }

        private void VarreClasseD(string IP)
        {
            string msgErro = string.Empty;
            MonitoramentoBL blMonitor = new MonitoramentoBL();
            blMonitor.VarreClasseD(IP, out msgErro);
            // Scan errors are logged only when debug logging is on; otherwise they are dropped.
            if (!string.IsNullOrEmpty(msgErro) && GerarLogDebug)
                EventLog.WriteEntry("Retorno monitoramento de impressoras!" + DateTime.Now.Hour.ToString() + ": \n" + msgErro);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This name must match the ServiceName that ProjectInstaller registers, or the service
        /// control manager cannot find the service.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "LORNEVIKFisico";
        }
    }
}
