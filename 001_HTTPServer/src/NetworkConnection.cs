using System;
using System.Collections.Generic;
using SM_Core;
using SM_NetworkCore;

/// <summary>
/// A session link between a host and its clients that carries packed commands. The host gives
/// each client an id; LocalId is this peer's own id and ServerId the host's. Events may be raised
/// from Tick only, so listeners run on the game's thread.
/// </summary>
public abstract class NetworkConnection : INetworkChecker
{
    /// <summary>
    /// What a connection asks of the game that owns it.
    /// </summary>
    public interface INetworkAdapter
    {
        int GenNewId();
        float GetMaxDelayForPlayer(int playerId);
        float GetTimeToPing();
    }

    public Action EventServerInitialized;
    public Action EventServerShutdown;
    public Action EventConnectedToServer;
    public Action EventDisconnectedFromServer;
    public Action EventFailedToConnect;
    public Action<ClientInfo> EventPlayerConnected;
    public Action<int> EventPlayerDisconnected;
    public Action<CmdDesc> EventCmdReceived;
    public Action<CmdDesc, int> EventCmdSended;

    public INetworkAdapter NetworkAdapter { get; protected set; }
    public int LocalId { get; protected set; }
    public int ServerId { get; protected set; }
    public NetworkState State { get; protected set; }
    public DelayController DelayController { get; private set; }
    public NetworkTraffic NetworkTraffic { get; private set; }

    /// <summary>
    /// When the last ping went out and when its answer came back.
    /// </summary>
    public DateTime PingStarted { get; protected set; }
    public DateTime PingEnded { get; protected set; }

    /// <summary>
    /// The last measured round trip in milliseconds; 0 before the first answer.
    /// </summary>
    public int Ping
    {
        get
        {
            if (PingEnded < PingStarted)
            {
                return m_lastPing;
            }
            m_lastPing = (int)(PingEnded - PingStarted).TotalMilliseconds;
            return m_lastPing;
        }
    }

    private int m_lastPing;

    protected NetworkConnection(INetworkAdapter networkAdapter)
    {
        NetworkAdapter = networkAdapter;
        LocalId = -1;
        ServerId = -1;
        State = NetworkState.Disconnected;
    }

    public virtual void Init()
    {
        DelayController = new DelayController(this);
        NetworkTraffic = new NetworkTraffic();
        State = NetworkState.Disconnected;
    }

    public virtual void Tick(float deltaTime)
    {
        if (DelayController != null && IsValid())
        {
            DelayController.Tick(deltaTime);
        }
        if (NetworkTraffic != null)
        {
            NetworkTraffic.Tick(deltaTime);
        }
    }

    public virtual void DeInit()
    {
        if (DelayController != null)
        {
            DelayController.Clear();
        }
    }

    /// <summary>
    /// The game has begun on this peer: a listening host is connected from now on.
    /// </summary>
    public virtual void GameBegin()
    {
        if (State == NetworkState.Listen)
        {
            State = NetworkState.Connected;
        }
    }

    public abstract void StartHost(HostInfo hi, bool multithreaded = false);
    public abstract void Connect(string guid, int port, bool multithreaded);
    public abstract void Disconnect();
    public abstract void Send(CmdDesc cmd);
    public abstract void Send(CmdDesc cmd, int playerId);
    public abstract void Send(CmdDesc cmd, List<int> playersId, CmdSendMode mode = CmdSendMode.ClientsAndHost);
    public abstract void Send(CmdDesc cmd, ClientInfo client);
    public abstract void SendAllClients(CmdDesc cmd);
    public abstract bool IsClient();
    public abstract bool IsServer();
    public abstract bool IsValid();
    public abstract bool IsAvailable();
    public abstract void Kick(int playerId);

    protected byte[] PackData(CmdDesc cmd, out int bytesWritten)
    {
        byte[] data = CmdDesc.Pack(cmd);
        bytesWritten = data.Length;
        return data;
    }

    protected CmdDesc UnpackData(byte[] data)
    {
        return CmdDesc.Unpack(data);
    }

    /// <summary>
    /// Sends a ping to the player; the answer sets PingEnded.
    /// </summary>
    protected internal void OnNeedPlayerPing(int playerId)
    {
        if (!IsValid())
        {
            return;
        }
        CmdPingDesc ping = CmdDesc.Get<CmdPingDesc>();
        PingStarted = DateTime.Now;
        Send(ping, playerId);
    }
}
