// Stands in for the Unity engine (UnityEngine): Application (version, platform, data folders, reachability, Quit, OpenURL), RuntimePlatform and NetworkReachability.
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Application answers with fixed or host-set values: platform is always Android and isEditor
    /// always false, where Unity reports the device it runs on.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        /// <summary>StandIn.ApplicationVersion (default "1.0").</summary>
        public static string version
        {
            get { return StandIn.ApplicationVersion; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string identifier
        {
            get { return "com.example.sniper"; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>StandIn.InternetReachability (default ReachableViaLocalAreaNetwork).</summary>
        public static NetworkReachability internetReachability
        {
            get { return StandIn.InternetReachability; }
        }

        /// <summary>StandIn.DataPath (created when missing).</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(StandIn.DataPath);
                return StandIn.DataPath;
            }
        }

        /// <summary>&lt;StandIn.DataPath&gt;/cache (created when missing).</summary>
        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(StandIn.DataPath, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Sets StandIn.QuitRequested; the host stops its frame loop.</summary>
        public static void Quit()
        {
            // Unity's Quit closes the player; this stub only sets a flag.
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }
}
