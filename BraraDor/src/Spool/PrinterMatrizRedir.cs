/*
 * Holds one printer description with name, port, host, device id, quality, a destination name and
 * optional duplex and colour flags. The four-argument constructor sets name, port, quality and
 * duplex. HostName, DeviceId, NameDetino and Color stay null until assigned.
 */
namespace BraraDor.Spool
{
    public partial class PrinterMatrizRedir
    {
        public string Name { get; set; }
        public string PortName { get; set; }
        public string HostName { get; set; }
        public string DeviceId { get; set; }
        public string PrintQuality { get; set; }
        public string NameDetino { get; set; }
        public bool? Duplex { get; set; }
        public bool? Color { get; set; }
        public PrinterMatrizRedir(string _Name, string _PortName, string _PrintQuality, bool? _Duplex)
        {
            Name = _Name;
            PortName = _PortName;
            PrintQuality = _PrintQuality;
            Duplex = _Duplex;
        }

        public PrinterMatrizRedir()
        {
        }
    }
}
