// Stand-in for the mail server: runs one SmtpStandIn on 127.0.0.1 until the process is stopped (kill -TERM).
using System;
using System.Threading;

namespace MailServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: mono MailServer.exe FOLDER [PORT]   (port 25 by default)");
                return 2;
            }
            int port = args.Length == 2 ? int.Parse(args[1]) : 25;
            new SmtpStandIn(port, args[0]).Start();
            Console.WriteLine("MailServer: SMTP on 127.0.0.1:" + port + ", saving each message in " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
