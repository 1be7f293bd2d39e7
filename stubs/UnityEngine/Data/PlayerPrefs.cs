// Stand-in for the Unity engine's PlayerPrefs, headless: the keys live in PlayerPrefs.json in
// Application.persistentDataPath (the TELNEMEX_DATA folder), read on first use and written on every
// change (and on Save). As in Unity, a value read as another type than it was set gives the default.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity allows PlayerPrefs calls only on the main thread and throws elsewhere; this stub
        /// accepts any thread and runs one call at a time through this lock.
        /// </summary>
        private static readonly object Sync = new object();
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return _values;
                foreach (var pair in JObject.Parse(File.ReadAllText(FilePath)))
                {
                    _values[pair.Key] = pair.Value.Type switch
                    {
                        JTokenType.Integer => (object)(int)pair.Value,
                        JTokenType.Float => (float)pair.Value,
                        _ => (string)pair.Value
                    };
                }
                return _values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Sync)
            {
                return Values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (Sync)
            {
                Values[key] = value;
                Write();
            }
        }

        private static void Write() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Set(key, value);

        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static bool HasKey(string key)
        {
            lock (Sync)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (Sync)
            {
                if (Values.Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (Sync)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (Sync)
            {
                Write();
            }
        }
    }
}
