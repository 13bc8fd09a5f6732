// Stands in for the Unity engine (UnityEngine): Time (game time advanced by a fixed step each frame).
namespace UnityEngine
{
    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch s_WallClock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>Game seconds since the start (scaled).</summary>
        public static float time
        {
            get { return Engine.InFixedUpdate ? Engine.FixedTime : Engine.GameTime; }
        }

        /// <summary>The last frame's game seconds (scaled); inside FixedUpdate the fixed step.</summary>
        public static float deltaTime
        {
            get { return Engine.InFixedUpdate ? Engine.FixedDeltaTime : Engine.DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return Engine.UnscaledDeltaTime; }
        }

        /// <summary>Advances by StandIn.FrameStep every frame, whatever the time scale; the wall clock's seconds while StandIn.PaceToWallClock is on.</summary>
        public static float realtimeSinceStartup
        {
            get { return StandIn.PaceToWallClock ? (float)s_WallClock.Elapsed.TotalSeconds : Engine.RealTime; }
        }

        public static float timeScale
        {
            get { return Engine.TimeScale; }
            set { Engine.TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return Engine.FixedDeltaTime; }
            set { Engine.FixedDeltaTime = value; }
        }

        public static int frameCount
        {
            get { return Engine.FrameCount; }
        }
    }
}
