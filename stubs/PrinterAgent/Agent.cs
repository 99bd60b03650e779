// Stand-in for a network printer: an SNMP v1/v2c agent on a loopback address answering GetRequests from a data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SnmpSharpNet;

namespace PrinterAgent
{
    /// <summary>
    /// Data file: one variable a line, "OID TYPE VALUE" (TYPE: string, integer, counter, gauge; a string value
    /// is the rest of the line); blank lines and lines starting with # are skipped. The file is read at Start.
    /// Only GetRequest is answered; requests with another community or PDU type get no answer.
    /// </summary>
    public class Agent
    {
        private readonly IPAddress address;
        private readonly int port;
        private readonly string arquivo;
        private readonly string community;
        private Dictionary<string, AsnType> valores;
        private Socket socket;
        private Thread thread;

        public Agent(string ip, int port, string arquivo, string community = "public")
        {
            this.address = IPAddress.Parse(ip);
            this.port = port;
            this.arquivo = arquivo;
            this.community = community;
        }

        public void Start()
        {
            valores = Carregar(arquivo);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(address, port));
            thread = new Thread(Atender) { IsBackground = true, Name = "PrinterAgent " + address + ":" + port };
            thread.Start();
        }

        public void Stop()
        {
            Socket s = socket;
            socket = null;
            if (s != null)
                s.Close();
            if (thread != null)
                thread.Join(2000);
        }

        private static Dictionary<string, AsnType> Carregar(string arquivo)
        {
            var lidos = new Dictionary<string, AsnType>();
            int n = 0;
            foreach (string linha in File.ReadAllLines(arquivo))
            {
                n++;
                string l = linha.Trim();
                if (l.Length == 0 || l.StartsWith("#"))
                    continue;
                string[] partes = l.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (partes.Length < 2)
                    throw new FormatException(arquivo + ":" + n + ": expected OID TYPE VALUE");
                string valor = partes.Length == 3 ? partes[2] : string.Empty;
                AsnType v;
                switch (partes[1].ToLowerInvariant())
                {
                    case "string": v = AsnValue.Text(valor); break;
                    case "integer": v = AsnValue.Integer(long.Parse(valor, CultureInfo.InvariantCulture)); break;
                    case "counter": v = AsnValue.Unsigned(Ber.Counter32, uint.Parse(valor, CultureInfo.InvariantCulture)); break;
                    case "gauge": v = AsnValue.Unsigned(Ber.Gauge32, uint.Parse(valor, CultureInfo.InvariantCulture)); break;
                    default: throw new FormatException(arquivo + ":" + n + ": unknown type " + partes[1]);
                }
                lidos[new Oid(partes[0]).ToString()] = v;
            }
            return lidos;
        }

        private void Atender()
        {
            byte[] buffer = new byte[65535];
            while (true)
            {
                Socket s = socket;
                if (s == null)
                    return;
                EndPoint remoto = new IPEndPoint(IPAddress.Any, 0);
                int count;
                try
                {
                    if (!s.Poll(200000, SelectMode.SelectRead))
                        continue;   // wakes up now and then to see whether Stop was called
                    count = s.ReceiveFrom(buffer, ref remoto);
                }
                catch (SocketException)
                {
                    continue;   // e.g. an ICMP error left by an earlier answer
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                byte[] resposta;
                try
                {
                    resposta = Responder(SnmpMessage.Decode(buffer, count));
                }
                catch (FormatException)
                {
                    continue;   // not an SNMP v1/v2c message: dropped (snmpInASNParseErrs)
                }
                if (resposta == null)
                    continue;
                try
                {
                    s.SendTo(resposta, remoto);
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { return; }
            }
        }

        /// <summary>
        /// GetResponse to a GetRequest. v1 (RFC 1157 4.1.2): the first unknown name gives noSuchName with its
        /// index and the bindings as they were asked. v2c (RFC 3416 4.2.1): each unknown name gets noSuchObject.
        /// </summary>
        private byte[] Responder(SnmpMessage pedido)
        {
            if (pedido.PduType != SnmpMessage.GetRequest || pedido.Community != community)
                return null;
            var resposta = new SnmpMessage
            {
                Version = pedido.Version,
                Community = pedido.Community,
                PduType = SnmpMessage.GetResponse,
                RequestId = pedido.RequestId
            };
            for (int i = 0; i < pedido.VarBinds.Count; i++)
            {
                Oid nome = pedido.VarBinds[i].Key;
                AsnType valor;
                if (valores.TryGetValue(nome.ToString(), out valor))
                    resposta.VarBinds.Add(new KeyValuePair<Oid, AsnType>(nome, valor));
                else if (pedido.Version == (int)SnmpVersion.Ver1)
                {
                    resposta.ErrorStatus = SnmpMessage.NoSuchName;
                    resposta.ErrorIndex = i + 1;
                    resposta.VarBinds = pedido.VarBinds;
                    break;
                }
                else
                    resposta.VarBinds.Add(new KeyValuePair<Oid, AsnType>(nome, new AsnValue(Ber.NoSuchObject, new byte[0])));
            }
            return resposta.Encode();
        }
    }
}
