// Stand-in for PrinterQueueWatch: a print job, a key=value file (user, document, pages, copies, colour, duplex, machine) in its printer's folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace PrinterQueueWatch
{
    public class PrintJob
    {
        private readonly string arquivo;
        private Dictionary<string, string> valores;
        private DateTime lido;
        private string usuario;

        internal PrintJob(string printerName, string arquivo, int jobId)
        {
            this.arquivo = arquivo;
            PrinterName = printerName;
            JobId = jobId;
            Submitted = File.GetLastWriteTime(arquivo);
        }

        /// <summary>The file is read again whenever it has been written since the last read; a deleted job keeps its values.</summary>
        private Dictionary<string, string> Valores
        {
            get
            {
                DateTime escrito = File.GetLastWriteTimeUtc(arquivo);
                if (valores == null || (escrito != lido && !Deleted))
                {
                    valores = Arquivo.Ler(arquivo);
                    lido = escrito;
                }
                return valores;
            }
        }

        public int JobId { get; private set; }

        public string PrinterName { get; private set; }

        public DateTime Submitted { get; private set; }

        /// <summary>The "user" line of the file until it is set.</summary>
        public string UserName
        {
            get { return usuario ?? Arquivo.Texto(Valores, "user", ""); }
            set { usuario = value; }
        }

        public string Document { get { return Arquivo.Texto(Valores, "document", ""); } }

        public string MachineName { get { return Arquivo.Texto(Valores, "machine", ""); } }

        public bool Color { get { return Arquivo.Logico(Valores, "colour"); } }

        public bool Duplex { get { return Arquivo.Logico(Valores, "duplex"); } }

        public int TotalPages { get { return Arquivo.Inteiro(Valores, "pages", 0); } }

        public int Copies { get { return Arquivo.Inteiro(Valores, "copies", 1); } }

        /// <summary>Pages per sheet ("nup" line), 1 when absent.</summary>
        public int LogicalPagesPerPhysicalPage { get { return Arquivo.Inteiro(Valores, "nup", 1); } }

        /// <summary>The job is still spooling while its file was written less than a second ago.</summary>
        public bool Spooling { get { return DateTime.UtcNow - File.GetLastWriteTimeUtc(arquivo) < TimeSpan.FromSeconds(1); } }

        /// <summary>The job's file has been removed from its printer's folder.</summary>
        public bool Deleted { get { return !File.Exists(arquivo); } }

        /// <summary>There is no device behind the stand-in: a job is printed as soon as it has spooled, unless it was deleted.</summary>
        public bool Printed { get { return !Deleted && !Spooling; } }

        public int PagesPrinted { get { return Printed ? TotalPages : 0; } }

        public string StatusDescription { get { return Spooling ? "Spooling" : "Printed"; } }
    }
}
