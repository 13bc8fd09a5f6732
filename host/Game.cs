// The start: sets the engine stand-in's settings, starts the game server stand-in and registers the two scenes.
using System;
using System.Reflection;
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
        /// Starts the game as a new launch would: fresh game state, the settings, the server stand-in (or the running one
        /// that env SNIPER_SERVER names as 127.0.0.1:port), the scenes, then scene 0.
        /// </summary>
        public static void Start(string dataPath = null)
        {
            if (dataPath != null)
            {
                StandIn.DataPath = dataPath;
            }
            StandIn.Reset();
            PhotonStandIn.Reset();
            Wire.Roots.Clear();
            ResetStatics(typeof(Sniper.ApplicationManager).Assembly);

            ServerAddress = Environment.GetEnvironmentVariable("SNIPER_SERVER");
            if (string.IsNullOrEmpty(ServerAddress) && Server == null)
            {
                Server = new GameServer.Server();
                Server.Start(0);
            }
            if (Server != null)
            {
                ServerAddress = "127.0.0.1:" + Server.Port;
            }
            SetReachable(true);

            StandIn.RegisterScene(0, "menu", MenuScene.Build);
            StandIn.RegisterScene(1, "main", MainScene.Build);
            SceneManager.LoadScene(0);
        }

        /// <summary>Maps (or unmaps) the server's and the reachability check's host names to the server stand-in.</summary>
        public static void SetReachable(bool reachable)
        {
            foreach (string host in ServerHosts)
            {
                StandIn.MapHost(host, ServerAddress);
            }
            if (reachable)
            {
                StandIn.MapHost(ReachabilityHost, ServerAddress);
            }
            else
            {
                StandIn.UnmapHost(ReachabilityHost);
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

        /// <summary>A new launch starts with the game's static state as its initializers leave it.</summary>
        private static void ResetStatics(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
                if (type.TypeInitializer != null)
                {
                    type.TypeInitializer.Invoke(null, null);
                }
            }
        }
    }
}
