// Stands in for the Unity engine (UnityEngine.SceneManagement): SceneManager and Scene, over the scene builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only name and buildIndex here; Unity's Scene has more members, such as path and isLoaded.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }
    }

    /// <summary>
    /// LoadScene, called inside a frame, takes effect at the end of that frame; called between frames, at once.
    /// Loading destroys every live object that DontDestroyOnLoad does not keep, makes the scene active, then runs its builder.
    /// </summary>
    public static class SceneManager
    {
        private sealed class Entry
        {
            public int Index;
            public string Name;
            public Action Builder;
        }

        private static readonly List<Entry> s_Scenes = new List<Entry>();
        private static Scene s_Active = new Scene(string.Empty, -1);
        private static Entry s_Pending;

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            Entry entry = s_Scenes.Find(e => e.Name == sceneName);
            if (entry == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Request(entry);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Entry entry = s_Scenes.Find(e => e.Index == sceneBuildIndex);
            if (entry == null)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Request(entry);
        }

        private static void Request(Entry entry)
        {
            // Unity loads a scene from LoadScene in the next frame; this stub loads at once
            // between frames, and within a frame at that frame's end, after the destroy queue
            // runs.
            if (Engine.InFrame)
            {
                s_Pending = entry;
            }
            else
            {
                Load(entry);
            }
        }

        internal static void Register(int index, string name, Action builder)
        {
            s_Scenes.RemoveAll(e => e.Index == index || e.Name == name);
            s_Scenes.Add(new Entry { Index = index, Name = name, Builder = builder });
        }

        internal static void RunPendingLoad()
        {
            Entry entry = s_Pending;
            s_Pending = null;
            if (entry != null)
            {
                Load(entry);
            }
        }

        internal static void ResetState()
        {
            s_Pending = null;
            s_Active = new Scene(string.Empty, -1);
        }

        private static void Load(Entry entry)
        {
            Engine.DestroyScene(false);
            s_Active = new Scene(entry.Name, entry.Index);
            if (entry.Builder == null)
            {
                return;
            }
            try
            {
                entry.Builder();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
