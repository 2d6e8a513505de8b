/*
 * Keeps a single static TCP link to the master server and speaks the master server commands over
 * it. Start begins a non-blocking connect that Update checks on each call; once the socket is up,
 * a hello carrying ProtocolVersion goes out, and only a matching answer marks the client started.
 * After that, waiting commands, a pending registration, and periodic host data and host-list
 * requests are sent. Update must be called regularly, since it finishes connects, counts down
 * reconnects, unpacks received frames and turns them into events. A link lost after a start is
 * tried again every ReconnectTime seconds, while a first connect failure or a version mismatch
 * stops the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SM_Core;
using SM_MasterServerCommands;
using SM_NetworkCore;

namespace SM_MasterServer
{
    /// <summary>
    /// The game's link to the master server, spoken in the master server commands over TCP
    /// (IpAddress and Port, set from the game's settings before Start). A host registers there and
    /// keeps its player count up to date; a player asks it for a game. Nothing blocks: Update
    /// does the socket work and raises the events, on the caller's thread.
    /// </summary>
    public static class MasterServerClient
    {
        /// <summary>
        /// What the client asks of the game.
        /// </summary>
        public interface IAdapter
        {
            int GetPlayersCount();
            int GetPlayersLimit();
            int GetCurrentGameType();
        }

        /// <summary>
        /// The protocol version the master server must answer with.
        /// </summary>
        public const int ProtocolVersion = 1;

        public static Action EventClientStarted;
        public static Action EventClientStopped;
        public static Action EventClientRestored;
        public static Action EventClientConnectFailed;
        public static Action EventConnectionLost;
        public static Action EventOldVersion;
        public static Action<HostInfo> EventGameFound;
        public static Action EventGameNotFound;
        public static Action<List<IpAddres>> EventHostsFound;
        public static Action<string> EventRegisterHostSuccess;
        public static Action EventRegisterHostReject;
        public static Action<List<HostInfo>> EventHostListReceived;
        public static Action<List<CmdGameListDesc.GameInfo>> EventGameListReceived;

        public static string IpAddress { get; set; }
        public static int Port { get; set; }
        public static float HostListUpdateTime { get; set; }
        public static float HostDataUpdateTime { get; set; }

        /// <summary>
        /// Seconds between tries to reach the master server again after the link was lost.
        /// </summary>
        public static float ReconnectTime { get; set; }

        public static bool IsStarted { get { return sm_started; } }

        /// <summary>
        /// Kept after Stop, so RegisterHost can start the client again without a new adapter.
        /// </summary>
        private static IAdapter sm_adapter;
        private static Socket sm_connectingSocket;
        private static Task sm_connectTask;
        private static FramedSocket sm_socket;
        private static bool sm_running;
        private static bool sm_started;
        /// <summary>
        /// Set by the first matching version answer of a run and reset by Start; it decides between
        /// retry and give up on a failed connect, and between EventClientRestored and
        /// EventClientStarted.
        /// </summary>
        private static bool sm_everStarted;
        private static bool sm_finding;
        private static HostInfo sm_hostInfo;
        private static bool sm_registered;
        private static bool sm_registering;
        private static float sm_hostDataTime;
        /// <summary>
        /// -1 means no host list is wanted; any value of 0 or more is sent as the game type of the
        /// periodic request.
        /// </summary>
        private static int sm_hostListGameType = -1;
        private static float sm_hostListTime;
        /// <summary>
        /// A negative value means no reconnect is pending; only OnConnectionLost and a failed
        /// reconnect set it to ReconnectTime.
        /// </summary>
        private static float sm_reconnectTime = -1f;
        /// <summary>
        /// Holds commands sent while connected but not yet started; they go out in order once the
        /// version is confirmed.
        /// </summary>
        private static readonly Queue<CmdDesc> sm_waiting = new Queue<CmdDesc>();
        private static readonly List<byte[]> sm_packets = new List<byte[]>();

        /// <summary>
        /// The command descriptions are loaded before any Get, Pack or Unpack in this class can
        /// run.
        /// </summary>
        static MasterServerClient()
        {
            IpAddress = string.Empty;
            HostListUpdateTime = 3f;
            HostDataUpdateTime = 3f;
            ReconnectTime = 3f;
            CmdDesc.LoadDescs(new MasterServerCommands());
        }

        /// <summary>
        /// Starts connecting; EventClientStarted follows once the master server has answered
        /// with the same protocol version, EventClientConnectFailed if it cannot be reached.
        /// </summary>
        public static void Start(IAdapter adapter)
        {
            if (string.IsNullOrEmpty(IpAddress))
            {
                throw new InvalidOperationException("Master server address is not set.");
            }
            // The adapter is replaced even when the client is already running.
            sm_adapter = adapter;
            if (sm_running)
            {
                return;
            }
            sm_running = true;
            // Cleared so that a failure on this first connect stops the client instead of
            // scheduling retries.
            sm_everStarted = false;
            sm_reconnectTime = -1f;
            BeginConnect();
        }

        public static void Stop()
        {
            if (!sm_running)
            {
                return;
            }
            // The unregister command is sent directly while the socket is still open, before
            // CloseSocket ends the link.
            if (sm_started && sm_registered)
            {
                SendNow(CmdDesc.Get<CmdUnregisterHostDesc>());
            }
            CloseSocket();
            sm_running = false;
            sm_started = false;
            sm_finding = false;
            sm_registered = false;
            sm_registering = false;
            sm_hostInfo = null;
            sm_hostListGameType = -1;
            sm_waiting.Clear();
            EventClientStopped.SafeInvoke();
        }

        public static void Update(float deltaTime)
        {
            if (!sm_running)
            {
                return;
            }

            // A pending connect is checked for completion, and the reconnect countdown runs only
            // when there is neither a socket nor a pending connect.
            if (sm_connectTask != null)
            {
                FinishConnect();
            }
            else if (sm_socket == null && sm_reconnectTime >= 0f)
            {
                // Example: with ReconnectTime 3 and deltaTime 1 the value goes 2, 1, 0, -1, so the
                // new connect starts on the fourth Update.
                sm_reconnectTime -= deltaTime;
                if (sm_reconnectTime < 0f)
                {
                    BeginConnect();
                }
            }

            if (sm_socket != null)
            {
                sm_packets.Clear();
                // Every complete frame that arrived is collected before the open state is checked,
                // so data that came before a close is still handled.
                bool open = sm_socket.Receive(sm_packets);
                // A copy of the list is iterated, so the loop is not affected if the list changes
                // while a handler runs.
                foreach (byte[] packet in sm_packets.ToList())
                {
                    CmdDesc cmd = CmdDesc.Unpack(packet);
                    if (cmd != null)
                    {
                        OnReceived(cmd);
                    }
                    // A handler may have closed the link, for example on a version mismatch or a
                    // failed send, and then the remaining frames are left.
                    if (sm_socket == null)
                    {
                        return;
                    }
                }
                // The link is treated as lost only after every frame received with the close has
                // been handled.
                if (!open)
                {
                    OnConnectionLost();
                    return;
                }
            }

            // Timers run only after the version is confirmed, so host data and list requests never
            // go out over an unconfirmed link.
            if (!sm_started)
            {
                return;
            }

            if (sm_registered)
            {
                // The first update after a successful registration comes HostDataUpdateTime
                // seconds later, because the answer handler sets this timer.
                sm_hostDataTime -= deltaTime;
                if (sm_hostDataTime <= 0f)
                {
                    sm_hostDataTime = HostDataUpdateTime;
                    SendHostData();
                }
            }

            if (sm_hostListGameType >= 0)
            {
                // RequireHostList sets the timer to 0, so the first request goes out on the next
                // started Update and then every HostListUpdateTime seconds.
                sm_hostListTime -= deltaTime;
                if (sm_hostListTime <= 0f)
                {
                    sm_hostListTime = HostListUpdateTime;
                    CmdRequestHostListDesc request = CmdDesc.Get<CmdRequestHostListDesc>();
                    request.GameType = sm_hostListGameType;
                    SendNow(request);
                }
            }
        }

        /// <summary>
        /// Sends the command to the master server, or keeps it until the link is up.
        /// </summary>
        public static void Send(CmdDesc cmd)
        {
            if (sm_started)
            {
                SendNow(cmd);
            }
            else if (sm_running)
            {
                // A copy waits, so later changes to the shared description do not reach it.
                sm_waiting.Enqueue(Copy(cmd));
            }
        }

        /// <summary>
        /// Registers this game as a host; EventRegisterHostSuccess (with the game server's
        /// address) or EventRegisterHostReject follows. The registration is made again when the
        /// link comes back after a loss.
        /// </summary>
        public static void RegisterHost(HostInfo hostInfo)
        {
            sm_hostInfo = hostInfo;
            sm_registered = false;
            sm_registering = true;
            // The client starts again on its own only if a previous Start left an adapter and the
            // address is still set.
            if (!sm_running && sm_adapter != null && !string.IsNullOrEmpty(IpAddress))
            {
                Start(sm_adapter);
            }
            // If the link is not confirmed yet, OnConnected sends the registration, since
            // sm_registering is now set.
            if (sm_started)
            {
                SendRegistration();
            }
        }

        /// <summary>
        /// Asks for the hosts of this game type every HostListUpdateTime seconds, until
        /// StopRequiringHostList.
        /// </summary>
        public static void RequireHostList(int gameType)
        {
            sm_hostListGameType = gameType;
            sm_hostListTime = 0f;
        }

        public static void StopRequiringHostList()
        {
            sm_hostListGameType = -1;
        }

        /// <summary>
        /// Asks for a game of the adapter's game type: EventGameFound, EventHostsFound (hosts to
        /// ping, answered with FindGameByPing) or EventGameNotFound follows.
        /// </summary>
        public static void FindGame(int mpuId, string mpuToken)
        {
            CmdFindGameDesc find = CmdDesc.Get<CmdFindGameDesc>();
            find.MpuID = mpuId;
            find.MpuToken = mpuToken ?? string.Empty;
            // -1 is sent as the game type when no adapter has been given.
            find.GameType = sm_adapter != null ? sm_adapter.GetCurrentGameType() : -1;
            sm_finding = true;
            Send(find);
        }

        /// <summary>
        /// Answers EventHostsFound with the time each host took to answer a ping.
        /// </summary>
        public static void FindGameByPing(int mpuId, string mpuToken, Dictionary<IpAddres, int> pings)
        {
            CmdFindGameByPingDesc find = CmdDesc.Get<CmdFindGameByPingDesc>();
            find.MpuID = mpuId;
            find.MpuToken = mpuToken ?? string.Empty;
            find.GameType = sm_adapter != null ? sm_adapter.GetCurrentGameType() : -1;
            // Both lists are cleared first, so only this call's pings are sent.
            find.Hosts.Clear();
            find.PingTime.Clear();
            // Hosts and PingTime are filled in the same pass, so the entries at one index belong
            // together.
            foreach (KeyValuePair<IpAddres, int> ping in pings)
            {
                find.Hosts.Add(ping.Key);
                find.PingTime.Add(ping.Value);
            }
            find.HostCount = find.Hosts.Count;
            sm_finding = true;
            Send(find);
        }

        /// <summary>
        /// Answers to a search after this are not passed on.
        /// </summary>
        public static void CanselFindGame()
        {
            sm_finding = false;
        }

        private static void BeginConnect()
        {
            // Any earlier socket or pending connect is dropped before the new attempt.
            CloseSocket();
            sm_connectingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IPAddress address;
                // A literal IP address is used as it is; any other text goes to the overload that
                // takes a host name.
                sm_connectTask = IPAddress.TryParse(IpAddress, out address)
                    ? sm_connectingSocket.ConnectAsync(address, Port)
                    : sm_connectingSocket.ConnectAsync(IpAddress, Port);
            }
            catch (Exception exception)
            {
                Logger.LogWarning(MasterServerCommands.LogLayerConnection, "Can't connect to master server: " + exception.Message);
                OnConnectFailed();
            }
        }

        private static void FinishConnect()
        {
            // Called on each Update until the task completes; the connect never blocks the caller.
            if (!sm_connectTask.IsCompleted)
            {
                return;
            }
            // The task is cleared before the result is checked, so each completed attempt is
            // handled only once.
            Task task = sm_connectTask;
            sm_connectTask = null;
            // A task that finished without faulting still counts as failed if the socket reports
            // no connection.
            if (task.IsFaulted || task.IsCanceled || !sm_connectingSocket.Connected)
            {
                OnConnectFailed();
                return;
            }
            sm_socket = new FramedSocket(sm_connectingSocket);
            sm_connectingSocket = null;
            CmdConnectToMasterServerDesc hello = CmdDesc.Get<CmdConnectToMasterServerDesc>();
            hello.SomeData = ProtocolVersion;
            // The hello goes out through SendNow, because Send would queue it until the client is
            // started, and that needs this hello first.
            SendNow(hello);
        }

        private static void OnConnectFailed()
        {
            CloseSocket();
            if (sm_everStarted)
            {
                // The link was up before: keep trying.
                sm_reconnectTime = ReconnectTime;
                return;
            }
            Logger.LogWarning(MasterServerCommands.LogLayerConnection, "Master server " + IpAddress + ":" + Port + " is not reachable.");
            // The first failure ends the run, so Update does nothing until Start is called again.
            sm_running = false;
            EventClientConnectFailed.SafeInvoke();
        }

        private static void OnConnectionLost()
        {
            CloseSocket();
            // sm_running stays true, so Update counts down and reconnects; the host list request
            // and the search state are kept.
            sm_started = false;
            sm_registered = false;
            // A host that was given before keeps its registration pending across the loss.
            sm_registering = sm_hostInfo != null;
            sm_reconnectTime = ReconnectTime;
            Logger.LogWarning(MasterServerCommands.LogLayerConnection, "Connection to master server lost.");
            EventConnectionLost.SafeInvoke();
        }

        private static void OnReceived(CmdDesc cmd)
        {
            CmdConnectedToMasterServerDesc connected = cmd as CmdConnectedToMasterServerDesc;
            if (connected != null)
            {
                OnConnected(connected.Version);
                return;
            }

            CmdGameFoundDesc found = cmd as CmdGameFoundDesc;
            if (found != null)
            {
                // Answers that arrive when no search is going on, or after CanselFindGame, are
                // dropped.
                if (!sm_finding)
                {
                    return;
                }
                // Only a found game ends the search; after a not-found answer sm_finding stays
                // set, so later answers are still passed on.
                if (found.GameFound)
                {
                    sm_finding = false;
                    EventGameFound.SafeInvoke(found.HostInfo);
                }
                else
                {
                    EventGameNotFound.SafeInvoke();
                }
                return;
            }

            CmdHostsFoundDesc hosts = cmd as CmdHostsFoundDesc;
            if (hosts != null)
            {
                if (sm_finding)
                {
                    // The hosts are passed in a new list, so the handler does not hold the
                    // command's own list.
                    EventHostsFound.SafeInvoke(new List<IpAddres>(hosts.HostsInfo));
                }
                return;
            }

            CmdRegisterHostAnswerDesc answer = cmd as CmdRegisterHostAnswerDesc;
            if (answer != null)
            {
                sm_registering = false;
                if (answer.RegisterHostAnswer == CmdRegisterHostAnswerDesc.RegisterHostResult.Success)
                {
                    sm_registered = true;
                    // The first host data update comes HostDataUpdateTime seconds after this
                    // point.
                    sm_hostDataTime = HostDataUpdateTime;
                    EventRegisterHostSuccess.SafeInvoke(answer.HTTPServerUrl);
                }
                else
                {
                    EventRegisterHostReject.SafeInvoke();
                }
                return;
            }

            CmdHostListDesc list = cmd as CmdHostListDesc;
            if (list != null)
            {
                EventHostListReceived.SafeInvoke(new List<HostInfo>(list.HostList));
                return;
            }

            CmdGameListDesc games = cmd as CmdGameListDesc;
            if (games != null)
            {
                EventGameListReceived.SafeInvoke(new List<CmdGameListDesc.GameInfo>(games.GameInfos));
            }
        }

        private static void OnConnected(int version)
        {
            // On a mismatch the client stops without going through Stop, so EventClientStopped is
            // not raised and nothing is unregistered.
            if (version != ProtocolVersion)
            {
                Logger.LogWarning(MasterServerCommands.LogLayer, "Master server speaks version " + version + ", this client " + ProtocolVersion + ".");
                CloseSocket();
                sm_running = false;
                EventOldVersion.SafeInvoke();
                return;
            }

            // Read before sm_everStarted is set, so it is true only for a start after an earlier
            // start in this run.
            bool restored = sm_everStarted;
            sm_started = true;
            sm_everStarted = true;
            // Waiting commands go out before the registration and before the event is raised, in
            // the order they were queued.
            while (sm_waiting.Count > 0)
            {
                CmdDesc waiting = sm_waiting.Dequeue();
                if (waiting != null)
                {
                    SendNow(waiting);
                }
            }
            // A pending registration is sent here only on the first start of a run; after a
            // restore sm_registering stays set and nothing is sent from here.
            if (sm_registering && sm_hostInfo != null && !restored)
            {
                SendRegistration();
            }
            (restored ? EventClientRestored : EventClientStarted).SafeInvoke();
        }

        private static void SendRegistration()
        {
            CmdRegisterHostDesc register = CmdDesc.Get<CmdRegisterHostDesc>();
            register.HostInfo = sm_hostInfo;
            SendNow(register);
        }

        private static void SendHostData()
        {
            if (sm_adapter == null)
            {
                return;
            }
            CmdUpdateHostDesc update = CmdDesc.Get<CmdUpdateHostDesc>();
            try
            {
                // The timer was already reset in Update, so after an exception the next try comes
                // one HostDataUpdateTime later.
                update.PlayersCount = sm_adapter.GetPlayersCount();
                update.PlayersLimit = sm_adapter.GetPlayersLimit();
            }
            catch (NullReferenceException)
            {
                // No session to count yet.
                return;
            }
            SendNow(update);
        }

        private static void SendNow(CmdDesc cmd)
        {
            // Without a socket the command is dropped, not queued; queuing happens only in Send.
            if (sm_socket == null)
            {
                return;
            }
            // A failed send counts as a lost link, which can also happen inside a handler called
            // from Update.
            if (!sm_socket.Send(CmdDesc.Pack(cmd)))
            {
                OnConnectionLost();
            }
        }

        private static CmdDesc Copy(CmdDesc cmd)
        {
            // The command type needs a public parameterless constructor, or
            // Activator.CreateInstance throws.
            CmdDesc copy = (CmdDesc)Activator.CreateInstance(cmd.GetType());
            DataReader reader = new DataReader();
            byte[] packed = CmdDesc.Pack(cmd);
            // The first four bytes of the packed form are skipped, and ReadFrom fills the new
            // instance from the rest.
            reader.Init(packed, 4);
            copy.ReadFrom(reader);
            return copy;
        }

        private static void CloseSocket()
        {
            if (sm_socket != null)
            {
                sm_socket.Close();
                sm_socket = null;
            }
            if (sm_connectingSocket != null)
            {
                sm_connectingSocket.Close();
                sm_connectingSocket = null;
            }
            // A pending connect task is dropped without being checked again, so its result is
            // never handled.
            sm_connectTask = null;
        }
    }
}
