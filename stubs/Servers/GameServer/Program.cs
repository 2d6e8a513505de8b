// Stand-in for the game's ranked server, a separate program that is not in this code. It plays
// the engine's part for the game's own host session: MultiPlayerManager pointed at the master
// server on 127.0.0.1, a ranked lobby of the mode over TCP (StartUnityNetworking, CreateLobby)
// that registers with the master server and listens on the port it registered, then frames
// through Application.RunFrame() at the engine's pace until the process ends.
// Usage: GameServer <master-port> [PvP|Glory|Survival] (PvP when no mode is given).
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int masterPort = 0;
            MultiPlayerManager.GameMode mode = MultiPlayerManager.GameMode.PvP;
            if (args.Length < 1 || !int.TryParse(args[0], out masterPort)
                || (args.Length > 1 && (!Enum.TryParse(args[1], out mode) || !Enum.IsDefined(typeof(MultiPlayerManager.GameMode), mode) || mode == MultiPlayerManager.GameMode.Number)))
            {
                System.Console.Error.WriteLine("usage: GameServer <master-port> [PvP|Glory|Survival]");
                return 2;
            }

            // The server's own first scene is not in this code: the session starts from the main
            // menu level, as the friends host does, with GameManager up in it.
            Application.LoadLevel("MainMenu");
            Application.RunFrame();
            SingletonGameObject<GameManager>.InitInstance();
            Application.RunFrame();
            MultiPlayerManager manager = SingletonGameObject<MultiPlayerManager>.Instance;
            // The scene's inspector fills the default names, more than a lobby's players, so
            // each unnamed player finds a free one.
            manager.DefaultNames.AddRange(new[] { "Gladiator", "Retiarius", "Murmillo", "Secutor", "Thraex", "Hoplomachus", "Dimachaerus", "Provocator" });
            manager.GlobalMasterServerDesc.MasterServerIp = "127.0.0.1";
            manager.GlobalMasterServerDesc.MasterServerPort = masterPort;
            manager.SetGameMode(mode, MultiPlayerManager.GameType.Ranked);
            manager.StartUnityNetworking();
            manager.CreateLobby((int)GameManager.LevelType.Desert);
            manager.Connection.EventPlayerConnected += player => System.Console.WriteLine("Game server stand-in: player " + player.ID + " connected");
            manager.Connection.EventPlayerDisconnected += id => System.Console.WriteLine("Game server stand-in: player " + id + " dropped");

            bool listening = false;
            Stopwatch clock = Stopwatch.StartNew();
            for (long frame = 1; ; ++frame)
            {
                Application.RunFrame();
                if (!listening && manager.IsServer())
                {
                    listening = true;
                    System.Console.WriteLine("Game server stand-in: a ranked " + mode + " host (game type " + manager.GetCurrentGameType() + ") registered with the master server at 127.0.0.1:" + masterPort + ", listening on port " + ((SocketNetworkConnection)manager.Connection).ListenPort);
                }
                // Time runs 1/30 s a frame: frames follow the clock, so the game's delays are seconds.
                int wait = (int)(frame * 1000 / 30 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }
    }
}
