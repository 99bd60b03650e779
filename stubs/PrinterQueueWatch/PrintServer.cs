// Stand-in for PrinterQueueWatch: the print server, whose printers are the folders of the spool folder.
using System.Collections.Generic;
using System.IO;

namespace PrinterQueueWatch
{
    public class PrintServer
    {
        /// <summary>One PrinterInformation per folder of the spool folder, by folder name; none when the folder is not set or absent.</summary>
        public List<PrinterInformation> Printers
        {
            get
            {
                var lista = new List<PrinterInformation>();
                string pasta = Arquivo.PastaSpool();
                if (pasta == null || !Directory.Exists(pasta))
                    return lista;
                string[] pastas = Directory.GetDirectories(pasta);
                System.Array.Sort(pastas, System.StringComparer.Ordinal);
                foreach (string p in pastas)
                    lista.Add(new PrinterInformation(Path.GetFileName(p)));
                return lista;
            }
        }
    }
}
