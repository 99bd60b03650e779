// Stand-in for SnmpSharpNet: SNMP v1/v2c GET requests to one agent (UDP port 161) with a timeout and retries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace SnmpSharpNet
{
    public class SimpleSnmp
    {
        private const int Port = 161;
        private const int Timeout = 1000;   // ms to wait for each attempt
        private const int Retries = 2;      // attempts after the first

        private static readonly Random random = new Random();

        private readonly string peer;
        private readonly string community;

        public SimpleSnmp(string peer, string community)
        {
            this.peer = peer;
            this.community = community;
        }

        /// <summary>
        /// One GetRequest for all the names. Returns the values the agent gave, by name; names the agent
        /// has no value for (v2c noSuchObject/noSuchInstance/endOfMibView) are left out, so the result may be
        /// empty. Returns null when no answer came (timeout after the retries, port unreachable), when the
        /// agent answered with an error status (v1 noSuchName and others), or when the peer is not an IPv4
        /// address. SNMP v3 is not spoken: asking for it throws.
        /// </summary>
        public Dictionary<Oid, AsnType> Get(SnmpVersion version, string[] oids)
        {
            if (version != SnmpVersion.Ver1 && version != SnmpVersion.Ver2)
                throw new NotSupportedException("SNMP " + version + " is not supported: only community-based v1 and v2c are spoken");
            try
            {
                if (!IpAddress.IsIP(peer))
                    return null;
                int requestId;
                lock (random)
                    requestId = random.Next(1, int.MaxValue);
                var request = new SnmpMessage
                {
                    Version = (int)version,
                    Community = community,
                    PduType = SnmpMessage.GetRequest,
                    RequestId = requestId,
                    VarBinds = oids.Select(o => new KeyValuePair<Oid, AsnType>(new Oid(o), AsnValue.Null)).ToList()
                };
                byte[] packet = request.Encode();
                byte[] buffer = new byte[65535];

                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // A connected socket only takes datagrams from the peer, and reports its ICMP port
                    // unreachable as ConnectionRefused.
                    socket.Connect(new IPEndPoint(IPAddress.Parse(peer.Trim()), Port));
                    for (int attempt = 0; attempt <= Retries; attempt++)
                    {
                        socket.Send(packet);
                        DateTime deadline = DateTime.UtcNow.AddMilliseconds(Timeout);
                        while (true)
                        {
                            int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                            if (left <= 0 || !socket.Poll(left * 1000, SelectMode.SelectRead))
                                break;
                            int count = socket.Receive(buffer);
                            SnmpMessage response;
                            try
                            {
                                response = SnmpMessage.Decode(buffer, count);
                            }
                            catch (FormatException)
                            {
                                continue;
                            }
                            if (response.PduType != SnmpMessage.GetResponse || response.RequestId != requestId || response.Version != request.Version)
                                continue;
                            if (response.ErrorStatus != SnmpMessage.NoError)
                                return null;
                            var result = new Dictionary<Oid, AsnType>();
                            foreach (var vb in response.VarBinds)
                            {
                                var value = vb.Value as AsnValue;
                                if (value == null || !value.IsException)
                                    result.Add(vb.Key, vb.Value);
                            }
                            return result;
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
