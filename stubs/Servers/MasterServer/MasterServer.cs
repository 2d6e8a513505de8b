// Stand-in for the game's master server. Hosts register, update and unregister; players ask for
// a game (answered from the registered hosts of their game type with free places: none, the one,
// or several to ping first) and for host and game lists. Everything is held in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LORROTEC.MultiplayerCommands;
using SM_Core;
using SM_MasterServerCommands;
using SM_NetworkCore;

namespace MasterServerStandIn
{
    public class MasterServer
    {
        /// <summary>
        /// The protocol version the game's client expects in CmdConnectedToMasterServerDesc.
        /// </summary>
        public const int ProtocolVersion = 1;

        private class Peer
        {
            public int m_id;
            public Socket m_socket;
            public HostInfo m_host;
            public readonly List<int> m_players = new List<int>();
        }

        private readonly object m_lock = new object();
        private readonly List<Peer> m_peers = new List<Peer>();
        private TcpListener m_listener;
        private Thread m_acceptThread;
        private volatile bool m_running;
        private int m_nextId = 1;

        /// <summary>
        /// The game server address handed to a host that registers.
        /// </summary>
        public string HttpServerUrl { get; set; }

        public int Port { get; private set; }

        public MasterServer()
        {
            HttpServerUrl = string.Empty;
        }

        /// <summary>
        /// Listens on 127.0.0.1 at the port (a free one when 0).
        /// </summary>
        public void Start(int port)
        {
            // The game's host description carries the arena; read and write it whole.
            HostInfo.HostInfoType = typeof(IGHostInfo);
            CmdDesc.LoadDescs(new MasterServerCommands());
            CmdDesc.LoadDescs(new MultiplayerCommands());

            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            m_acceptThread = new Thread(AcceptLoop);
            m_acceptThread.IsBackground = true;
            m_acceptThread.Start();
        }

        public void Stop()
        {
            m_running = false;
            m_listener.Stop();
            lock (m_lock)
            {
                foreach (Peer peer in m_peers)
                {
                    peer.m_socket.Close();
                }
                m_peers.Clear();
            }
        }

        /// <summary>
        /// The hosts registered now.
        /// </summary>
        public List<HostInfo> GetHosts()
        {
            lock (m_lock)
            {
                return m_peers.Where(p => p.m_host != null).Select(p => p.m_host).ToList();
            }
        }

        private void AcceptLoop()
        {
            while (m_running)
            {
                Socket socket;
                try
                {
                    socket = m_listener.AcceptSocket();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                socket.NoDelay = true;
                Peer peer = new Peer();
                peer.m_socket = socket;
                lock (m_lock)
                {
                    peer.m_id = m_nextId++;
                    m_peers.Add(peer);
                }
                Thread thread = new Thread(() => ReadLoop(peer));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void ReadLoop(Peer peer)
        {
            byte[] header = new byte[4];
            try
            {
                while (m_running)
                {
                    if (!ReadExactly(peer.m_socket, header))
                    {
                        break;
                    }
                    int length = BitConverter.ToInt32(header, 0);
                    if (length < 4 || length > 1 << 20)
                    {
                        break;
                    }
                    byte[] packet = new byte[length];
                    if (!ReadExactly(peer.m_socket, packet))
                    {
                        break;
                    }
                    CmdDesc cmd = Read(packet);
                    if (cmd != null)
                    {
                        lock (m_lock)
                        {
                            Handle(peer, cmd);
                        }
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            lock (m_lock)
            {
                m_peers.Remove(peer);
            }
            peer.m_socket.Close();
        }

        private static bool ReadExactly(Socket socket, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = socket.Receive(buffer, read, buffer.Length - read, SocketFlags.None);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>
        /// A fresh description of the packet's type, read with its own reader, so the game's
        /// shared instances and buffers are not touched from this thread. Unknown types give null.
        /// </summary>
        private static CmdDesc Read(byte[] packet)
        {
            int type = BitConverter.ToInt32(packet, 0);
            CmdDesc known = CmdDesc.GetDesc(type);
            if (known == null)
            {
                return null;
            }
            CmdDesc cmd = (CmdDesc)Activator.CreateInstance(known.GetType());
            DataReader reader = new DataReader();
            reader.Init(packet, 4);
            try
            {
                cmd.ReadFrom(reader);
            }
            catch (EndOfStreamException)
            {
                return null;
            }
            return cmd;
        }

        private static void Send(Peer peer, CmdDesc cmd)
        {
            DataWriter writer = new DataWriter();
            writer.Write(cmd.AssembleType);
            cmd.WriteTo(writer);
            byte[] data = writer.GetBytes();
            byte[] frame = new byte[data.Length + 4];
            BitConverter.GetBytes(data.Length).CopyTo(frame, 0);
            data.CopyTo(frame, 4);
            try
            {
                peer.m_socket.Send(frame);
            }
            catch (SocketException)
            {
                peer.m_socket.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Handle(Peer peer, CmdDesc cmd)
        {
            if (cmd is CmdConnectToMasterServerDesc)
            {
                CmdConnectedToMasterServerDesc answer = new CmdConnectedToMasterServerDesc();
                answer.Version = ProtocolVersion;
                Send(peer, answer);
            }
            else if (cmd is CmdRegisterHostDesc)
            {
                RegisterHost(peer, ((CmdRegisterHostDesc)cmd).HostInfo);
            }
            else if (cmd is CmdUpdateHostDesc)
            {
                if (peer.m_host != null)
                {
                    peer.m_host.PlayersCount = ((CmdUpdateHostDesc)cmd).PlayersCount;
                    peer.m_host.PlayersLimit = ((CmdUpdateHostDesc)cmd).PlayersLimit;
                }
            }
            else if (cmd is CmdUnregisterHostDesc)
            {
                peer.m_host = null;
                peer.m_players.Clear();
            }
            else if (cmd is CmdFindGameDesc)
            {
                FindGame(peer, ((CmdFindGameDesc)cmd).GameType);
            }
            else if (cmd is CmdFindGameByPingDesc)
            {
                FindGameByPing(peer, (CmdFindGameByPingDesc)cmd);
            }
            else if (cmd is CmdRequestHostListDesc)
            {
                CmdHostListDesc list = new CmdHostListDesc();
                list.HostList.AddRange(Hosts(((CmdRequestHostListDesc)cmd).GameType).Select(p => p.m_host));
                Send(peer, list);
            }
            else if (cmd is CmdRequestGameListDesc)
            {
                CmdGameListDesc list = new CmdGameListDesc();
                foreach (Peer host in m_peers.Where(p => p.m_host != null))
                {
                    CmdGameListDesc.GameInfo game = new CmdGameListDesc.GameInfo();
                    game.HostId = host.m_id;
                    game.HostInfo = host.m_host;
                    game.Players.AddRange(host.m_players);
                    list.GameInfos.Add(game);
                }
                Send(peer, list);
            }
            else if (cmd is CmdPlayerConnectedDesc)
            {
                CmdPlayerConnectedDesc player = (CmdPlayerConnectedDesc)cmd;
                peer.m_players.Remove(player.MpuID);
                if (player.Connected)
                {
                    peer.m_players.Add(player.MpuID);
                }
            }
        }

        private void RegisterHost(Peer peer, HostInfo hostInfo)
        {
            CmdRegisterHostAnswerDesc answer = new CmdRegisterHostAnswerDesc();
            answer.HTTPServerUrl = HttpServerUrl;
            if (peer.m_host != null)
            {
                answer.RegisterHostAnswer = CmdRegisterHostAnswerDesc.RegisterHostResult.AlredyHost;
            }
            else
            {
                // The host is reached at the address it came from.
                hostInfo.IpAddres = new IpAddres(((IPEndPoint)peer.m_socket.RemoteEndPoint).Address.ToString());
                peer.m_host = hostInfo;
                answer.RegisterHostAnswer = CmdRegisterHostAnswerDesc.RegisterHostResult.Success;
            }
            Send(peer, answer);
        }

        private List<Peer> Hosts(int gameType)
        {
            return m_peers.Where(p => p.m_host != null && p.m_host.GameType == gameType).ToList();
        }

        private void FindGame(Peer peer, int gameType)
        {
            List<Peer> free = Hosts(gameType).Where(p => p.m_host.PlayersCount < p.m_host.PlayersLimit).ToList();
            if (free.Count > 1)
            {
                CmdHostsFoundDesc hosts = new CmdHostsFoundDesc();
                foreach (Peer host in free)
                {
                    if (!hosts.HostsInfo.Contains(host.m_host.IpAddres))
                    {
                        hosts.HostsInfo.Add(host.m_host.IpAddres);
                    }
                }
                hosts.HostsCount = hosts.HostsInfo.Count;
                if (hosts.HostsCount > 1)
                {
                    Send(peer, hosts);
                    return;
                }
            }
            SendFound(peer, free.Count > 0 ? free[0].m_host : null);
        }

        /// <summary>
        /// The free host of the game type at the address that answered fastest.
        /// </summary>
        private void FindGameByPing(Peer peer, CmdFindGameByPingDesc find)
        {
            List<Peer> free = Hosts(find.GameType).Where(p => p.m_host.PlayersCount < p.m_host.PlayersLimit).ToList();
            HostInfo best = null;
            int bestPing = int.MaxValue;
            for (int i = 0; i < find.Hosts.Count && i < find.PingTime.Count; ++i)
            {
                Peer host = free.FirstOrDefault(p => p.m_host.IpAddres.Equals(find.Hosts[i]));
                if (host != null && find.PingTime[i] < bestPing)
                {
                    best = host.m_host;
                    bestPing = find.PingTime[i];
                }
            }
            SendFound(peer, best);
        }

        private static void SendFound(Peer peer, HostInfo host)
        {
            CmdGameFoundDesc found = new CmdGameFoundDesc();
            found.GameFound = host != null;
            found.HostInfo = host;
            Send(peer, found);
        }
    }
}
