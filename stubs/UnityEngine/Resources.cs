// Stands in for the Unity engine (UnityEngine): Resources, loading assets from the Resources folder (StandIn.ResourcesPath) in the stand-in's file formats.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Paths are relative to the Resources folder, without extension, matched ignoring case. A file is one asset:
    /// .json a ScriptableObject or Material of the class its "$class" names (else a TextAsset), .png/.jpg a Texture2D,
    /// .xml/.txt/.bytes/.csv a TextAsset, .wav an AudioClip. Loaded assets are cached per file. A missing path gives null.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] s_Extensions = { ".json", ".png", ".jpg", ".jpeg", ".xml", ".txt", ".bytes", ".csv", ".wav" };
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.Ordinal);
        private static readonly Dictionary<string, Type> s_Classes = new Dictionary<string, Type>(StringComparer.Ordinal);
        private static Dictionary<string, List<string>> s_Index;
        private static string s_IndexedRoot;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Key(path);
            List<string> files = Files(key, true);
            if (files == null)
            {
                return null;
            }
            foreach (string file in files)
            {
                Object asset = LoadFile(file);
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object asset in LoadAll(path, typeof(T)))
            {
                found.Add((T)asset);
            }
            return found.ToArray();
        }

        /// <summary>Every asset of the type in the folder and its subfolders, in path order.</summary>
        private static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = Key(path);
            prefix = prefix.Length == 0 ? string.Empty : prefix + "/";
            List<string> keys = new List<string>();
            foreach (string key in Index().Keys)
            {
                if (key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    keys.Add(key);
                }
            }
            keys.Sort(StringComparer.Ordinal);
            List<Object> found = new List<Object>();
            foreach (string key in keys)
            {
                foreach (string file in Index()[key])
                {
                    Object asset = LoadFile(file);
                    if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                    {
                        found.Add(asset);
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>Forgets the loaded asset: the next Load reads its file again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is null)
            {
                return;
            }
            List<string> files = new List<string>();
            foreach (KeyValuePair<string, Object> pair in s_Cache)
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    files.Add(pair.Key);
                }
            }
            foreach (string file in files)
            {
                s_Cache.Remove(file);
            }
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
            s_Index = null;
        }

        // ---- files ----

        private static string Key(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/').ToLowerInvariant();
        }

        private static List<string> Files(string key, bool rescanOnMiss)
        {
            if (Index().TryGetValue(key, out List<string> files))
            {
                return files;
            }
            if (!rescanOnMiss)
            {
                return null;
            }
            // A miss drops the index and rescans the folder, so a file added while running is
            // found by name. In a Unity player the Resources content is fixed when the player is
            // built.
            s_Index = null;
            return Index().TryGetValue(key, out files) ? files : null;
        }

        private static Dictionary<string, List<string>> Index()
        {
            string root = StandIn.ResourcesPath;
            if (s_Index != null && s_IndexedRoot == root)
            {
                return s_Index;
            }
            Dictionary<string, List<string>> index = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            if (Directory.Exists(root))
            {
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    string extension = Path.GetExtension(file).ToLowerInvariant();
                    // Files with other extensions, such as .ogg audio or .prefab, are skipped and
                    // never load here. In Unity those are ordinary Resources assets.
                    if (Array.IndexOf(s_Extensions, extension) < 0)
                    {
                        continue;
                    }
                    string relative = Path.GetRelativePath(root, file);
                    string key = Key(relative.Substring(0, relative.Length - Path.GetExtension(relative).Length));
                    if (!index.TryGetValue(key, out List<string> files))
                    {
                        files = new List<string>();
                        index[key] = files;
                    }
                    files.Add(file);
                }
                foreach (List<string> files in index.Values)
                {
                    files.Sort((a, b) => Array.IndexOf(s_Extensions, Path.GetExtension(a).ToLowerInvariant())
                        .CompareTo(Array.IndexOf(s_Extensions, Path.GetExtension(b).ToLowerInvariant())));
                }
            }
            s_Index = index;
            s_IndexedRoot = root;
            return index;
        }

        private static Object LoadFile(string file)
        {
            if (s_Cache.TryGetValue(file, out Object cached) && !cached.m_Destroyed)
            {
                return cached;
            }
            Object asset;
            try
            {
                asset = Read(file);
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Resources: can't read " + file + ": " + e.Message);
                return null;
            }
            if (asset == null)
            {
                return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            s_Cache[file] = asset;
            return asset;
        }

        private static Object Read(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json":
                    return ReadJsonAsset(file);
                case ".png":
                case ".jpg":
                case ".jpeg":
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(file));
                    return texture;
                case ".wav":
                    // The .wav file's bytes are never read here, and the clip is made with no
                    // arguments. Unity returns a clip that holds the file's audio.
                    return new AudioClip();
                default:
                    return new TextAsset(File.ReadAllText(file));
            }
        }

        /// <summary>A JSON asset: the object of the "$class" type, its fields filled as JsonUtility would; without "$class" a TextAsset.</summary>
        private static Object ReadJsonAsset(string file)
        {
            string text = File.ReadAllText(file);
            JObject json;
            try
            {
                json = JObject.Parse(text);
            }
            catch (JsonReaderException)
            {
                return new TextAsset(text);
            }
            // In Unity a .json file in Resources always loads as a TextAsset. Here a "$class"
            // entry turns it into an object of the named class instead.
            string className = (string)json["$class"];
            if (string.IsNullOrEmpty(className))
            {
                return new TextAsset(text);
            }
            Type type = FindClass(className);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Resources: " + file + " names an unknown or abstract asset class '" + className + "'");
                return null;
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            json.Remove("$class");
            using (JsonReader reader = json.CreateReader())
            {
                JsonSerializer.Create(Serialization.Settings).Populate(reader, asset);
            }
            return asset;
        }

        private static Type FindClass(string name)
        {
            lock (s_Classes)
            {
                if (s_Classes.TryGetValue(name, out Type type))
                {
                    return type;
                }
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(name, false);
                    if (type != null)
                    {
                        break;
                    }
                }
                if (type != null)
                {
                    s_Classes[name] = type;
                }
                return type;
            }
        }
    }
}
