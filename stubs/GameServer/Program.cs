// Stands in for the game's server: runs the stand-in alone on 127.0.0.1 (--port N, or env SNIPER_SERVER_PORT; none or 0 = a free port), keeping what it holds in env SNIPER_SERVER_FILE (default gameserver.json in its working folder).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string setting = Environment.GetEnvironmentVariable("SNIPER_SERVER_PORT");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    setting = args[i + 1];
                }
            }
            if (!string.IsNullOrEmpty(setting) && (!int.TryParse(setting, out port) || port < 0 || port > 65535))
            {
                Console.Error.WriteLine("GameServer: bad port '" + setting + "'");
                return 2;
            }

            string file = Environment.GetEnvironmentVariable("SNIPER_SERVER_FILE");
            Server server = new Server(string.IsNullOrEmpty(file) ? "gameserver.json" : file);
            server.Log = Console.Out;
            server.Start(port);
            Console.WriteLine("GameServer listening on " + server.Url);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
