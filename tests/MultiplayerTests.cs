/*
 * Exercises the multiplayer stack from several sides: socket connections between a host and
 * clients on loopback, moved forward by ticking them by hand, command descriptions packed and
 * unpacked, the static master server client against an in-process master server, and the
 * Unity-side managers driven frame by frame. Each test changes shared state such as the static
 * CmdDesc.NetworkChecker, the MasterServerClient's settings and events, static command events,
 * loaded levels and singletons. Most tests put that state back in finally blocks so later tests
 * start clean. The xunit "Network" collection keeps these tests from running in parallel with each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LORROTEC.MultiplayerCommands;
using SM_MasterServer;
using SM_NetworkCore;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// Adapter for both the socket connection and the master server client that answers with fixed
    /// values. GenNewId returns 2 on its first call, then 3, and so on, separately for each
    /// instance.
    /// </summary>
    public class TestGame : NetworkConnection.INetworkAdapter, MasterServerClient.IAdapter
    {
        private int m_nextId = 2;

        /// <summary>
        /// Public so a test can shorten the timeout; the silent-client test sets 0.2 seconds on the
        /// host's game and a ping time of 0.
        /// </summary>
        public float MaxDelay = 30f;
        public float PingTime = 3f;

        public int GenNewId() { return m_nextId++; }
        public float GetMaxDelayForPlayer(int playerId) { return MaxDelay; }
        public float GetTimeToPing() { return PingTime; }
        public int GetPlayersCount() { return 1; }
        public int GetPlayersLimit() { return 4; }
        public int GetCurrentGameType() { return 2; }
    }

    [Collection("Network")]
    public class MultiplayerTests
    {
        /// <summary>
        /// Registers the multiplayer descriptions and their handlers once, before any test of this
        /// class runs, so CmdDesc.Get and Unpack know the command types used below.
        /// </summary>
        static MultiplayerTests()
        {
            CmdDesc.LoadDescs(new MultiplayerCommands());
            CmdDesc.LoadHandlers(typeof(CmdLevelLoaded).Assembly);
        }

        /// <summary>
        /// Runs up to 500 rounds, each ticking every connection by 0.01 seconds and then sleeping 5
        /// ms so socket traffic can arrive, and stops early once done returns true. It never fails
        /// on its own when the limit is reached; the asserts after it do.
        /// </summary>
        private static void Pump(Func<bool> done, params NetworkConnection[] connections)
        {
            for (int i = 0; i < 500 && !done(); ++i)
            {
                foreach (NetworkConnection connection in connections)
                {
                    // Each side runs its handlers as the process it stands for.
                    CmdDesc.NetworkChecker = connection;
                    // NetworkChecker is one static, so it is set again right before each
                    // connection ticks, or handlers would judge their role by the side that ticked
                    // last.
                    connection.Tick(0.01f);
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Same bounded loop for the static master server client, which has no connection object to
        /// pass in.
        /// </summary>
        private static void PumpMasterServer(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); ++i)
            {
                MasterServerClient.Update(0.01f);
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Init runs before anything else is done with the connection, and every received command
        /// is run through its own Handle, so handlers execute on the receiving side as they would
        /// in the game.
        /// </summary>
        private static SocketNetworkConnection NewConnection(TestGame game = null)
        {
            SocketNetworkConnection connection = new SocketNetworkConnection(game ?? new TestGame());
            connection.Init();
            connection.EventCmdReceived += cmd => cmd.Handle();
            return connection;
        }

        [Fact]
        public void HostAndClientExchangeCommandsHandledOnTheOtherSide()
        {
            SocketNetworkConnection host = NewConnection();
            SocketNetworkConnection client = NewConnection();
            int joined = -1;
            // The host reports the id it gave the joining client; -1 marks that no join has been
            // seen yet.
            host.EventPlayerConnected += info => joined = info.ID;
            try
            {
                host.StartHost(new HostInfo());
                // Connects to the port the host actually listens on, read after StartHost, over
                // loopback.
                client.Connect("127.0.0.1", host.ListenPort, false);
                Pump(() => client.State == NetworkState.Connected && joined > 0, host, client);

                Assert.True(client.IsValid());
                // The id the host announced must be the one the client took as its own, and the
                // client must see the host's id as its server.
                Assert.Equal(joined, client.LocalId);
                Assert.Equal(host.LocalId, client.ServerId);

                List<string> loaded = new List<string>();
                // Records the sender and player id of every executed level-loaded command, e.g.
                // "2:77" when client 2 sends player 77.
                Action<CmdLevelLoadedDesc> onLoaded = cmd => loaded.Add(cmd.From + ":" + cmd.PlayerId);
                // The event is static, so the handler is removed in finally to keep it out of
                // later tests.
                CmdLevelLoaded.EventExecute += onLoaded;
                try
                {
                    // One description instance is reused and changed between the three sends, so
                    // the expected list holds only if each Send takes the field values at the time
                    // it is called.
                    CmdLevelLoadedDesc desc = CmdDesc.Get<CmdLevelLoadedDesc>();
                    desc.PlayerId = 77;
                    client.Send(desc);
                    // Only a host takes a level-loaded report: the client's handler refuses it.
                    desc.PlayerId = 88;
                    host.Send(desc, joined);
                    desc.PlayerId = 99;
                    client.Send(desc);
                    // Waits for the two reports that reach the host; the report the host sends to
                    // the client adds nothing.
                    Pump(() => loaded.Count >= 2, host, client);
                }
                finally
                {
                    CmdLevelLoaded.EventExecute -= onLoaded;
                }

                // Both entries carry the client's id as sender, in send order, and the 88 sent to
                // the client is absent.
                Assert.Equal(new[] { joined + ":77", joined + ":99" }, loaded);
            }
            finally
            {
                client.DeInit();
                host.DeInit();
            }
        }

        [Fact]
        public void HostDropsASilentClientUnlessItMayWaitLong()
        {
            // Only the host's game has the short 0.2 second limit and no ping wait; the client
            // keeps the defaults.
            TestGame game = new TestGame { MaxDelay = 0.2f, PingTime = 0f };
            SocketNetworkConnection host = NewConnection(game);
            SocketNetworkConnection client = NewConnection(new TestGame());
            List<int> left = new List<int>();
            host.EventPlayerDisconnected += id => left.Add(id);
            try
            {
                host.StartHost(new HostInfo());
                client.Connect("127.0.0.1", host.ListenPort, false);
                Pump(() => client.IsValid() && host.ConnectedPlayers == 1, host, client);
                int id = client.LocalId;

                // From here on only the host ticks, so the client sends nothing and stays silent.
                host.DelayController.NeedPlayerWaitLong(id, 100f);
                // 40 ticks of 0.01 seconds add up to 0.4 seconds, twice the 0.2 second limit, so
                // the player is kept only because it was marked as allowed to wait long.
                for (int i = 0; i < 40; ++i)
                {
                    host.Tick(0.01f);
                }
                Assert.Empty(left);
                // Shows that the delay kept counting to about 0.4 seconds (0.39 allows for float
                // rounding) even though the player was not dropped.
                Assert.True(host.DelayController.GetPlayerDelayIn(id) >= 0.39f);

                host.DelayController.ResetPlayerWaitLong(id);
                // One more host tick with the allowance removed is expected to drop the player,
                // since its delay is already above the limit.
                host.Tick(0.01f);
                // Only the client is ticked now, until it notices that the host has closed the
                // connection.
                Pump(() => !client.IsValid(), client);

                Assert.Equal(new[] { id }, left);
                Assert.False(client.IsValid());
            }
            finally
            {
                client.DeInit();
                host.DeInit();
            }
        }

        [Fact]
        public void ConnectionToNoHostComesBackAsFailed()
        {
            // Binding to port 0 lets the system choose a free port. Stopping the listener right
            // away leaves that port with nothing listening, so the connection attempt is refused.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            SocketNetworkConnection client = NewConnection();
            bool failed = false;
            client.EventFailedToConnect += () => failed = true;
            client.Connect("127.0.0.1", port, false);
            Pump(() => failed, client);

            Assert.True(failed);
            // After the failure the client must be back to Disconnected and must no longer count
            // as a client.
            Assert.Equal(NetworkState.Disconnected, client.State);
            Assert.False(client.IsClient());
        }

        [Fact]
        public void ClientLearnsWhenTheHostShutsDownAndHostWhenClientLeaves()
        {
            SocketNetworkConnection host = NewConnection();
            SocketNetworkConnection client = NewConnection();
            SocketNetworkConnection second = NewConnection();
            bool dropped = false;
            List<int> left = new List<int>();
            client.EventDisconnectedFromServer += () => dropped = true;
            host.EventPlayerDisconnected += id => left.Add(id);

            // No try/finally here: the connections are ended by the test's own Disconnect calls.
            host.StartHost(new HostInfo());
            client.Connect("127.0.0.1", host.ListenPort, false);
            second.Connect("127.0.0.1", host.ListenPort, false);
            Pump(() => client.IsValid() && second.IsValid() && host.ConnectedPlayers == 2, host, client, second);
            int secondId = second.LocalId;

            second.Disconnect();
            // Only the host and the first client are ticked after the second leaves; the host must
            // report exactly one departure.
            Pump(() => left.Count == 1, host, client);
            host.Disconnect();
            // Only the client is ticked until it raises its disconnected-from-server event.
            Pump(() => dropped, client);

            // The host's own shutdown must not add the first client to the list of departed
            // players.
            Assert.Equal(new[] { secondId }, left);
            Assert.True(dropped);
            Assert.False(client.IsValid());
        }

        [Fact]
        public void StartGameCarriesTheRunningGameToAJoiningPlayer()
        {
            // Get returns a shared description instance, so every list is cleared first; entries
            // from an earlier use would otherwise be packed as well.
            CmdStartGameDesc desc = CmdDesc.Get<CmdStartGameDesc>();
            desc.PlayersRespawnData.Clear();
            RespawnData knocked = new RespawnData { m_playerId = 2, m_currentHealth = 40f, m_targetCharacterId = 3, m_activeActions = new List<byte> { 4, 9 } };
            knocked.m_needApplyLastRecievedPunch = true;
            knocked.m_lastRecievedPunch = new PunchInfo { DamageDone = 12f, PunchType = 7, Valid = true, EnemyIndex = 1, WeaponUID = 42 };
            knocked.m_lastRecievedPunch.EnemyIndexes.Add(1);
            desc.PlayersRespawnData.Add(knocked);
            // The second entry has no punch, which tests the empty case: it must read back as
            // null.
            desc.PlayersRespawnData.Add(new RespawnData { m_playerId = 3, m_firstWeaponID = 11, m_targetCharacterId = -1 });
            desc.WeaponsInfo.Clear();
            desc.WeaponsInfo.Add(new WeaponInfo { m_uniqueID = 42, m_id = 11, m_isAttached = true, m_playerID = 3 });
            desc.TrapsInfo.Clear();
            desc.TrapsInfo.Add(new TrapInfo { TrapIndex = 1, State = 2, RemainingTime = 1.5f });
            desc.PlayerProgresses.Clear();
            desc.PlayerProgresses.Add(new PlayerProgress { Id = 2, IsLeader = true, Scores = 300, Wins = 2, Stars = 5 });
            desc.LastWeaponUID = 43;

            // Packs and unpacks in memory only; no connection is involved.
            CmdStartGameDesc read = (CmdStartGameDesc)CmdDesc.Unpack(CmdDesc.Pack(desc));

            Assert.Equal(2, read.PlayersRespawnData.Count);
            RespawnData first = read.PlayersRespawnData[0];
            Assert.True(first.m_needApplyLastRecievedPunch);
            Assert.Equal(12f, first.m_lastRecievedPunch.DamageDone);
            Assert.Equal(42u, first.m_lastRecievedPunch.WeaponUID);
            // TrapIndex is never set on the punch sent, yet 0xFFFF is expected back.
            Assert.Equal(0xFFFF, first.m_lastRecievedPunch.TrapIndex);
            Assert.Equal(new byte[] { 1 }, first.m_lastRecievedPunch.EnemyIndexes);
            Assert.Equal(new byte[] { 4, 9 }, first.m_activeActions);
            Assert.Null(read.PlayersRespawnData[1].m_lastRecievedPunch);
            Assert.Equal(11, read.PlayersRespawnData[1].m_firstWeaponID);
            Assert.Equal(3, read.WeaponsInfo[0].m_playerID);
            Assert.Equal(1.5f, read.TrapsInfo[0].RemainingTime);
            Assert.True(read.PlayerProgresses[0].IsLeader);
            // The u suffixes here and at WeaponUID show that both ids are unsigned.
            Assert.Equal(43u, read.LastWeaponUID);
        }

        [Fact]
        public void FindingAGameReturnsTheRegisteredHostOrNone()
        {
            MasterServerStandIn.MasterServer server = new MasterServerStandIn.MasterServer();
            // Port 0 lets the server take a free port; server.Port is read afterwards for the
            // client.
            server.Start(0);
            HostInfo found = null;
            bool notFound = false;
            string registered = null;
            Action<HostInfo> onFound = info => found = info;
            Action onNotFound = () => notFound = true;
            Action<string> onRegistered = url => registered = url;
            // These events are static, so the handlers are removed in finally.
            MasterServerClient.EventGameFound += onFound;
            MasterServerClient.EventGameNotFound += onNotFound;
            MasterServerClient.EventRegisterHostSuccess += onRegistered;
            try
            {
                // The address and port are set before Start, which then connects with them.
                MasterServerClient.IpAddress = "127.0.0.1";
                MasterServerClient.Port = server.Port;
                MasterServerClient.Start(new TestGame());
                PumpMasterServer(() => MasterServerClient.IsStarted);

                // A search before any host is registered must end in the not-found event, not a
                // found one.
                IGMasterServerClient.FindGameAsync(7, "token");
                PumpMasterServer(() => notFound);
                Assert.True(notFound);
                Assert.Null(found);

                IGHostInfo host = new IGHostInfo { HostName = "arena host", Guid = "g-1", PlayersCount = 1, PlayersLimit = 4, Port = 27005, GameType = 2, ArenaType = 3 };
                MasterServerClient.RegisterHost(host);
                // Waits for the server to confirm the registration before searching again; a
                // search sent earlier could miss the host.
                PumpMasterServer(() => registered != null);
                IGMasterServerClient.FindGameAsync(7, "token");
                PumpMasterServer(() => found != null);

                // The found host must come back as the IGHostInfo subtype with its fields, not as
                // a plain HostInfo.
                IGHostInfo game = Assert.IsType<IGHostInfo>(found);
                Assert.Equal("g-1", game.Guid);
                Assert.Equal(3, game.ArenaType);
                Assert.Equal(27005, game.Port);
                // No address was set on the registered info, yet the found host's address is
                // expected to be the loopback address.
                Assert.Equal("127.0.0.1", game.IpAddres.ToString());
            }
            finally
            {
                MasterServerClient.EventGameFound -= onFound;
                MasterServerClient.EventGameNotFound -= onNotFound;
                MasterServerClient.EventRegisterHostSuccess -= onRegistered;
                MasterServerClient.Stop();
                server.Stop();
            }
        }

        [Fact]
        public void ClientShowsTheRefusalOfTheConnectAnswer()
        {
            // Built without NewConnection, so the host does not handle commands. It only records
            // their type names and sender, and the test writes the host's answer itself.
            SocketNetworkConnection host = new SocketNetworkConnection(new TestGame());
            host.Init();
            List<string> received = new List<string>();
            int clientId = -1;
            host.EventCmdReceived += cmd => { received.Add(cmd.GetType().Name); clientId = cmd.From; };
            host.StartHost(new HostInfo());
            // The client waits in the main menu, where the realtime screen connects; no level's
            // managers are left (other tests may have made one).
            string level = UnityEngine.Application.loadedLevelName;
            UnityEngine.Application.LoadLevel("MainMenu");
            UnityEngine.Application.RunFrame();
            SingletonManual<ScenarioManager>.FreeInstance();
            MultiPlayerManager game = SingletonGameObject<MultiPlayerManager>.Instance;
            // Ranked PvP is chosen so that connecting goes through the manager's normal realtime
            // path.
            game.SetGameMode(MultiPlayerManager.GameMode.PvP, MultiPlayerManager.GameType.Ranked);
            try
            {
                game.Connect(new IGHostInfo { IpAddres = new IpAddres("127.0.0.1"), Port = host.ListenPort }, false);
                // Runs until the manager drops its connection or 1000 frames pass, ticking the
                // host after each frame.
                for (int i = 0; i < 1000 && game.Connection != null; ++i)
                {
                    UnityEngine.Application.RunFrame();
                    host.Tick(0.01f);
                    if (received.Contains("CmdCanConnectDesc"))
                    {
                        // The answer of a host of another version.
                        CmdConnectAnswerDesc answer = CmdDesc.Get<CmdConnectAnswerDesc>();
                        answer.CanConnect = CmdConnectAnswerDesc.CanConnectResult.CanNotConnect_WrongClientVersion;
                        answer.ClientId = clientId;
                        answer.Players.Clear();
                        host.Send(answer, clientId);
                        // Clearing the list keeps the refusal from being sent again on the next
                        // frame.
                        received.Clear();
                    }
                    Thread.Sleep(5);
                }

                // A refused connection leaves the manager with no connection and shows the message
                // for an old protocol version.
                Assert.Null(game.Connection);
                Assert.Equal(MessageBoardManager.Messages.TimeshiftOldProtocolVersion, SingletonGameObject<MessageBoardManager>.Instance.GetMessageType());
            }
            finally
            {
                // Clean-up order: stop the manager's connection, close the host, dismiss the
                // message, then reload the level that was open before the test.
                game.StopConnection();
                host.DeInit();
                SingletonGameObject<MessageBoardManager>.Instance.ClickCancel();
                UnityEngine.Application.LoadLevel(level);
                UnityEngine.Application.RunFrame();
            }
        }

        /// <summary>
        /// Reads GameManager's private m_state by reflection, so a match's state change can be
        /// saved and put back.
        /// </summary>
        internal static readonly System.Reflection.FieldInfo sm_gameState = typeof(GameManager).GetField("m_state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        private static object sm_stateBeforeMatch;
        private static string sm_levelBeforeMatch;

        // A friends match hosted as the game hosts it: the manager on the Chord channel (as the
        // friends screen starts it), then a lobby of the mode, registered with the master server
        // stand-in. The host goes on to its arena, whose scene content is not written.
        private static MultiPlayerManager HostFriendsMatch(MultiPlayerManager.GameMode mode, MasterServerStandIn.MasterServer server)
        {
            // The level and the game state are saved here and restored by EndFriendsMatch; the two
            // must be called as a pair.
            sm_levelBeforeMatch = UnityEngine.Application.loadedLevelName;
            UnityEngine.Application.LoadLevel("MainMenu");
            UnityEngine.Application.RunFrame();
            sm_stateBeforeMatch = sm_gameState.GetValue(SingletonGameObject<GameManager>.Instance);
            MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
            // The scene's inspector fills the default names.
            manager.DefaultNames.Clear();
            manager.DefaultNames.AddRange(new[] { "Gladiator", "Retiarius" });
            // The server takes a free port, and the manager's master server settings point at it
            // before the mode is set and networking starts.
            server.Start(0);
            manager.GlobalMasterServerDesc.MasterServerIp = "127.0.0.1";
            manager.GlobalMasterServerDesc.MasterServerPort = server.Port;
            manager.SetGameMode(mode, MultiPlayerManager.GameType.Friends);
            manager.StartChordNetworking();
            // One frame runs before the lobby is created, so Chord networking is started first.
            UnityEngine.Application.RunFrame();
            manager.CreateLobby((int)GameManager.LevelType.Desert);
            // Waits up to 200 frames until the manager is the server and the loading screen has
            // finished.
            for (int i = 0; i < 200 && (!manager.IsServer() || SingletonGameObject<LoadingScreen>.Instance.IsLoading()); ++i)
            {
                UnityEngine.Application.RunFrame();
                Thread.Sleep(5);
            }
            return manager;
        }

        private static void EndFriendsMatch(MultiPlayerManager manager, MasterServerStandIn.MasterServer server)
        {
            // Stops the connection first, then frees the singletons, reloads the old level and
            // restores the saved state, and finally stops the master server client and the server.
            manager.StopConnection();
            // Without the arena's scene content its start throws and leaves its level-load
            // listeners behind: they go with the loading screen, the scenario as MainManager's goes.
            SingletonGameObject<LoadingScreen>.FreeInstance();
            SingletonManual<ScenarioManager>.FreeInstance();
            UnityEngine.Application.LoadLevel(sm_levelBeforeMatch);
            UnityEngine.Application.RunFrame();
            // Puts back the GameManager state saved by HostFriendsMatch, which hosting the match
            // changed.
            sm_gameState.SetValue(SingletonGameObject<GameManager>.Instance, sm_stateBeforeMatch);
            MasterServerClient.Stop();
            server.Stop();
        }

        [Fact]
        public void FriendsOnTheChordChannelListTheHostOfAFriendsMatch()
        {
            // A friend's device: a node with the finder its manager makes. It joins first, so the
            // host's node is Chord's current one.
            ChordNetworkConnection friend = SdkTests.StartChordNode();
            ChordChannel friendNode = friend.Channel;
            ChordHostFinder finder = new ChordHostFinder(friend);
            MasterServerStandIn.MasterServer server = new MasterServerStandIn.MasterServer();
            MultiPlayerManager host = HostFriendsMatch(MultiPlayerManager.GameMode.Glory, server);
            try
            {
                // Ticks the finder each frame for up to 200 frames until it has at least one host
                // to offer.
                for (int i = 0; i < 200 && finder.PollHostInfo().Length == 0; ++i)
                {
                    UnityEngine.Application.RunFrame();
                    finder.Tick();
                }

                // Exactly one host must be listed, under the host's Chord name and with the Desert
                // arena passed to CreateLobby.
                IGHostInfo listed = Assert.Single(finder.PollHostInfo());
                Assert.Equal(ChordManager.GetName(), listed.Guid);
                Assert.Equal((int)GameManager.LevelType.Desert, listed.ArenaType);
            }
            finally
            {
                // The match ends before the finder and the friend's node are shut down.
                EndFriendsMatch(host, server);
                finder.DeInit();
                SdkTests.StopChordNode(friend, friendNode);
            }
        }

        [Fact]
        public void UnnamedHostOfASurvivalMatchGetsADefaultName()
        {
            // A profile that kept the server's default name is sent unnamed.
            OnlineSettings online = SingletonGameObject<Profile>.Instance.GetOnlineSetting();
            string name = online.PlayerName;
            // The real name is saved and put back in finally.
            online.PlayerName = online.PlayerDefaultName;
            MasterServerStandIn.MasterServer server = new MasterServerStandIn.MasterServer();
            MultiPlayerManager host = HostFriendsMatch(MultiPlayerManager.GameMode.Survival, server);
            try
            {
                // The local player's name in the lobby must be one of the two default names set in
                // HostFriendsMatch.
                Assert.Contains(host.GetCurSession().GetLobby().GetLocalPlayer().Name, host.DefaultNames);
            }
            finally
            {
                EndFriendsMatch(host, server);
                online.PlayerName = name;
            }
        }

        [Fact]
        public void SuicideTakesAKillFromTheScoreAfterOlderKillsAgedOut()
        {
            // Records whether a SceneHelper existed before, so only one made during this test is
            // freed at the end.
            bool hadHelper = SingletonGameObject<SceneHelper>.TryInstance != null;
            MultiPlayerSessionPvPDesc pvpDesc = new MultiPlayerSessionPvPDesc();
            // Sets the private score period to one second by reflection, so kills age out quickly.
            typeof(MultiPlayerSessionPvPDesc).GetField("m_scorePeriod", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(pvpDesc, 1f);
            MultiPlayerSessionServerPvPController pvp = new MultiPlayerSessionServerPvPController();
            pvp.Init(pvpDesc);
            PlayerInfo killer = new PlayerInfo { Id = 2 };
            PlayerInfo victim = new PlayerInfo { Id = 3 };
            pvp.AddPlayer(killer);
            pvp.AddPlayer(victim);

            // The first kill ages out of the one-second score period.
            pvp.PlayerDead(victim, killer);
            for (int i = 0; i < 40; ++i)
            {
                UnityEngine.Application.RunFrame();
            }
            // The kill older than the period no longer counts: the score is 0.
            Assert.Equal(0, pvp.GetPlayerProgress(killer.Id).m_score);

            pvp.PlayerDead(victim, killer);
            // A fresh kill counts 1; the suicide after it takes it away and leaves 0.
            Assert.Equal(1, pvp.GetPlayerProgress(killer.Id).m_score);
            pvp.PlayerDead(killer, killer);
            Assert.Equal(0, pvp.GetPlayerProgress(killer.Id).m_score);

            pvp.RemovePlayer(killer);
            pvp.RemovePlayer(victim);
            if (!hadHelper)
            {
                SingletonGameObject<SceneHelper>.FreeInstance();
            }
        }
    }
}
