using System;
using System.IO;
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

        /// <summary>Starts the game on the data folder; the host's new server stand-in keeps its players there.</summary>
        public Play(string dataPath = null, string scene = "menu")
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "sniper-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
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

        public void Dispose()
        {
            StandIn.Reset();
        }
    }
}
