/*
 * Acts as the executable's entry point. In an interactive session it installs or removes the
 * service through the installer classes in its own assembly. When started by the service control
 * manager, it hands a LORNEVIKFisico instance to ServiceBase.Run, which blocks until the service
 * stops.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Xml.Serialization;
using System.Configuration.Install;
using System.Reflection;

namespace LORNEVIKFisico
{
    static class Program
    {   
        static void Main(string[] args)
        {
            try
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
			    { 
				    new LORNEVIKFisico() 
			    };
                if (Environment.UserInteractive)
                {
                    // The arguments are joined with no separator, so only a lone --install or
                    // --uninstall matches. Any other input, including none, does nothing and the
                    // process exits.
                    switch (string.Concat(args))
                    {
                        case "--install":
                            // InstallHelper runs the RunInstaller classes of this assembly, here
                            // ProjectInstaller. The /u flag in the next case makes it uninstall
                            // instead.
                            ManagedInstallerClass.InstallHelper(new string[] { Assembly.GetExecutingAssembly().Location });
                            break;
                        case "--uninstall":
                            ManagedInstallerClass.InstallHelper(new string[] { "/u", Assembly.GetExecutingAssembly().Location });
                            break;
                    }
                }
                else
                {
                    ServiceBase.Run(ServicesToRun);
                }
            }
            catch (Exception ex)
            {
                // On a startup failure the error is logged under source "LORNEVIKLogico". The code
                // then waits about 15 seconds and tries once more to run the service. An exception
                // from that second attempt is not caught.
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKLogico", "Não foi possivel subir a aplicação: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
                DateTime c = DateTime.Now.AddSeconds(15);
                int number;
                while (c > DateTime.Now)
                    number = 1;

                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
			    { 
				    new LORNEVIKFisico() 
			    };
                ServiceBase.Run(ServicesToRun);

            }
        }
    }
}
