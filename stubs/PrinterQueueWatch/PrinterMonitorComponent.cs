// Stand-in for PrinterQueueWatch: watches the folders of the added printers and raises JobAdded for each new job file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace PrinterQueueWatch
{
    public class PrinterMonitorComponent : Component
    {
        public delegate void PrintJobEventHandler(object sender, PrintJobEventArgs e);

        public event PrintJobEventHandler JobAdded;

        private readonly List<PrinterInformation> impressoras = new List<PrinterInformation>();
        private readonly HashSet<string> vistos = new HashSet<string>(StringComparer.Ordinal);
        private readonly object trava = new object();
        private Timer timer;
        private int proximoJobId = 1;

        public PrinterMonitorComponent(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>The printer of the job being raised (before any job, the last printer added).</summary>
        public PrinterInformation PrinterInformation { get; private set; }

        /// <summary>Watches the printer's folder; the job files already there are old jobs and are not raised.</summary>
        public void AddPrinter(string printerName)
        {
            var impressora = new PrinterInformation(printerName);
            if (impressora.Pasta == null || !Directory.Exists(impressora.Pasta))
                throw new ArgumentException("Printer not found: " + printerName);
            lock (trava)
            {
                foreach (string job in Directory.GetFiles(impressora.Pasta, Arquivo.ExtensaoJob))
                    vistos.Add(job);
                impressoras.Add(impressora);
                PrinterInformation = impressora;
            }
            if (timer == null)
                timer = new Timer(Verificar, null, 500, 500);
        }

        /// <summary>One pass at a time: each new job file is raised in turn, oldest first.</summary>
        private void Verificar(object estado)
        {
            if (!Monitor.TryEnter(trava))
                return;
            try
            {
                foreach (PrinterInformation impressora in impressoras)
                {
                    if (!Directory.Exists(impressora.Pasta))
                        continue;
                    var novos = new List<string>();
                    foreach (string job in Directory.GetFiles(impressora.Pasta, Arquivo.ExtensaoJob))
                        if (vistos.Add(job))
                            novos.Add(job);
                    novos.Sort((a, b) => File.GetLastWriteTimeUtc(a).CompareTo(File.GetLastWriteTimeUtc(b)));
                    foreach (string job in novos)
                    {
                        PrinterInformation = impressora;
                        PrintJobEventHandler handler = JobAdded;
                        if (handler != null)
                            handler(this, new PrintJobEventArgs(new PrintJob(impressora.PrinterName, job, proximoJobId++)));
                    }
                }
            }
            finally
            {
                Monitor.Exit(trava);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            base.Dispose(disposing);
        }
    }
}
