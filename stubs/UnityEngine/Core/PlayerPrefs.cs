// Stand-in for Unity's PlayerPrefs: typed values kept in a JSON file under the persistent data
// path, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only int and float values are kept here: unlike Unity's PlayerPrefs, this stub has no
    /// SetString, GetString, DeleteKey, DeleteAll or Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static string loadedFrom;
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values()
        {
            string path = FilePath;
            if (path != loadedFrom)
            {
                loadedFrom = path;
                values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                    : new Dictionary<string, object>();
            }
            return values;
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values()[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        static object Get(string key)
        {
            lock (gate)
            {
                object v;
                return Values().TryGetValue(key, out v) ? v : null;
            }
        }

        public static void SetInt(string key, int value) { Set(key, (long)value); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v = Get(key);
            return v is long l ? (int)l : defaultValue;
        }

        public static void SetFloat(string key, float value) { Set(key, (double)value); }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v = Get(key);
            return v is double d ? (float)d : defaultValue;
        }

        public static bool HasKey(string key) { return Get(key) != null; }
    }
}
