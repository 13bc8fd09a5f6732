// Stands in for the Unity engine (UnityEngine): PlayerPrefs, kept as a JSON object in <StandIn.DataPath>/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Read lazily from the file; written on every change.</summary>
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static Dictionary<string, object> s_Values;
        private static string s_LoadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(StandIn.DataPath, "playerprefs.json"); }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                return Values().TryGetValue(key, out object value) && value is int i ? i : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock)
            {
                return Values().TryGetValue(key, out object value) && value is float f ? f : defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock)
            {
                return Values().TryGetValue(key, out object value) && value is string s ? s : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Values().ContainsKey(key);
            }
        }

        /// <summary>Forgets what was read; the next access reads the file under the current StandIn.DataPath.</summary>
        internal static void Reload()
        {
            lock (s_Lock)
            {
                s_Values = null;
                s_LoadedFrom = null;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values()[key] = value;
                // Every Set writes the file at once, whereas Unity keeps changes in memory until
                // PlayerPrefs.Save is called or the application quits.
                Write();
            }
        }

        private static Dictionary<string, object> Values()
        {
            string path = FilePath;
            if (s_Values != null && s_LoadedFrom == path)
            {
                return s_Values;
            }
            s_Values = new Dictionary<string, object>();
            s_LoadedFrom = path;
            if (!File.Exists(path))
            {
                return s_Values;
            }
            try
            {
                JObject json = JObject.Parse(File.ReadAllText(path));
                foreach (KeyValuePair<string, JToken> pair in json)
                {
                    switch (pair.Value.Type)
                    {
                        case JTokenType.Integer:
                            s_Values[pair.Key] = (int)pair.Value;
                            break;
                        case JTokenType.Float:
                            s_Values[pair.Key] = (float)pair.Value;
                            break;
                        case JTokenType.String:
                            s_Values[pair.Key] = (string)pair.Value;
                            break;
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: " + path + " is not readable JSON, starting empty: " + e.Message);
            }
            return s_Values;
        }

        private static void Write()
        {
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in s_Values)
            {
                switch (pair.Value)
                {
                    case int i:
                        json[pair.Key] = new JValue((long)i);
                        break;
                    case float f:
                        json[pair.Key] = new JValue((double)f);
                        break;
                    default:
                        json[pair.Key] = new JValue((string)pair.Value);
                        break;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            string temp = FilePath + ".tmp";
            File.WriteAllText(temp, json.ToString(Formatting.Indented));
            File.Move(temp, FilePath, true);
        }
    }
}
