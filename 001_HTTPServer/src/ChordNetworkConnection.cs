/*
 * Runs the game's network connection over a Chord channel, mapping each remote Chord node name to
 * an integer player id. Init creates the node container and hooks the manager's disconnect events.
 * Tick then waits in Initializing until the service is started and a Wlan interface exists, starts
 * Chord, subscribes to the channel and moves to Ready. From Ready, StartHost makes this side the
 * server with id 1, while Connect sends a ConnectPacket and waits as a client for the server's
 * reply. Incoming data is split by payload type: connection packets go to HandleChordPacket, and
 * game commands are unpacked by HandleGamePacket and raised through EventCmdReceived.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using ChordPackets;
using SM_Core;
using UnityEngine;
using IBinaryData = SM_Core.IBinaryData;

public class ChordNetworkConnection : NetworkConnection
{
    public int ConnectedPlayers { get { return m_chordNodeContainer.Connected; } }

    public ChordChannel Channel { get { return m_channel; } }

    public string HostName { get; set; }

    private Status CurrentStatus { get { return m_currentStatus; } set { m_currentStatus = value; } }

    /// <summary>
    /// Payload type tag for game command data. OnDataReceived routes on it, next to
    /// ChordPacket.ChordType for connection packets.
    /// </summary>
    private const string GameData = "Chord_GameData";

    /// <summary>
    /// Set only once Tick reaches Ready, so Connect and Send need Ready or later. TryRelease sets
    /// it back to null.
    /// </summary>
    private ChordChannel m_channel;
    /// <summary>
    /// Two-way map between player ids and Chord node names. It is created in Init and set to null
    /// in TryRelease, so it exists only between Init and DeInit.
    /// </summary>
    private ChordNodeContainer m_chordNodeContainer;
    private Status m_currentStatus;

    public ChordNetworkConnection(NetworkConnection.INetworkAdapter networkAdapter)
        : base(networkAdapter)
    {
        HostName = string.Empty;
        NetworkAdapter = networkAdapter;
        CurrentStatus = Status.None;
    }

    /// <summary>
    /// Call sites are dropped unless the CHORD_LOG symbol is defined, and the body does nothing
    /// even when it is.
    /// </summary>
    [Conditional("CHORD_LOG")]
    public static void Log(string message)
    {
    }

    public override void Init()
    {
        base.Init();
        // Status moves None, Initializing, Ready, then Server through StartHost or Client through
        // Connect. Disconnect returns it to None.
        CurrentStatus = Status.Initializing;
        ChordManager.EventOnDisconnected += OnDisconnected;
        ChordManager.EventServiceDisconnected += OnNetworkDisconnected;
        ChordManager.EventOnNetworkDisconnected += OnNetworkDisconnected;
        m_chordNodeContainer = new ChordNodeContainer();
        // An id of -1 means none has been given yet. StartHost or the server's AllowConnectPacket
        // sets the real ids.
        LocalId = -1;
        ServerId = -1;
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);

        switch (CurrentStatus)
        {
            case Status.Initializing: //waiting ChordService started
                if (ChordManager.IsServiceStarted())
                {
                    // Chord is started only when a Wlan interface is present. Otherwise the status
                    // stays Initializing and the check repeats on the next Tick.
                    if (IsHasSuitableConntectionType())
                    {
                        var result = ChordManager.StartChordWithAnySuitableConnectionType();
                        if (result == ChordManager.StartErrorType.NoErrors)
                        {
                            m_channel = ChordManager.Channel;
                            m_channel.EventOnDataReceived += OnDataReceived;
                            m_channel.EventOnNodeLeft += OnNodeLeft;
                            EventServerInitialized.SafeInvoke();
                            CurrentStatus = Status.Ready;
                        }
                        else
                        {
                            // On a start error Chord is stopped and the status stays Initializing,
                            // so the next Tick retries from scratch.
                            ChordManager.StopChord();
                        }
                    }
                }
                break;
            case Status.Ready:
                break;
            case Status.Client:
                break;
            case Status.Server:
                break;
        }
    }

    private bool IsHasSuitableConntectionType()
    {
        return ChordManager.GetAvailableInterfaceTypes().Contains(ChordManager.InterfaceType.Wlan);
    }

    public override void DeInit()
    {
        // Channel handlers are removed and the container cleared first, so no callbacks arrive
        // during shutdown. The status is left untouched, so Disconnect can still choose the server
        // or client event.
        TryRelease();
        Disconnect();
        ChordManager.EventOnDisconnected -= OnDisconnected;
        ChordManager.EventServiceDisconnected -= OnNetworkDisconnected;
        ChordManager.EventOnNetworkDisconnected -= OnNetworkDisconnected;
        base.DeInit();
    }

    public override void StartHost(HostInfo hi, bool multithreaded = false)
    {
        if (multithreaded)
        {
            new Exception("ChordNetworkConnection can be only single threaded!");
        }

        HostName = hi.HostName;

        // The host always takes id 1 and registers its own node. This lets Send loop commands
        // addressed to LocalId back to itself, and lets HandleGamePacket accept them.
        LocalId = 1;
        ServerId = 1;
        m_chordNodeContainer.Add(LocalId, ChordManager.GetName());

        CurrentStatus = Status.Server;

        State = NetworkState.Listen;
        EventServerInitialized.SafeInvoke();
    }

    public override void Connect(string guid, int port, bool multithreaded)
    {
        if (multithreaded)
        {
            new Exception("ChordNetworkConnection can be only single threaded!");
        }

        // guid is used as the host's Chord node name. The host answers with an Allow or Deny
        // packet, which HandleChordPacket picks up while State is Connecting.
        m_channel.SendData(guid, ChordPacket.ChordType, ChordPacket.GetPacket<ConnectPacket>().GetBytes());

        // LocalId stays -1 until the AllowConnectPacket arrives. ServerId is preset to 1 and then
        // replaced by the value the host sends.
        LocalId = -1;
        ServerId = 1;
        State = NetworkState.Connecting;
        CurrentStatus = Status.Client;
    }

    public override void Disconnect()
    {
        // Repeated calls do nothing once State is Disconnected.
        if (State == NetworkState.Disconnected)
        {
            return;
        }

        if (IsServer())
        {
            EventServerShutdown.SafeInvoke();
        }

        if (IsClient())
        {
            EventDisconnectedFromServer.SafeInvoke();
        }

        ChordManager.StopChord();
        State = NetworkState.Disconnected;
        CurrentStatus = Status.None;
    }

    public override void Send(CmdDesc cmd)
    {
        // Without a target the command goes to ServerId, which on a client is the host.
        Send(cmd, ServerId);
    }

    public override void Send(CmdDesc cmd, int playerId)
    {
        if (!IsValid())
        {
            return;
        }

        int bytesWritten;
        byte[] data = PackData(cmd, out bytesWritten);
        // A command addressed to the local id does not touch the network. It goes straight through
        // OnDataReceived as game data, so the host handles its own commands on the same path as
        // remote ones.
        if (playerId == LocalId)
        {
            OnDataReceived(m_chordNodeContainer.GetNode(LocalId), GameData, data);
        }
        else if (m_chordNodeContainer.Contains(playerId))
        {
            var node = m_chordNodeContainer.GetNode(playerId);
            NetworkTraffic.PacketSended(cmd.GetType(), bytesWritten);
            m_channel.SendData(node, GameData, data);
        }
        else
        {
            Assert.Throw("m_chordNodeContainer not contains " + playerId);
        }

        // The event fires for loopback and network sends alike. It also fires after the assertion
        // branch if Assert.Throw returns.
        EventCmdSended.SafeInvoke(cmd, playerId);
    }

    public override void Send(CmdDesc cmd, List<int> playersId, CmdSendMode mode = CmdSendMode.ClientsAndHost)
    {
        foreach (var playerId in playersId)
        {
            Send(cmd, playerId);
        }
    }

    public override void Send(CmdDesc cmd, ClientInfo client)
    {
        // Sends to every id the container holds. On a host this includes its own id 1, which is
        // looped back locally.
        Send(cmd, m_chordNodeContainer.Players);
    }

    public override void SendAllClients(CmdDesc cmd)
    {
        throw new Exception("SendAllClients(CmdDesc cmd) not implemented!");
    }

    public override bool IsClient()
    {
        return CurrentStatus == Status.Client;
    }

    public override bool IsServer()
    {
        return CurrentStatus == Status.Server;
    }

    public override bool IsValid()
    {
        return CurrentStatus == Status.Client || CurrentStatus == Status.Server;
    }

    public override bool IsAvailable()
    {
        // Available means Chord has started and the status is Ready, Client or Server.
        return ChordManager.IsServiceStarted() && CurrentStatus != Status.Initializing && CurrentStatus != Status.None;
    }

    public override void Kick(int playerId)
    {
        if (!IsValid())
        {
            return;
        }

        if (IsServer())
        {
            if (m_chordNodeContainer.Contains(playerId))
            {
                // The node name is read before Remove, because Remove drops both mappings.
                // Afterwards HandleGamePacket ignores anything further from that node.
                var node = m_chordNodeContainer.GetNode(playerId);
                m_chordNodeContainer.Remove(playerId);
                m_channel.SendData(node, ChordPacket.ChordType, ChordPacket.GetPacket<DisconnectPacket>().GetBytes());
                DelayController.RemovePlayerId(playerId);
                EventPlayerDisconnected.SafeInvoke(playerId);
            }
            else
            {
                Assert.Throw("m_chordNodeContainer not contains " + playerId);
            }
        }
        else if (IsClient() && playerId == ServerId)
        {
            Disconnect();
        }
        else
        {
            Assert.Throw("Unexpected situation.");
        }
    }

    private void OnDisconnected(ChordManager.InterfaceType interfaceType)
    {
        if (interfaceType == ChordManager.InterfaceType.Wlan)
        {
            OnNetworkDisconnected();
        }
    }

    private void OnDataReceived(string fromNode, string payLoadType, byte[] data)
    {
        if (payLoadType == ChordPacket.ChordType)
        {
            HandleChordPacket(fromNode, data);
        }
        else if (payLoadType == GameData)
        {
            HandleGamePacket(fromNode, data);
        }
    }

    private void OnNodeLeft(string nodeName)
    {
        // Nodes not in the container are ignored. On a server, Kick also sends the departed node a
        // DisconnectPacket.
        if (m_chordNodeContainer.Contains(nodeName))
        {
            if (IsServer())
            {
                int playerId = m_chordNodeContainer.GetId(nodeName);
                Kick(playerId);
            }
            else if (IsClient())
            {
                // On a client the container holds only the server's node, so any other known node
                // leaving breaks that rule.
                if (nodeName != m_chordNodeContainer.GetNode(ServerId))
                {
                    Assert.Throw("CHORD: Logic error when node left chanel");
                    return;
                }

                Disconnect();
            }
        }
    }

    private void HandleChordPacket(string fromNode, byte[] data)
    {
        // At least four bytes are needed for the Int32 type header that GetDataType reads.
        if (data == null || data.Length < sizeof(int))
        {
            return;
        }

        ChordPacket.Type type = ChordPacket.GetDataType(data);

        switch (type)
        {
            case ChordPacket.Type.CNCConnect:
                //parse packet
                if (!IsServer())
                {
                    // Only a hosting side accepts connections. Anyone else answers with a
                    // DenyConnectPacket.
                    m_channel.SendData(fromNode, ChordPacket.ChordType, ChordPacket.GetPacket<DenyConnectPacket>().GetBytes());
                }
                else
                {
                    //add node to container
                    int playerId = NetworkAdapter.GenNewId();
                    // The new node is registered before any reply is sent, so game data from it is
                    // accepted as soon as it arrives.
                    m_chordNodeContainer.Add(playerId, fromNode);

                    //call some event
                    EventPlayerConnected.SafeInvoke(null);

                    DelayController.AddPlayerId(playerId);

                    //form packet
                    var packet = ChordPacket.GetPacket<AllowConnectPacket>();

                    packet.ServerId = ServerId;
                    packet.YouId = playerId;

                    //send packet
                    m_channel.SendData(fromNode, ChordPacket.ChordType, ChordPacket.GetPacket<AllowConnectPacket>().GetBytes());
                }
                break;
            case ChordPacket.Type.CNCAllowConnect:
                // Replies are ignored unless this side is a client still waiting in Connecting, so
                // late or duplicate answers change nothing.
                if (!IsClient() || State != NetworkState.Connecting)
                {
                    break;
                }
                AllowConnectPacket packet2 = ChordPacket.ReadPacket<AllowConnectPacket>(data);
                if (packet2 == null)
                {
                    break;
                }
                ServerId = packet2.ServerId;
                LocalId = packet2.YouId;
                State = NetworkState.Connected;
                // The server's node is stored under the received ServerId. Its game packets then
                // resolve to that id, and OnNodeLeft can recognise it.
                m_chordNodeContainer.Add(ServerId, fromNode);
                DelayController.AddPlayerId(ServerId);
                EventConnectedToServer.SafeInvoke();
                // Runs only after the server's node is in the container, so the ping has a known
                // target.
                OnNeedPlayerPing(ServerId);
                break;
            case ChordPacket.Type.CNCDenyConnect:
                if (!IsClient() || State != NetworkState.Connecting)
                {
                    break;
                }
                // The ids return to -1 and State to Disconnected. CurrentStatus stays Client.
                LocalId = -1;
                ServerId = -1;
                State = NetworkState.Disconnected;
                EventFailedToConnect.SafeInvoke();
                break;
            case ChordPacket.Type.CNCDisconnect:
                // Only a DisconnectPacket from the server's own node ends a client's connection.
                if (IsClient() && m_chordNodeContainer.Contains(fromNode) && m_chordNodeContainer.GetId(fromNode) == ServerId)
                {
                    Disconnect();
                }
                break;
        }
    }

    private void HandleGamePacket(string fromNode, byte[] data)
    {
        // Data from unknown nodes is dropped. The sender id comes from the container, not from the
        // packet, so From always matches the node that sent it.
        if (m_chordNodeContainer.Contains(fromNode))
        {
            CmdDesc cmd = UnpackData(data);
            cmd.From = m_chordNodeContainer.GetId(fromNode);
            DelayController.PlayerDataReceived(cmd.From);
            // Loopback commands are left out of received-traffic stats.
            if (cmd.From != LocalId)
            {
                NetworkTraffic.PacketReceived(cmd.GetType(), data.Length);
            }
            // Pings are answered here automatically: a client replies to the server, and a server
            // replies to the sender.
            if (cmd is CmdPingDesc)
            {
                CmdPingAnswerDesc cmdPing = CmdDesc.Get<CmdPingAnswerDesc>();
                cmdPing.SomeData = 1;
                if (IsClient())
                {
                    Send(cmdPing);
                }
                else if (IsServer())
                {
                    Send(cmdPing, cmd.From);
                }
            }

            // Only a non-client records when a ping answer arrived.
            if (!IsClient() && cmd is CmdPingAnswerDesc)
            {
                PingEnded = DateTime.Now;
            }

            EventCmdReceived.SafeInvoke(cmd);
        }
    }

    private void OnNetworkDisconnected()
    {
        // A stopped connection ignores further disconnect notices.
        if (CurrentStatus == Status.None)
        {
            return;
        }

        switch (CurrentStatus)
        {
            case Status.Ready:
                // Losing the network while Ready drops back to Initializing, so Tick restarts
                // Chord once the service and Wlan are back.
                CurrentStatus = Status.Initializing;
                break;
            case Status.Client:
                EventDisconnectedFromServer.SafeInvoke();
                CurrentStatus = Status.None;
                break;
            case Status.Server:
                EventServerShutdown.SafeInvoke();
                CurrentStatus = Status.None;
                break;
        }
    }

    private void TryRelease()
    {
        // Unsubscribing before the channel is released keeps it from calling back into this
        // object.
        if (m_channel != null)
        {
            m_channel.EventOnNodeLeft -= OnNodeLeft;
            m_channel.EventOnDataReceived -= OnDataReceived;
            m_channel = null;
        }

        if (m_chordNodeContainer != null)
        {
            m_chordNodeContainer.Clear();
            m_chordNodeContainer = null;
        }
    }

    private enum Status
    {
        None,
        Initializing,
        Ready,
        Client,
        Server
    }
}
