// Stand-in for PrinterQueueWatch: a printer (a folder of the spool folder) described by its printer.ini (port, server, colour, quality, location).
using System;
using System.Collections.Generic;
using System.IO;

namespace PrinterQueueWatch
{
    public class PrinterInformation
    {
        private readonly Dictionary<string, string> descricao;

        internal string Pasta { get; private set; }

        /// <summary>Reads the printer folder of that name in the spool folder; a printer without folder or description has empty values.</summary>
        internal PrinterInformation(string printerName)
        {
            PrinterName = printerName;
            string spool = Arquivo.PastaSpool();
            Pasta = spool == null ? null : Path.Combine(spool, printerName);
            descricao = Arquivo.Ler(Pasta == null ? "" : Path.Combine(Pasta, Arquivo.Descricao));
        }

        public string PrinterName { get; private set; }

        public string PortName { get { return Arquivo.Texto(descricao, "port", ""); } }

        /// <summary>The local machine unless the description names another server.</summary>
        public string ServerName { get { return Arquivo.Texto(descricao, "server", Environment.MachineName); } }

        public bool Colour { get { return Arquivo.Logico(descricao, "colour"); } }

        public string PrintQuality { get { return Arquivo.Texto(descricao, "quality", ""); } }

        public string Location { get { return Arquivo.Texto(descricao, "location", ""); } }
    }
}
