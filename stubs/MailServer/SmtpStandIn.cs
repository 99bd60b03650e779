// Stand-in for the mail server: a minimal SMTP server on 127.0.0.1 that saves each message it accepts as a .eml file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MailServer
{
    /// <summary>
    /// Speaks the plain SMTP that System.Net.Mail.SmtpClient uses (EHLO/HELO, MAIL, RCPT, DATA, RSET,
    /// NOOP, QUIT; no TLS, no AUTH). Each message is written to the folder as it came in, with the
    /// dot-stuffing removed, before DATA is answered with 250, so the file exists when Send returns.
    /// </summary>
    public class SmtpStandIn
    {
        // Latin-1 maps every byte to one char and back, so the message bytes are kept as they came.
        private static readonly Encoding Bytes = Encoding.GetEncoding("ISO-8859-1");

        private readonly int port;
        private readonly string pasta;
        private TcpListener listener;
        private int contador;

        public SmtpStandIn(int port, string pasta)
        {
            this.port = port;
            this.pasta = Path.GetFullPath(pasta);
        }

        public void Start()
        {
            Directory.CreateDirectory(pasta);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(Aceitar) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Aceitar()
        {
            while (true)
            {
                TcpClient cliente;
                try
                {
                    cliente = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return; // Stop closed the listener
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
            }
        }

        private void Atender(TcpClient cliente)
        {
            using (cliente)
            {
                try
                {
                    NetworkStream stream = cliente.GetStream();
                    StreamReader leitor = new StreamReader(stream, Bytes);
                    StreamWriter escritor = new StreamWriter(stream, Bytes) { NewLine = "\r\n", AutoFlush = true };
                    escritor.WriteLine("220 127.0.0.1 SMTP stand-in");
                    string linha;
                    while ((linha = leitor.ReadLine()) != null)
                    {
                        string comando = (linha.Length >= 4 ? linha.Substring(0, 4) : linha).ToUpperInvariant();
                        if (comando == "EHLO")
                        {
                            escritor.WriteLine("250-127.0.0.1");
                            escritor.WriteLine("250 8BITMIME");
                        }
                        else if (comando == "HELO" || comando == "MAIL" || comando == "RCPT" || comando == "RSET" || comando == "NOOP")
                            escritor.WriteLine("250 OK");
                        else if (comando == "DATA")
                        {
                            escritor.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            StringBuilder mensagem = new StringBuilder();
                            while ((linha = leitor.ReadLine()) != null && linha != ".")
                                mensagem.Append(linha.StartsWith(".") ? linha.Substring(1) : linha).Append("\r\n");
                            if (linha == null)
                                return;
                            string arquivo = Path.Combine(pasta, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Interlocked.Increment(ref contador) + "_" + Guid.NewGuid().ToString("N") + ".eml");
                            File.WriteAllText(arquivo, mensagem.ToString(), Bytes);
                            escritor.WriteLine("250 OK saved " + Path.GetFileName(arquivo));
                        }
                        else if (comando == "QUIT")
                        {
                            escritor.WriteLine("221 Bye");
                            return;
                        }
                        else
                            escritor.WriteLine("502 Command not implemented");
                    }
                }
                catch (IOException)
                {
                    // the client went away
                }
            }
        }
    }
}
