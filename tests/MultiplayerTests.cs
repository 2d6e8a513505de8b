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
    public class TestSetStateHandler : CmdHandler<CmdSetStateDesc>
    {
        public static readonly List<string> Executed = new List<string>();

        public override bool Validate()
        {
            return base.Validate() && m_desc.Action < 34;
        }

        public override void Execute()
        {
            base.Execute();
            Executed.Add(m_desc.From + ":" + m_desc.HumanIndex + ":" + m_desc.Action + ":" + m_desc.Value);
        }
    }

    public class TestGame : NetworkConnection.INetworkAdapter, MasterServerClient.IAdapter
    {
        private int m_nextId = 2;

        public int GenNewId() { return m_nextId++; }
        public float GetMaxDelayForPlayer(int playerId) { return 30f; }
        public float GetTimeToPing() { return 3f; }
        public int GetPlayersCount() { return 1; }
        public int GetPlayersLimit() { return 4; }
        public int GetCurrentGameType() { return 2; }
    }

    [Collection("Network")]
    public class MultiplayerTests
    {
        static MultiplayerTests()
        {
            CmdDesc.LoadDescs(new MultiplayerCommands());
            CmdDesc.LoadHandlers(typeof(MultiplayerTests).Assembly);
        }

        private static void Pump(Func<bool> done, params NetworkConnection[] connections)
        {
            for (int i = 0; i < 500 && !done(); ++i)
            {
                foreach (NetworkConnection connection in connections)
                {
                    connection.Tick(0.01f);
                }
                Thread.Sleep(5);
            }
        }

        private static void PumpMasterServer(Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); ++i)
            {
                MasterServerClient.Update(0.01f);
                Thread.Sleep(5);
            }
        }

        private static SocketNetworkConnection NewConnection()
        {
            SocketNetworkConnection connection = new SocketNetworkConnection(new TestGame());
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
            host.EventPlayerConnected += info => joined = info.ID;
            try
            {
                host.StartHost(new HostInfo());
                client.Connect("127.0.0.1", host.ListenPort, false);
                Pump(() => client.State == NetworkState.Connected && joined > 0, host, client);

                Assert.True(client.IsValid());
                Assert.Equal(joined, client.LocalId);
                Assert.Equal(host.LocalId, client.ServerId);

                TestSetStateHandler.Executed.Clear();
                CmdSetStateDesc desc = CmdDesc.Get<CmdSetStateDesc>();
                desc.HumanIndex = 1;
                desc.Action = 5;
                desc.Value = 0.5f;
                client.Send(desc);
                desc.Action = 99;
                host.Send(desc, joined);
                desc.Action = 7;
                host.Send(desc, joined);
                Pump(() => TestSetStateHandler.Executed.Count >= 2, host, client);

                Assert.Equal(new[] { joined + ":1:5:0.5", host.LocalId + ":1:7:0.5" }, TestSetStateHandler.Executed);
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

            host.StartHost(new HostInfo());
            client.Connect("127.0.0.1", host.ListenPort, false);
            second.Connect("127.0.0.1", host.ListenPort, false);
            Pump(() => client.IsValid() && second.IsValid() && host.ConnectedPlayers == 2, host, client, second);
            int secondId = second.LocalId;

            second.Disconnect();
            Pump(() => left.Count == 1, host, client);
            host.Disconnect();
            Pump(() => dropped, client);

            Assert.Equal(new[] { secondId }, left);
            Assert.True(dropped);
            Assert.False(client.IsValid());
        }

        [Fact]
        public void FindingAGameReturnsTheRegisteredHostOrNone()
        {
            MasterServerStandIn.MasterServer server = new MasterServerStandIn.MasterServer();
            server.Start(0);
            HostInfo found = null;
            bool notFound = false;
            string registered = null;
            Action<HostInfo> onFound = info => found = info;
            Action onNotFound = () => notFound = true;
            Action<string> onRegistered = url => registered = url;
            MasterServerClient.EventGameFound += onFound;
            MasterServerClient.EventGameNotFound += onNotFound;
            MasterServerClient.EventRegisterHostSuccess += onRegistered;
            try
            {
                MasterServerClient.IpAddress = "127.0.0.1";
                MasterServerClient.Port = server.Port;
                MasterServerClient.Start(new TestGame());
                PumpMasterServer(() => MasterServerClient.IsStarted);

                IGMasterServerClient.FindGameAsync(7, "token");
                PumpMasterServer(() => notFound);
                Assert.True(notFound);
                Assert.Null(found);

                IGHostInfo host = new IGHostInfo { HostName = "arena host", Guid = "g-1", PlayersCount = 1, PlayersLimit = 4, Port = 27005, GameType = 2, ArenaType = 3 };
                MasterServerClient.RegisterHost(host);
                PumpMasterServer(() => registered != null);
                IGMasterServerClient.FindGameAsync(7, "token");
                PumpMasterServer(() => found != null);

                IGHostInfo game = Assert.IsType<IGHostInfo>(found);
                Assert.Equal("g-1", game.Guid);
                Assert.Equal(3, game.ArenaType);
                Assert.Equal(27005, game.Port);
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
    }
}
