/*
 * Registers the service to run as LocalSystem with automatic, delayed start. Before installing, a
 * dialog collects the portal address, bilhetador id, interval and proxy, and it may cancel. After
 * installing, those values go into the executable's appSettings. A bypass entry is added when a
 * proxy was given, and then the service is started. The dialog values are kept in private
 * properties of this installer instance, where the BeforeInstall and AfterInstall handlers share
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;
using System.Configuration;
namespace LORNEVIKFisico
{
    using VELDAFEN.Bilhetador;
    using System.Windows.Forms;
    using System.Net.Configuration;
    using System.Xml.Serialization;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        #region Propriedades
        /// <summary>
        /// Set from the dialog in serviceInstaller1_BeforeInstall and read after installing.
        /// cancelar is true when the dialog asked for a rollback.
        /// </summary>
        private string urlPortal { get; set; }
        private string Proxy { get; set; }
        private int idBilhetador { get; set; }
        private int intervalo { get; set; }
        private bool cancelar { get; set; }
        #endregion

        private IContainer components = null;

        public ProjectInstaller()
            : base()
        {
            this.InitializeComponent();
        }

        public override void Install(IDictionary savedState)
        {
            if (cancelar)
                Rollback(savedState);
            else
            base.Install(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        /// <summary>
        /// Commit runs after Install has raised BeforeInstall, so it sees the dialog's choice. A
        /// cancel then rolls back instead of committing.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            if (cancelar)
                Rollback(savedState);
            else
                base.Commit(savedState);
        }

        /// <summary>
        /// Runs after the service is registered. It stores the dialog values in the executable's
        /// config and then tries to start the service. A start failure is ignored so the install
        /// still succeeds. A cancelled dialog writes nothing.
        /// </summary>
        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            if (cancelar)
                return;
            UpdateAppSettings("Intervalo", intervalo.ToString());
            UpdateAppSettings("BilhetadorId", idBilhetador.ToString());
            UpdateAppSettings("Endereco", urlPortal);

            if (!string.IsNullOrEmpty(Proxy))
            {
                atualizarProxy();
            }

            try
            {
                ServiceController sc1 = new ServiceController(serviceInstaller1.ServiceName);
                sc1.Start();                
            }
            catch
            { }
        }
        /// <summary>
        /// Removing and then adding leaves one entry for the key whether or not it existed.
        /// RefreshSection makes later reads in this process see the new value.
        /// </summary>
        public static void UpdateAppSettings(String chave, String valor)
        {
            Configuration configFile = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
            configFile.AppSettings.Settings.Remove(chave);
            configFile.AppSettings.Settings.Add(chave, valor);

            configFile.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        private void serviceInstaller1_BeforeInstall(object sender, InstallEventArgs e)
        {                
            urlPortal = string.Empty;
            // ShowDialog blocks until the form closes, so installing needs an interactive session.
            Instalador frmInstalador = new Instalador();
            frmInstalador.ShowDialog();
            urlPortal = frmInstalador.URLPortal;
            cancelar = frmInstalador.rollback;
            idBilhetador = frmInstalador.idBilhetador;
            intervalo = frmInstalador.intervalo;
            Proxy = frmInstalador.Proxy;
        }


        private void atualizarProxy()
        {
            // Any failure here is swallowed. Since Save is the last step, a failure leaves the
            // file unchanged.
            try
            {
                // Recupera o arquivo de configuração.
                Configuration config = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Recupera a seção
                NetSectionGroup configuracaoNet = (NetSectionGroup)config.GetSectionGroup("system.net");
                // Modifica
                if (String.IsNullOrEmpty(Proxy))
                    configuracaoNet.DefaultProxy.Enabled = false;
                else
                {
                    if (urlPortal.ToUpper().Contains("HTTP"))
                        urlPortal += "/moabconector/moabconector.asmx";
                    else
                        urlPortal = "http://" + urlPortal + "/moabconector/moabconector.asmx";

                    configuracaoNet.DefaultProxy.Enabled = true;

                    BypassElementCollection BypassList = new BypassElementCollection();

                    configuracaoNet.DefaultProxy.BypassList.Add(new
                     System.Net.Configuration.BypassElement(urlPortal));
                }
                config.Save(ConfigurationSaveMode.Modified);
            }
            catch
            {}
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
        /// The install handlers are attached to this ProjectInstaller rather than to
        /// serviceInstaller1, so they run before and after both child installers.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.DelayedAutoStart = true;
            this.serviceInstaller1.Description = "Bilhetador Fisico das impressoras/multfuncionais ";
            this.serviceInstaller1.DisplayName = "LORNEVIKFisico";
            this.serviceInstaller1.ServiceName = "LORNEVIKFisico";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
            this.AfterInstall += new InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.BeforeInstall += new InstallEventHandler(this.serviceInstaller1_BeforeInstall);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }
    }
}
