// The start: sets the engine stand-in's settings, starts the game server stand-in and registers the two scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
        /// Starts the game as a new launch would: fresh game state, the settings, a new server stand-in keeping its players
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
            ResetStatics(typeof(Sniper.ApplicationManager).Assembly);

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

        private static List<KeyValuePair<FieldInfo, object>> _launchState;

        /// <summary>
        /// A new launch starts with the game's static state as its static constructors leave it: the first start records
        /// that state (the static fields, and the collections inside the objects they hold), later starts put it back.
        /// </summary>
        private static void ResetStatics(Assembly assembly)
        {
            if (_launchState == null)
            {
                _launchState = new List<KeyValuePair<FieldInfo, object>>();
                foreach (Type type in assembly.GetTypes())
                {
                    if (!type.IsGenericTypeDefinition)
                    {
                        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    }
                }
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (FieldInfo field in StaticFields(type))
                    {
                        object value = field.GetValue(null);
                        _launchState.Add(new KeyValuePair<FieldInfo, object>(field, value));
                        if (value != null && value.GetType().Assembly == assembly)
                        {
                            foreach (FieldInfo inner in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                            {
                                _launchState.Add(new KeyValuePair<FieldInfo, object>(inner, Copy(inner.GetValue(value))));
                            }
                        }
                    }
                }
            }
            object owner = null;
            foreach (var entry in _launchState)
            {
                if (entry.Key.IsStatic)
                {
                    owner = entry.Value;
                    entry.Key.SetValue(null, entry.Value);
                }
                else
                {
                    entry.Key.SetValue(owner, Copy(entry.Value));
                }
            }
        }

        private static IEnumerable<FieldInfo> StaticFields(Type type)
        {
            if (type.IsGenericTypeDefinition)
            {
                return new FieldInfo[0];
            }
            return type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(field => !field.IsLiteral && !field.IsInitOnly);
        }

        /// <summary>A fresh copy of a dictionary or list (and of the lists it holds); other values as they are.</summary>
        private static object Copy(object value)
        {
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry item in dictionary)
                {
                    copy.Add(item.Key, Copy(item.Value));
                }
                return copy;
            }
            if (value is IList list && !value.GetType().IsArray)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(item);
                }
                return copy;
            }
            return value;
        }
    }
}
