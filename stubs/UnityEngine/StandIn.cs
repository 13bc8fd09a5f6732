// Stands in for the Unity engine (UnityEngine): StandIn, the host's and the tests' handle on the engine (settings, frame loop, posted actions, keys, quit), and the engine's internal state.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>The Resources folder; default: env SNIPER_RESOURCES, else &lt;AppContext.BaseDirectory&gt;/Resources.</summary>
        public static string ResourcesPath = Environment.GetEnvironmentVariable("SNIPER_RESOURCES") is string resources && resources.Length > 0
            ? resources
            : Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Application.persistentDataPath (the PlayerPrefs file lives here); default: env SNIPER_DATA, else &lt;temp&gt;/sniper-data.</summary>
        public static string DataPath = Environment.GetEnvironmentVariable("SNIPER_DATA") is string data && data.Length > 0
            ? data
            : Path.Combine(Path.GetTempPath(), "sniper-data");

        /// <summary>Game seconds a frame (default 1/30).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>When true, Frame() sleeps so that frames keep to the wall clock.</summary>
        public static bool PaceToWallClock;

        /// <summary>Application.version (default "1.0").</summary>
        public static string ApplicationVersion = "1.0";

        /// <summary>Application.internetReachability (default: reachable over the local network).</summary>
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Raised once every frame, after the MonoBehaviours' Update.</summary>
        public static event Action FrameUpdate;

        public static bool QuitRequested
        {
            get { return Engine.QuitRequested; }
        }

        /// <summary>Maps a host name to "127.0.0.1:port": WWW sends requests for it there, as plain http.</summary>
        public static void MapHost(string hostName, string address)
        {
            Hosts.Map(hostName, address);
        }

        public static void UnmapHost(string hostName)
        {
            Hosts.Unmap(hostName);
        }

        public static void RegisterScene(int index, string name, Action builder)
        {
            SceneManager.Register(index, name, builder);
        }

        /// <summary>An asset GameObject: never alive (no Awake/Update, not found by Find*), survives scene loads; Instantiate copies of it are live.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, false);
        }

        /// <summary>Destroys every live object; clears time, coroutines, posted actions, keys, QuitRequested; reloads PlayerPrefs from DataPath.</summary>
        public static void Reset()
        {
            Engine.Reset();
        }

        public static void Frame()
        {
            Engine.Frame(FrameUpdate);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until the condition is true (checked before each frame) or maxFrames have run; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
            }
            return condition();
        }

        /// <summary>Runs the action at the start of the next frame.</summary>
        public static void Post(Action action)
        {
            Engine.Post(action);
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }
    }

    /// <summary>The engine's state: the objects, the frame loop and its phases.</summary>
    internal static class Engine
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly object s_PostLock = new object();
        private static List<Action> s_Posted = new List<Action>();
        private static readonly Stopwatch s_WallClock = Stopwatch.StartNew();
        private static double s_NextFrameWall;

        internal static bool QuitRequested;
        internal static int FrameCount;
        internal static bool InFrame;
        internal static bool InEndOfFrame;
        internal static bool InFixedUpdate;
        internal static float GameTime;
        internal static float DeltaTime;
        internal static float UnscaledDeltaTime;
        internal static float UnscaledTime;
        internal static float RealTime;
        internal static float FixedTime;
        internal static float TimeScale = 1f;
        internal static float FixedDeltaTime = 0.02f;

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void RegisterComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                s_Behaviours.Add(behaviour);
            }
        }

        internal static GameObject[] SceneObjectsSnapshot()
        {
            return s_Objects.ToArray();
        }

        internal static void Post(Action action)
        {
            if (action == null)
            {
                return;
            }
            lock (s_PostLock)
            {
                s_Posted.Add(action);
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (!s_DestroyQueue.Contains(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object obj = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject '" + transform.name + "' instead.");
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> subtree = new List<GameObject>();
            Collect(go, subtree);
            foreach (GameObject g in subtree)
            {
                foreach (Component component in g.m_Components.ToArray())
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Coroutines.StopAll(behaviour);
                        if (behaviour.m_Running)
                        {
                            behaviour.m_Running = false;
                            Lifecycle.Call(behaviour, Callback.OnDisable);
                        }
                    }
                }
                g.m_WasActive = false;
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component component in g.m_Components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour.m_Awoken && !behaviour.m_Destroyed)
                    {
                        Lifecycle.Call(behaviour, Callback.OnDestroy);
                    }
                }
            }
            if (!(go.m_Transform.m_Parent is null))
            {
                go.m_Transform.AttachRaw(null);
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component component in g.m_Components)
                {
                    component.m_Destroyed = true;
                }
                g.m_Destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.m_GameObject, into);
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Coroutines.StopAll(behaviour);
                if (behaviour.m_Running)
                {
                    behaviour.m_Running = false;
                    Lifecycle.Call(behaviour, Callback.OnDisable);
                }
                if (behaviour.m_Awoken)
                {
                    Lifecycle.Call(behaviour, Callback.OnDestroy);
                }
            }
            if (!(component.m_GameObject is null))
            {
                component.m_GameObject.m_Components.Remove(component);
            }
            component.m_Destroyed = true;
        }

        /// <summary>Destroys at once every root GameObject in the scene that DontDestroyOnLoad does not keep (or all of them).</summary>
        internal static void DestroyScene(bool includeKept)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_InScene && go.m_Transform.m_Parent is null && (includeKept || !go.m_DontDestroyOnLoad))
                {
                    DestroyNow(go);
                }
            }
            s_DestroyQueue.RemoveAll(o => o.m_Destroyed);
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // ---- reset ----

        internal static void Reset()
        {
            DestroyScene(true);
            s_DestroyQueue.Clear();
            Coroutines.Clear();
            lock (s_PostLock)
            {
                s_Posted = new List<Action>();
            }
            Input.Clear();
            QuitRequested = false;
            FrameCount = 0;
            GameTime = 0f;
            DeltaTime = 0f;
            UnscaledDeltaTime = 0f;
            UnscaledTime = 0f;
            RealTime = 0f;
            FixedTime = 0f;
            TimeScale = 1f;
            FixedDeltaTime = 0.02f;
            InFrame = false;
            InEndOfFrame = false;
            s_NextFrameWall = 0d;
            SceneManager.ResetState();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        // ---- the frame ----

        internal static void Frame(Action frameUpdate)
        {
            if (InFrame)
            {
                Debug.LogError("StandIn.Frame() called from inside a frame; ignored.");
                return;
            }
            PaceWallClock();
            InFrame = true;
            try
            {
                FrameCount++;
                RunPosted();
                AdvanceTime();
                Input.BeginFrame();
                RunStarts();
                RunFixedUpdates();
                RunCallback(Callback.Update);
                if (frameUpdate != null)
                {
                    foreach (Action handler in frameUpdate.GetInvocationList())
                    {
                        try
                        {
                            handler();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                Coroutines.StepAll();
                RunCallback(Callback.LateUpdate);
                // OnGUI runs once a frame here, with no event, while Unity calls it at least twice
                // a frame (layout, then repaint) and again for each input event.
                RunCallback(Callback.OnGUI);
                InEndOfFrame = true;
                Coroutines.StepEndOfFrame();
                // Destroy calls queued during the frame complete only here, after OnGUI and the
                // end-of-frame coroutines; Unity completes them after the Update loop and before
                // rendering, so ahead of any coroutine waiting for the end of the frame.
                ProcessDestroyQueue();
                SceneManager.RunPendingLoad();
                ProcessDestroyQueue();
            }
            finally
            {
                InEndOfFrame = false;
                InFrame = false;
            }
        }

        private static void PaceWallClock()
        {
            double now = s_WallClock.Elapsed.TotalSeconds;
            if (!StandIn.PaceToWallClock)
            {
                s_NextFrameWall = now;
                return;
            }
            if (s_NextFrameWall > now)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(s_NextFrameWall - now));
                now = s_WallClock.Elapsed.TotalSeconds;
            }
            s_NextFrameWall = Math.Max(s_NextFrameWall + StandIn.FrameStep, now);
        }

        private static void RunPosted()
        {
            List<Action> posted;
            lock (s_PostLock)
            {
                posted = s_Posted;
                s_Posted = new List<Action>();
            }
            foreach (Action action in posted)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void AdvanceTime()
        {
            // Time here counts frames: each Frame adds the fixed FrameStep to every clock,
            // RealTime included, however much wall-clock time passed, whereas Unity measures its
            // frame times on the real clock.
            float step = StandIn.FrameStep;
            UnscaledDeltaTime = step;
            UnscaledTime += step;
            RealTime += step;
            DeltaTime = step * TimeScale;
            GameTime += DeltaTime;
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.m_Destroyed && behaviour.m_Running && !behaviour.m_Started)
                {
                    behaviour.m_Started = true;
                    if (Lifecycle.Call(behaviour, Callback.Start) is System.Collections.IEnumerator routine && behaviour.m_Running)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
        }

        private static void RunFixedUpdates()
        {
            if (FixedDeltaTime <= 0f)
            {
                return;
            }
            int steps = 0;
            int maxSteps = Math.Max(1, (int)Math.Ceiling((1f / 3f) / FixedDeltaTime));
            while (FixedTime + FixedDeltaTime <= GameTime + 1e-5f && steps < maxSteps)
            {
                FixedTime += FixedDeltaTime;
                steps++;
                InFixedUpdate = true;
                try
                {
                    RunCallback(Callback.FixedUpdate);
                }
                finally
                {
                    InFixedUpdate = false;
                }
            }
            if (steps == maxSteps)
            {
                FixedTime = GameTime;
            }
        }

        private static void RunCallback(Callback callback)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.m_Destroyed && behaviour.m_Running && behaviour.m_Started && Lifecycle.Has(behaviour, callback))
                {
                    Lifecycle.Call(behaviour, callback);
                }
            }
        }
    }
}
