/*
 * Carries game commands between one host and its clients over TCP, with a byte prefix marking each
 * packet as a command, the id greeting or a disconnect. StartHost or Connect first closes any
 * earlier session, then sets m_role, which decides the fields in use: the listener and m_peers for
 * a host, or the connecting socket, its task and m_server for a client. Each Tick polls without
 * blocking. It accepts waiting clients, finishes a pending connect and drains every socket through
 * ReceiveFrom, which dispatches on the first byte. Send packs a command and either writes it to
 * the target's socket or, when the target is this peer, delivers it at once. Disconnect, Kick and
 * FailConnect undo the state and raise the matching events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SM_NetworkCore;

/// <summary>
/// A NetworkConnection over TCP sockets. The host listens on its HostInfo's port and gives every
/// client that connects an id from the adapter; the client learns its id and the host's from the
/// host's first packet. Each packet starts with one byte: a command (its packed form follows),
/// the id handshake, or a disconnect. All socket work is done in Tick, without blocking, so the
/// events come on the game's thread.
/// </summary>
public class SocketNetworkConnection : NetworkConnection
{
    /// <summary>
    /// Values of the first byte of every packet, so both ends must agree on them. A command packet
    /// is this byte followed by the bytes from PackData.
    /// </summary>
    private const byte PacketCommand = 0;
    private const byte PacketAllow = 1;
    private const byte PacketDisconnect = 2;

    /// <summary>
    /// The host's own id; the adapter hands the clients ids from 2 on.
    /// </summary>
    public const int HostId = 1;

    private enum Role
    {
        None,
        Host,
        Client
    }

    /// <summary>
    /// None means no session, and the send, receive and kick paths check it first. Disconnect and
    /// FailConnect are the only ways back to it.
    /// </summary>
    private Role m_role = Role.None;
    private TcpListener m_listener;
    /// <summary>
    /// Host only: each accepted client's socket, keyed by the id sent to it in its greeting.
    /// </summary>
    private readonly Dictionary<int, FramedSocket> m_peers = new Dictionary<int, FramedSocket>();
    /// <summary>
    /// Client only: holds the socket while the connect is pending, then hands it to m_server in
    /// FinishConnect.
    /// </summary>
    private Socket m_connectingSocket;
    private Task m_connectTask;
    private FramedSocket m_server;
    /// <summary>
    /// Receive buffer reused on every ReceiveFrom. It is copied before the loop, so a handler that
    /// refills it cannot disturb the packets being dispatched.
    /// </summary>
    private readonly List<byte[]> m_packets = new List<byte[]>();

    public SocketNetworkConnection(NetworkConnection.INetworkAdapter networkAdapter)
        : base(networkAdapter)
    {
    }

    /// <summary>
    /// The port the host listens on, once StartHost has run.
    /// </summary>
    public int ListenPort { get; private set; }

    public int ConnectedPlayers
    {
        get { return m_peers.Count; }
    }

    public override void Init()
    {
        base.Init();
        // -1 means no id yet. GetSocket finds no socket for it except on a client that has a
        // server link and has not been greeted.
        LocalId = -1;
        ServerId = -1;
    }

    public override void DeInit()
    {
        Disconnect();
        base.DeInit();
    }

    /// <summary>
    /// Listens on hi.Port (any free port when it is 0, written back to hi.Port).
    /// </summary>
    public override void StartHost(HostInfo hi, bool multithreaded = false)
    {
        Disconnect();

        m_listener = new TcpListener(IPAddress.Any, hi.Port);
        m_listener.Start();
        // When hi.Port is 0 the system picks a free port. The real port is read back from the
        // bound endpoint.
        ListenPort = ((IPEndPoint)m_listener.LocalEndpoint).Port;
        hi.Port = ListenPort;

        m_role = Role.Host;
        LocalId = HostId;
        // The host is its own server, so Send(cmd) on a host targets LocalId and takes the local
        // delivery path.
        ServerId = HostId;
        State = NetworkState.Listen;
        EventServerInitialized.SafeInvoke();
    }

    /// <summary>
    /// Starts connecting to the host at the address (an IP address or a host name) and port. The
    /// outcome comes in a later Tick: EventConnectedToServer, or EventFailedToConnect.
    /// </summary>
    public override void Connect(string guid, int port, bool multithreaded)
    {
        Disconnect();

        m_role = Role.Client;
        LocalId = -1;
        ServerId = -1;
        State = NetworkState.Connecting;

        m_connectingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            IPAddress address;
            // A literal address is used as it is; any other string goes to ConnectAsync to be
            // resolved as a host name.
            if (IPAddress.TryParse(guid, out address))
            {
                m_connectTask = m_connectingSocket.ConnectAsync(address, port);
            }
            else
            {
                m_connectTask = m_connectingSocket.ConnectAsync(guid, port);
            }
        }
        catch (Exception)
        {
            // A failure thrown while starting the connect raises EventFailedToConnect within this
            // call, not in a later Tick.
            FailConnect();
        }
    }

    public override void Disconnect()
    {
        if (m_role == Role.None)
        {
            return;
        }

        Role role = m_role;
        // Read before State changes, so EventDisconnectedFromServer fires only for a client that
        // finished the greeting, not for one still connecting.
        bool wasConnected = State == NetworkState.Connected;
        // Cleared before any event is raised, so a handler that calls Disconnect again returns at
        // once.
        m_role = Role.None;
        State = NetworkState.Disconnected;

        if (role == Role.Host)
        {
            foreach (FramedSocket peer in m_peers.Values)
            {
                peer.Send(new byte[] { PacketDisconnect });
                peer.Close();
            }
            m_peers.Clear();
            m_listener.Stop();
            m_listener = null;
            DelayController.Clear();
            EventServerShutdown.SafeInvoke();
        }
        else
        {
            if (m_server != null)
            {
                m_server.Send(new byte[] { PacketDisconnect });
                m_server.Close();
                m_server = null;
            }
            if (m_connectingSocket != null)
            {
                m_connectingSocket.Close();
                m_connectingSocket = null;
            }
            m_connectTask = null;
            DelayController.Clear();
            if (wasConnected)
            {
                EventDisconnectedFromServer.SafeInvoke();
            }
        }
        LocalId = -1;
        ServerId = -1;
    }

    public override void Tick(float deltaTime)
    {
        if (m_role == Role.Host)
        {
            AcceptClients();
            // The ids are copied because a receive can kick peers. Role and membership are checked
            // again because a handler may have ended the session or dropped a later peer.
            foreach (int playerId in m_peers.Keys.ToList())
            {
                FramedSocket peer;
                if (m_role == Role.Host && m_peers.TryGetValue(playerId, out peer))
                {
                    ReceiveFrom(playerId, peer);
                }
            }
        }
        else if (m_role == Role.Client)
        {
            if (m_connectTask != null)
            {
                // Polled once per Tick. When it completes, m_server is set and read in the same
                // Tick.
                FinishConnect();
            }
            if (m_server != null)
            {
                ReceiveFrom(ServerId, m_server);
            }
        }

        base.Tick(deltaTime);
    }

    public override void Send(CmdDesc cmd)
    {
        Send(cmd, ServerId);
    }

    public override void Send(CmdDesc cmd, int playerId)
    {
        if (m_role == Role.None)
        {
            return;
        }

        int bytesWritten;
        byte[] data = PackData(cmd, out bytesWritten);

        // Local delivery skips the prefix byte and the traffic count, but still raises
        // EventCmdSended below.
        if (playerId == LocalId)
        {
            // A command to this peer itself runs the receive path at once.
            Deliver(LocalId, data);
        }
        else
        {
            FramedSocket socket = GetSocket(playerId);
            if (socket == null)
            {
                return;
            }
            // Example: 10 packed bytes become an 11-byte packet, with 0 at index 0 and the command
            // at indexes 1 to 10.
            byte[] packet = new byte[data.Length + 1];
            packet[0] = PacketCommand;
            data.CopyTo(packet, 1);
            if (socket.Send(packet))
            {
                NetworkTraffic.PacketSended(cmd.GetType(), bytesWritten);
            }
        }

        // Raised for local delivery and for every socket send, whatever FramedSocket.Send
        // returned. It is not raised when the target has no socket.
        EventCmdSended.SafeInvoke(cmd, playerId);
    }

    public override void Send(CmdDesc cmd, List<int> playersId, CmdSendMode mode = CmdSendMode.ClientsAndHost)
    {
        foreach (int playerId in playersId)
        {
            Send(cmd, playerId);
        }
    }

    public override void Send(CmdDesc cmd, ClientInfo client)
    {
        Send(cmd, client.ID);
    }

    public override void SendAllClients(CmdDesc cmd)
    {
        // Only a host keeps client sockets, so on a client this does nothing.
        if (!IsServer())
        {
            return;
        }
        Send(cmd, m_peers.Keys.ToList());
    }

    public override bool IsClient()
    {
        return m_role == Role.Client;
    }

    public override bool IsServer()
    {
        return m_role == Role.Host;
    }

    public override bool IsValid()
    {
        return m_role != Role.None && (State == NetworkState.Connected || State == NetworkState.Listen);
    }

    public override bool IsAvailable()
    {
        return true;
    }

    public override void Kick(int playerId)
    {
        if (IsServer())
        {
            FramedSocket peer;
            if (!m_peers.TryGetValue(playerId, out peer))
            {
                return;
            }
            // Removed before the peer is told and closed, so a later GetSocket for this id fails.
            // That lets ReceiveFrom see that the peer is gone.
            m_peers.Remove(playerId);
            peer.Send(new byte[] { PacketDisconnect });
            peer.Close();
            DelayController.RemovePlayerId(playerId);
            EventPlayerDisconnected.SafeInvoke(playerId);
        }
        else if (IsClient() && playerId == ServerId)
        {
            Disconnect();
        }
    }

    private FramedSocket GetSocket(int playerId)
    {
        if (IsServer())
        {
            FramedSocket peer;
            return m_peers.TryGetValue(playerId, out peer) ? peer : null;
        }
        // On a client only the server's id maps to a socket.
        return playerId == ServerId ? m_server : null;
    }

    private void AcceptClients()
    {
        // Pending makes AcceptSocket return at once, and the loop takes every client already
        // waiting this Tick.
        while (m_listener != null && m_listener.Pending())
        {
            Socket socket = m_listener.AcceptSocket();
            int playerId = NetworkAdapter.GenNewId();
            FramedSocket peer = new FramedSocket(socket);

            // Greeting layout: the PacketAllow byte, then the host's id and the new client's id as
            // 4-byte integers, 9 bytes in all, as OnAllowed reads them.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(PacketAllow);
            writer.Write(ServerId);
            writer.Write(playerId);
            // A client whose greeting fails to send is not added and raises no event.
            if (!peer.Send(stream.ToArray()))
            {
                continue;
            }

            m_peers.Add(playerId, peer);
            DelayController.AddPlayerId(playerId);
            EventPlayerConnected.SafeInvoke(new ClientInfo(playerId));
        }
    }

    private void FinishConnect()
    {
        // Returns at once while the connect is still pending, so Tick never waits on it.
        if (!m_connectTask.IsCompleted)
        {
            return;
        }
        Task task = m_connectTask;
        m_connectTask = null;
        if (task.IsFaulted || task.IsCanceled || !m_connectingSocket.Connected)
        {
            FailConnect();
            return;
        }
        // The link is open, but State stays Connecting until the host's greeting reaches
        // OnAllowed.
        m_server = new FramedSocket(m_connectingSocket);
        m_connectingSocket = null;
    }

    private void FailConnect()
    {
        if (m_connectingSocket != null)
        {
            m_connectingSocket.Close();
            m_connectingSocket = null;
        }
        m_connectTask = null;
        // Set directly instead of through Disconnect, so the only event raised is
        // EventFailedToConnect.
        m_role = Role.None;
        State = NetworkState.Disconnected;
        EventFailedToConnect.SafeInvoke();
    }

    private void ReceiveFrom(int playerId, FramedSocket socket)
    {
        m_packets.Clear();
        bool open = socket.Receive(m_packets);
        List<byte[]> packets = new List<byte[]>(m_packets);

        foreach (byte[] packet in packets)
        {
            if (packet.Length == 0)
            {
                continue;
            }
            switch (packet[0])
            {
                case PacketAllow:
                    OnAllowed(packet);
                    break;
                case PacketDisconnect:
                    open = false;
                    break;
                case PacketCommand:
                    // On a host the sender is the peer the packet came from. On a client every
                    // command counts as the server's.
                    int from = IsServer() ? playerId : ServerId;
                    // Each command counts as data received from its sender.
                    DelayController.PlayerDataReceived(from);
                    byte[] data = new byte[packet.Length - 1];
                    Buffer.BlockCopy(packet, 1, data, 0, data.Length);
                    Deliver(from, data);
                    break;
            }
            // Stops after a packet whose handler ended the session or replaced or removed this
            // id's socket, so later packets do not go to a dropped peer.
            if (m_role == Role.None || GetSocket(IsServer() ? playerId : ServerId) != socket)
            {
                // A handler ended the session or dropped this peer.
                return;
            }
        }

        // A closed socket or a PacketDisconnect ends the link. A host kicks that client, a greeted
        // client disconnects with events, and a client not yet greeted counts as a failed connect.
        if (!open)
        {
            if (IsServer())
            {
                Kick(playerId);
            }
            else if (State == NetworkState.Connected)
            {
                Disconnect();
            }
            else
            {
                m_server = null;
                FailConnect();
            }
        }
    }

    private void OnAllowed(byte[] packet)
    {
        // Accepted only by a client still waiting for its greeting, and only with all 9 bytes. A
        // later greeting is ignored.
        if (!IsClient() || State != NetworkState.Connecting || packet.Length < 9)
        {
            return;
        }
        // The host's id is at offset 1 and the client's own id at offset 5, after the type byte.
        ServerId = BitConverter.ToInt32(packet, 1);
        LocalId = BitConverter.ToInt32(packet, 5);
        State = NetworkState.Connected;
        DelayController.AddPlayerId(ServerId);
        EventConnectedToServer.SafeInvoke();
        OnNeedPlayerPing(ServerId);
    }

    /// <summary>
    /// Unpacks a command from the peer and hands it on; pings are answered here first.
    /// </summary>
    private void Deliver(int from, byte[] data)
    {
        CmdDesc cmd = UnpackData(data);
        if (cmd == null)
        {
            return;
        }
        cmd.From = from;
        // Commands this peer delivered to itself are not counted as received traffic.
        if (from != LocalId)
        {
            NetworkTraffic.PacketReceived(cmd.GetType(), data.Length);
        }

        // A ping from another peer gets its answer sent straight back. A ping sent to itself gets
        // no answer.
        if (cmd is CmdPingDesc && from != LocalId)
        {
            CmdPingAnswerDesc answer = CmdDesc.Get<CmdPingAnswerDesc>();
            answer.SomeData = 1;
            Send(answer, from);
        }
        else if (cmd is CmdPingAnswerDesc)
        {
            PingEnded = DateTime.Now;
        }

        // Every unpacked command, pings and answers included, still reaches the listeners.
        EventCmdReceived.SafeInvoke(cmd);
    }
}
