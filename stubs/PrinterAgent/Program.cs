// Stand-in for a network printer: runs one Agent until the process is stopped (kill -TERM).
using System;
using System.Net;
using System.Threading;

namespace PrinterAgent
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: mono PrinterAgent.exe 127.0.0.x DATAFILE [PORT]   (port 161 by default)");
                return 2;
            }
            IPAddress ip;
            // Only a loopback address is accepted, unlike a real network printer, which answers
            // SNMP on its own network address.
            if (!IPAddress.TryParse(args[0], out ip) || !IPAddress.IsLoopback(ip))
            {
                Console.Error.WriteLine("PrinterAgent: " + args[0] + " is not a loopback address (127.0.0.0/8)");
                return 2;
            }
            int port = args.Length == 3 ? int.Parse(args[2]) : 161;
            var agent = new Agent(args[0], port, args[1]);
            agent.Start();
            Console.WriteLine("PrinterAgent: answering SNMP GET on " + args[0] + ":" + port + " from " + args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
