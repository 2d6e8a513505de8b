/*
 * Tests joining a multiplayer game over the network. One test finds a ranked game server through a
 * master server and joins its lobby. The other checks that the Chord host's delay watch keeps a
 * friend who keeps sending and drops one who falls silent. Both drive the Unity loop by hand,
 * calling Application.RunFrame with short sleeps until an expected event arrives or a limit runs
 * out. Command descriptions are loaded once in the static constructor, before any command is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LORROTEC.MultiplayerCommands;
using SM_MasterServer;
using SM_NetworkCore;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    [Collection("Network")]
    public class RealtimeJoinTests
    {
        static RealtimeJoinTests()
        {
            CmdDesc.LoadDescs(new MultiplayerCommands());
        }

        [Fact]
        public void RankedPlayerFindsTheGameServerAndJoinsItsLobby()
        {
            // The game's ranked server runs as its own program (a process has one
            // MultiPlayerManager), with its own HOME, registered with the master server stand-in.
            MasterServerStandIn.MasterServer server = new MasterServerStandIn.MasterServer();
            // The master server is started with port 0, and the port it reports afterwards is
            // passed to both the game server and the client.
            server.Start(0);
            // A unique temporary HOME and TMPDIR keep the game server's files apart from this
            // process's save and from other runs.
            string home = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            start.ArgumentList.Add(server.Port.ToString());
            start.ArgumentList.Add("PvP");
            start.Environment["HOME"] = home;
            start.Environment["TMPDIR"] = home;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            Process gameServer = Process.Start(start);
            // The host listens only once the master has answered its registration: the search
            // starts after the game server says so, as the README's order by hand has it.
            ManualResetEventSlim listening = new ManualResetEventSlim();
            gameServer.OutputDataReceived += (sender, line) =>
            {
                if (line.Data != null && line.Data.Contains("listening on port"))
                {
                    listening.Set();
                }
            };
            // Both streams are redirected, so both are read asynchronously. The stderr lines are
            // dropped, but reading them keeps the child from blocking on a full pipe.
            gameServer.ErrorDataReceived += (sender, line) => { };
            gameServer.BeginOutputReadLine();
            gameServer.BeginErrorReadLine();

            // The player in the main menu searches as RealtimeMenu does. The GameManager is in the
            // main menu's state before the first frame, which still runs on the level found: it does
            // not take that level for a battle scene, whatever state an earlier test left.
            string level = UnityEngine.Application.loadedLevelName;
            GameManager game = SingletonGameObject<GameManager>.Instance;
            // The game state is read through reflection, forced to MainMenu and restored in
            // finally.
            object stateBefore = MultiplayerTests.sm_gameState.GetValue(game);
            MultiplayerTests.sm_gameState.SetValue(game, GameManager.State.MainMenu);
            UnityEngine.Application.LoadLevel("MainMenu");
            UnityEngine.Application.RunFrame();
            SingletonManual<ScenarioManager>.FreeInstance();
            MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
            manager.GlobalMasterServerDesc.MasterServerIp = "127.0.0.1";
            manager.GlobalMasterServerDesc.MasterServerPort = server.Port;
            manager.SetGameMode(MultiPlayerManager.GameMode.PvP, MultiPlayerManager.GameType.Ranked);
            List<string> received = new List<string>();
            List<string> sent = new List<string>();
            CmdConnectAnswerDesc.CanConnectResult? answer = null;
            try
            {
                Assert.True(listening.Wait(TimeSpan.FromSeconds(30)), "the game server never listened");
                // FindGame works asynchronously, and its Complete flag only moves as frames run,
                // so the loop pumps frames for up to 30 s.
                MultiPlayerAsync.FindGameController search = manager.FindGame();
                Stopwatch clock = Stopwatch.StartNew();
                while (!search.Complete && clock.Elapsed.TotalSeconds < 30)
                {
                    UnityEngine.Application.RunFrame();
                    Thread.Sleep(10);
                }
                Assert.Equal(MultiPlayerAsync.FindGameController.GameFoundResult.Found, search.GameFound);
                Assert.Equal(manager.GetCurrentGameType(), search.HostInfo.GameType);

                // The handlers are attached after Connect but before any further frame runs, so
                // the exchange driven by the frames below is recorded.
                manager.Connect(search.HostInfo, false);
                manager.Connection.EventCmdReceived += cmd =>
                {
                    received.Add(cmd.GetType().Name);
                    if (cmd is CmdConnectAnswerDesc)
                    {
                        answer = ((CmdConnectAnswerDesc)cmd).CanConnect;
                    }
                };
                manager.Connection.EventCmdSended += (cmd, to) => sent.Add(cmd.GetType().Name);
                // Runs up to 1000 frames with 5 ms sleeps and stops once the start-loading command
                // arrives, which is the last step of the join this test expects.
                for (int i = 0; i < 1000 && !received.Contains("CmdStartLoadingDesc"); ++i)
                {
                    UnityEngine.Application.RunFrame();
                    Thread.Sleep(5);
                }

                Assert.Equal(CmdConnectAnswerDesc.CanConnectResult.CanConnectOK, answer);
                Assert.Contains("CmdConnectDesc", sent);
                Assert.Contains("CmdStartLoadingDesc", received);
                // The session's local id must equal the connection's, and the lobby must include a
                // player whose id is the server's.
                Assert.Equal(manager.Connection.LocalId, manager.GetCurSession().LocalPlayerId);
                Assert.Contains(manager.GetCurSession().GetLobby().Players, p => p.Id == manager.Connection.ServerId);
            }
            finally
            {
                // The start-loading took the player to the arena, whose scene content is not
                // written: the session, the loading screen and the scenario go, and the level found
                // is back.
                manager.StopConnection();
                SingletonGameObject<LoadingScreen>.FreeInstance();
                SingletonManual<ScenarioManager>.FreeInstance();
                SingletonGameObject<MessageBoardManager>.Instance.ClickCancel();
                UnityEngine.Application.LoadLevel(level);
                UnityEngine.Application.RunFrame();
                MultiplayerTests.sm_gameState.SetValue(game, stateBefore);
                // The master client is stopped before its server. The game server process is
                // killed and awaited so that its HOME can be deleted.
                MasterServerClient.Stop();
                gameServer.Kill();
                gameServer.WaitForExit();
                Directory.Delete(home, true);
                server.Stop();
            }
        }

        [Fact]
        public void FriendHeardFromWithinTheDelayStaysOnTheChordHost()
        {
            // The host allows at most 0.3 s without a command, and its clock moves only through
            // the Tick calls below.
            ChordNetworkConnection host = SdkTests.StartChordNode(new TestGame { MaxDelay = 0.3f, PingTime = 0f });
            ChordChannel hostNode = host.Channel;
            host.StartHost(new HostInfo());
            ChordNetworkConnection friend = SdkTests.StartChordNode(new TestGame { PingTime = 0f });
            ChordChannel friendNode = friend.Channel;
            List<int> left = new List<int>();
            host.EventPlayerDisconnected += id => left.Add(id);
            try
            {
                friend.Connect(hostNode.NodeName, 0, false);
                for (int i = 0; i < 200 && friend.State != NetworkState.Connected; ++i)
                {
                    UnityEngine.Application.RunFrame();
                    Thread.Sleep(5);
                }
                // This is the id the host is expected to report when it drops the friend.
                int id = friend.LocalId;

                // A command every 0.1 s of the host's clock, 1 s in all: three times the delay.
                for (int i = 0; i < 10; ++i)
                {
                    friend.Send(CmdDesc.Get<CmdLevelLoadedDesc>());
                    // Frames run until the host has taken the command and its delay for this
                    // player is back at 0, so each 0.1 s tick starts from a fresh count.
                    for (int j = 0; j < 200 && host.DelayController.GetPlayerDelayIn(id) > 0f; ++j)
                    {
                        UnityEngine.Application.RunFrame();
                        Thread.Sleep(1);
                    }
                    host.Tick(0.1f);
                }
                Assert.Empty(left);

                // With no command sent, a single 0.3 s tick reaches MaxDelay, and the host drops
                // exactly this player.
                host.Tick(0.3f);
                Assert.Equal(new[] { id }, left);
            }
            finally
            {
                SdkTests.StopChordNode(host, hostNode);
                SdkTests.StopChordNode(friend, friendNode);
            }
        }
    }
}
