/*
 * Holds one printer description with name, port, host, device id, quality and optional duplex and
 * colour flags. The four-argument constructor leaves HostName, DeviceId and Color null.
 */
namespace BraraDor.Spool
{
    public partial class Printers
    {
        public string Name { get; set; }
        public string PortName { get; set; }
        public string HostName { get; set; }
        public string DeviceId { get; set; }
        public string PrintQuality { get; set; }
        public bool? Duplex { get; set; }
        public bool? Color { get; set; }
        public Printers(string _Name, string _PortName, string _PrintQuality, bool? _Duplex)
        {
            Name = _Name;
            PortName = _PortName;
            PrintQuality = _PrintQuality;
            Duplex = _Duplex;
        }

        public Printers()
        {
        }
    }
}
