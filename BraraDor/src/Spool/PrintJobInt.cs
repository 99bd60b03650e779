/*
 * Holds one print job record: colour flag, document, printer name, user, pages printed and total
 * pages, paper size and submission time. It also holds port and host, quality, duplex, origin IP,
 * machine name and two optional counters. The positional constructor sets sixteen of these.
 * PrintJobId, Copies, StatusDescription, Submitted, PortName and Finalizado keep their defaults
 * until assigned.
 */
using System;

namespace BraraDor.Spool
{
    public partial class PrintJobInt
    {
        public int PrintJobId { get; set; }
        public bool Color { get; set; }
        public string Document { get; set; }
        public string printName { get; set; }
        public string User { get; set; }
        public int PagesPrinted { get; set; }
        public int TotalPages { get; set; }
        public string PaperSize { get; set; }
        public DateTime TimeSubmitted { get; set; }
        /// <summary>
        /// PrintPort and PortName are separate properties. The constructor fills PrintPort and
        /// leaves PortName null, so code reading the port gets different results depending on which
        /// one it uses.
        /// </summary>
        public string PrintPort { get; set; }
        public string PrintHostName { get; set; }
        public string PrintQuality { get; set; }
        public bool? Duplex { get; set; }
        public string IP { get; set; }
        public string MachineName { get; set; }
        public int Copies { get; set; }
        public string StatusDescription { get; set; }
        public string Submitted { get; set; }
        public string PortName { get; set; }
        public bool? Finalizado { get; set; }
        /// <summary>
        /// Contador and ContadorCopia are nullable, so a job built without counter data holds null
        /// rather than zero.
        /// </summary>
        public int? Contador { get; set; }
        public int? ContadorCopia { get; set; }
        public PrintJobInt(bool _Color, string _Document, string _printName, string _User, int _PagesPrinted, int _TotalPages, string _PaperSize, DateTime _TimeSubmitted, string _PrintPort, string _PrintHostName, string _PrintQuality, bool? _Duplex, string _IP, string _MachineName, int? _Contador, int? _ContadorCopia)
        {
            Color = _Color;
            Document = _Document;
            printName = _printName;

            PrintPort = _PrintPort;
            User = _User;
            PagesPrinted = _PagesPrinted;
            PaperSize = _PaperSize;
            TimeSubmitted = _TimeSubmitted;
            TotalPages = _TotalPages;
            PrintQuality = _PrintQuality;
            Duplex = _Duplex;
            IP = _IP;
            MachineName = _MachineName;
            PrintHostName = _PrintHostName;
            Contador = _Contador;
            ContadorCopia = _ContadorCopia;
        }

        public PrintJobInt()
        {
        }
    }
}
