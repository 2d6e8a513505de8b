// Stand-in for the Unity engine.
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Measures the round trip to an address in the background: an address with a port
    // ("host:port") is timed as a TCP connect, a bare one as an ICMP echo. time is -1 when no
    // answer came.
    public sealed class Ping
    {
        private const int TimeoutMs = 5000;

        private volatile bool m_isDone;
        private int m_time = -1;

        public Ping(string address)
        {
            Task.Run(() => Measure(address));
        }

        public bool isDone
        {
            get { return m_isDone; }
        }

        public int time
        {
            get { return m_time; }
        }

        private void Measure(string address)
        {
            try
            {
                int colon = address.LastIndexOf(':');
                int port;
                if (colon > 0 && int.TryParse(address.Substring(colon + 1), out port))
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    using (TcpClient client = new TcpClient())
                    {
                        if (client.ConnectAsync(address.Substring(0, colon), port).Wait(TimeoutMs) && client.Connected)
                        {
                            m_time = (int)watch.ElapsedMilliseconds;
                        }
                    }
                }
                else
                {
                    using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                    {
                        System.Net.NetworkInformation.PingReply reply = ping.Send(address, TimeoutMs);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            m_time = (int)reply.RoundtripTime;
                        }
                    }
                }
            }
            catch (Exception)
            {
                m_time = -1;
            }
            m_isDone = true;
        }
    }
}
