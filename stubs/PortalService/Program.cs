// Stand-in for the portal's SOAP service: hosts it at http://127.0.0.1:PORT/moabconector/moabconector.asmx until the process is stopped (kill -TERM).
using System;
using System.Configuration;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using VELDAFEN.LORNEVIKConector;

namespace PortalService
{
    public static class Program
    {
        /// <summary>
        /// usage: mono PortalService.exe [PORT]   (port from the argument, else the "Porta" setting).
        /// Files sent by WriteBinarFile land in the "PastaArquivos" folder; LogBL writes the logs
        /// sent by EnviarLog under the working folder.
        /// </summary>
        public static int Main(string[] args)
        {
            string porta = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Porta"];
            int numero;
            if (!int.TryParse(porta, out numero))
            {
                Console.Error.WriteLine("usage: mono PortalService.exe [PORT]   (or the Porta setting)");
                return 2;
            }
            Uri endereco = new Uri("http://" + IPAddress.Loopback + ":" + numero + "/moabconector/moabconector.asmx");

            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            ServiceHost host = new ServiceHost(typeof(LORNEVIKConectorService), endereco);
            host.AddServiceEndpoint(typeof(ILORNEVIKConectorSoap), binding, "");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            Console.WriteLine("PortalService: serving " + endereco + ", files in " + LORNEVIKConectorService.PastaArquivos);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
