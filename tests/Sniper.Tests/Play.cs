using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sniper.Tests
{
    /// <summary>A run of the game through the host's scenes and frame loop (from "menu" unless told), with a fresh data folder unless one is given.</summary>
    public sealed class Play : IDisposable
    {
        public readonly string DataPath;

        /// <summary>
        /// Starts the game on the data folder (a fresh one unless the test named its own; prefs, when given, are its
        /// PlayerPrefs as JSON), from "menu" unless told; the host's new server stand-in keeps its players there. Each run
        /// starts as a new launch, with the game's static state as its static constructors leave it.
        /// </summary>
        public Play(string dataPath = null, string scene = "menu", string prefs = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "sniper-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            if (prefs != null)
            {
                File.WriteAllText(Path.Combine(DataPath, "playerprefs.json"), prefs);
            }
            ResetStatics();
            Game.Start(DataPath, scene);
        }

        /// <summary>Runs frames until the condition holds, for at most the given game seconds.</summary>
        public bool Until(Func<bool> condition, float seconds = 60f)
        {
            return StandIn.RunUntil(condition, (int)(seconds / StandIn.FrameStep));
        }

        public void Seconds(float seconds)
        {
            StandIn.RunFrames((int)(seconds / StandIn.FrameStep));
        }

        public static T Find<T>() where T : Component
        {
            return Wire.FindAny<T>();
        }

        /// <summary>The value of the named field (of the object's type or a base type, public or not).</summary>
        public static T Get<T>(object target, string field)
        {
            return (T)Wire.Find(target.GetType(), field).GetValue(target);
        }

        public void Dispose()
        {
            StandIn.Reset();
        }

        private static List<(FieldInfo Field, object Value)> _launchState;

        /// <summary>
        /// The first run records the game's static state as its static constructors leave it (the static fields, and the
        /// collections inside the objects they hold); later runs put it back.
        /// </summary>
        private static void ResetStatics()
        {
            Assembly game = typeof(ApplicationManager).Assembly;
            if (_launchState == null)
            {
                _launchState = new List<(FieldInfo, object)>();
                Type[] types = game.GetTypes().Where(type => !type.IsGenericTypeDefinition).ToArray();
                foreach (Type type in types)
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                }
                foreach (FieldInfo field in types.SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(field => !field.IsLiteral && !field.IsInitOnly))
                {
                    object value = field.GetValue(null);
                    _launchState.Add((field, value));
                    if (value != null && value.GetType().Assembly == game)
                    {
                        foreach (FieldInfo inner in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            _launchState.Add((inner, Copy(inner.GetValue(value))));
                        }
                    }
                }
            }
            object owner = null;
            foreach (var entry in _launchState)
            {
                if (entry.Field.IsStatic)
                {
                    owner = entry.Value;
                    entry.Field.SetValue(null, entry.Value);
                }
                else
                {
                    entry.Field.SetValue(owner, Copy(entry.Value));
                }
            }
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
