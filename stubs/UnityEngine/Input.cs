// Stands in for the Unity engine (UnityEngine): Input (keys the host pressed via StandIn.PressKey) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        private static readonly object s_Lock = new object();
        private static HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        /// <summary>True during the frame after StandIn.PressKey(key).</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            // Only keys queued with Press and moved over by BeginFrame count here; unlike Unity,
            // no input device is read.
            return s_Down.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            lock (s_Lock)
            {
                s_Pending.Add(key);
            }
        }

        internal static void BeginFrame()
        {
            lock (s_Lock)
            {
                s_Down = s_Pending;
                s_Pending = new HashSet<KeyCode>();
            }
        }

        internal static void Clear()
        {
            lock (s_Lock)
            {
                s_Pending = new HashSet<KeyCode>();
                s_Down = new HashSet<KeyCode>();
            }
        }
    }
}
