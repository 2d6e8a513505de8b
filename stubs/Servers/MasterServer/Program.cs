// Stand-in for the game's master server: runs MasterServer on 127.0.0.1 until Enter or the
// process ends. Usage: MasterServer [port] (27001 when none is given).
using System;
using System.Threading;

namespace MasterServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 27001;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: MasterServer [port]");
                return 2;
            }

            MasterServer server = new MasterServer();
            server.Start(port);
            Console.WriteLine("Master server stand-in listening on 127.0.0.1:" + server.Port);

            if (Console.IsInputRedirected)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Console.ReadLine();
            server.Stop();
            return 0;
        }
    }
}
