/*
 * Tests the SDK-level pieces: Chord connections between two nodes in one process, and the licence
 * check. The helpers drive these by hand. StartChordNode builds, initialises and ticks a
 * connection; RunFrames pumps Unity frames until a condition holds; StopChordNode tears a node
 * down. Each Chord test keeps each connection's channel right after starting it and passes it back
 * in finally, so both nodes are stopped even when an assertion fails.
 */
using System;
using System.Collections;
using LORROTEC.MultiplayerCommands;
using SM_NetworkCore;
using UnityEngine;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    public class SdkTests
    {
        static SdkTests()
        {
            CmdDesc.LoadDescs(new MultiplayerCommands());
        }

        /// <summary>
        /// Checks done before each frame and stops at the first true result, or after limit frames
        /// (20 by default). It does not fail on timeout, so callers assert afterwards.
        /// </summary>
        internal static void RunFrames(Func<bool> done, int limit = 20)
        {
            for (int i = 0; i < limit && !done(); i++)
            {
                Application.RunFrame();
            }
        }

        internal static ChordNetworkConnection StartChordNode(TestGame game = null)
        {
            // Passing no game gives a default TestGame.
            var connection = new ChordNetworkConnection(game ?? new TestGame());
            connection.Init();
            // The first tick starts Chord on this machine and joins the channel.
            connection.Tick(0f);
            return connection;
        }

        internal static void StopChordNode(ChordNetworkConnection connection, ChordChannel node)
        {
            // Selects the given channel before DeInit; callers pass the channel they read right
            // after starting that connection.
            ChordManager.TestOnlySelectNode(node);
            connection.DeInit();
        }

        [Fact]
        public void ChordClientJoinsHostAndItsPingIsAnsweredOverTheChannel()
        {
            ChordNetworkConnection host = StartChordNode();
            ChordChannel hostNode = host.Channel;
            host.StartHost(new HostInfo { HostName = "arena" });

            ChordNetworkConnection client = StartChordNode();
            ChordChannel clientNode = client.Channel;
            bool connected = false;
            CmdDesc answer = null;
            client.EventConnectedToServer += () => connected = true;
            client.EventCmdReceived += cmd => answer = cmd;
            try
            {
                client.Connect(hostNode.NodeName, 0, false);
                // Connect returns while the join is still Connecting, and the rest happens as
                // frames run.
                Assert.Equal(NetworkState.Connecting, client.State);

                RunFrames(() => answer != null);

                Assert.True(connected);
                Assert.True(client.IsClient());
                // The host takes id 1 and the first client id 2. ConnectedPlayers counts the host
                // too, hence 2.
                Assert.Equal(1, client.ServerId);
                Assert.Equal(2, client.LocalId);
                Assert.Equal(2, host.ConnectedPlayers);
                // The client pings the host right after joining; the host's answer comes back.
                Assert.IsType<CmdPingAnswerDesc>(answer);
                Assert.Equal(1, answer.From);
            }
            finally
            {
                StopChordNode(client, clientNode);
                StopChordNode(host, hostNode);
            }
        }

        [Fact]
        public void ChordNodeThatIsNotHostingDeniesTheConnect()
        {
            ChordNetworkConnection idle = StartChordNode();
            ChordChannel idleNode = idle.Channel;
            ChordNetworkConnection client = StartChordNode();
            ChordChannel clientNode = client.Channel;
            bool failed = false;
            client.EventFailedToConnect += () => failed = true;
            try
            {
                client.Connect(idleNode.NodeName, 0, false);

                RunFrames(() => failed);

                Assert.True(failed);
                Assert.Equal(NetworkState.Disconnected, client.State);
                // A refused connect leaves LocalId at -1 and the state Disconnected.
                Assert.Equal(-1, client.LocalId);
            }
            finally
            {
                StopChordNode(client, clientNode);
                StopChordNode(idle, idleNode);
            }
        }

        [Fact]
        public void ChordHostKickEndsTheClientSession()
        {
            ChordNetworkConnection host = StartChordNode();
            ChordChannel hostNode = host.Channel;
            host.StartHost(new HostInfo { HostName = "arena" });
            ChordNetworkConnection client = StartChordNode();
            ChordChannel clientNode = client.Channel;
            bool connected = false;
            bool dropped = false;
            client.EventConnectedToServer += () => connected = true;
            client.EventDisconnectedFromServer += () => dropped = true;
            try
            {
                client.Connect(hostNode.NodeName, 0, false);
                RunFrames(() => connected);

                host.Kick(client.LocalId);
                RunFrames(() => dropped);

                Assert.True(dropped);
                Assert.Equal(NetworkState.Disconnected, client.State);
                // After the kick, only the host is still counted.
                Assert.Equal(1, host.ConnectedPlayers);
            }
            finally
            {
                StopChordNode(client, clientNode);
                StopChordNode(host, hostNode);
            }
        }

        [Fact]
        public void LicenceCheckIsRefusedAndStaysInForce()
        {
            SecurityManager security = new SecurityManager();

            // A new SecurityManager is checked at once, and the result is expected in State as
            // soon as CheckLicense returns, with no frames run.
            security.CheckLicense();
            Assert.Equal(SecurityManager.LicenseState.NotLicensed, security.State);

            // A later check asks again and is refused again.
            security.CheckLicense();
            Assert.Equal(SecurityManager.LicenseState.NotLicensed, security.State);
        }
    }
}
