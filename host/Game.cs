// The start: sets the engine stand-in's settings, starts the game server stand-in and registers the two scenes.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Game
    {
        /// <summary>The host names the game calls its server by (RequestManager).</summary>
        public static readonly string[] ServerHosts = { "api.gameserver.example", "dev.gameserver.example" };

        /// <summary>The host the reachability check asks (ConnectionChecker).</summary>
        public const string ReachabilityHost = "www.google.com.ua";

        public static GameServer.Server Server { get; private set; }

        /// <summary>"127.0.0.1:port" of the game server stand-in.</summary>
        public static string ServerAddress { get; private set; }

        /// <summary>
        /// Starts the game as a new launch would: fresh stand-ins, the settings, a new server stand-in keeping its players
        /// in the data folder (or the running one that env SNIPER_SERVER names as 127.0.0.1:port), the scenes, then the scene
        /// named ("menu", scene 0, unless told).
        /// </summary>
        public static void Start(string dataPath = null, string scene = "menu")
        {
            if (dataPath != null)
            {
                StandIn.DataPath = dataPath;
            }
            StandIn.Reset();
            PhotonStandIn.Reset();
            Facebook.Unity.FacebookStandIn.Reset();
            GooglePlayGames.PlayGamesStandIn.Reset();
            Wire.Roots.Clear();

            ServerAddress = Environment.GetEnvironmentVariable("SNIPER_SERVER");
            if (string.IsNullOrEmpty(ServerAddress))
            {
                if (Server != null)
                {
                    Server.Stop();
                }
                Server = new GameServer.Server(Path.Combine(StandIn.DataPath, "gameserver.json"));
                Server.Start(0);
            }
            if (Server != null)
            {
                ServerAddress = "127.0.0.1:" + Server.Port;
            }
            SetReachable(true);

            StandIn.RegisterScene(0, "menu", MenuScene.Build);
            StandIn.RegisterScene(1, "main", MainScene.Build);
            StandIn.RegisterScene(2, "test", TestScene.Build);
            SceneManager.LoadScene(scene);
        }

        /// <summary>Maps (or unmaps) the server's and the reachability check's host names to the server stand-in.</summary>
        public static void SetReachable(bool reachable)
        {
            foreach (string host in ServerHosts.Append(ReachabilityHost))
            {
                if (reachable)
                {
                    StandIn.MapHost(host, ServerAddress);
                }
                else
                {
                    StandIn.UnmapHost(host);
                }
            }
        }

        public static void Stop()
        {
            StandIn.Reset();
            if (Server != null)
            {
                Server.Stop();
                Server = null;
            }
        }
    }
}
