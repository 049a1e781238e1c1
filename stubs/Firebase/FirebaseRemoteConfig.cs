// Stand-in for Firebase Remote Config: no server. The values published on the console are read,
// when a fetch is made, from the JSON file (an object of key to value) that the
// FIREBASE_REMOTE_CONFIG setting names; without it a fetch brings nothing new. Activated values
// win over the defaults the app set (typed as asked). Safe to call from task continuations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> fetched = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> active = new Dictionary<string, string>();
        private static ConfigInfo info = new ConfigInfo(LastFetchStatus.Pending, FetchFailureReason.Invalid,
            ConfigInfo.UnixEpoch, ConfigInfo.UnixEpoch);

        public static ConfigInfo Info
        {
            get { lock (sync) { return info; } }
        }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (sync)
            {
                defaults.Clear();
                foreach (KeyValuePair<string, object> pair in values)
                {
                    defaults[pair.Key] = pair.Value is bool b ? (b ? "true" : "false")
                        : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (sync)
            {
                if (!active.TryGetValue(key, out string value)) defaults.TryGetValue(key, out value);
                return new ConfigValue(value);
            }
        }

        /// <summary>Fetches the published values; they take effect once activated.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            return Task.Run(() =>
            {
                string path = Environment.GetEnvironmentVariable("FIREBASE_REMOTE_CONFIG");
                var values = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(path)))
                    {
                        values[pair.Key] = pair.Value.Type == JTokenType.String ? (string)pair.Value
                            : pair.Value.Type == JTokenType.Boolean ? ((bool)pair.Value ? "true" : "false")
                            : pair.Value.ToString(Newtonsoft.Json.Formatting.None);
                    }
                }
                lock (sync)
                {
                    fetched = values;
                    info = new ConfigInfo(LastFetchStatus.Success, info.LastFetchFailureReason,
                        DateTime.UtcNow, info.ThrottledEndTime);
                }
            });
        }

        /// <summary>Makes the fetched values the active ones; false when there were none.</summary>
        public static bool ActivateFetched()
        {
            lock (sync)
            {
                foreach (KeyValuePair<string, string> pair in fetched) active[pair.Key] = pair.Value;
                bool any = fetched.Count > 0;
                fetched = new Dictionary<string, string>();
                return any;
            }
        }

        /// <summary>Host side, for tests: forgets every default, fetch and activation.</summary>
        public static void Reset()
        {
            lock (sync)
            {
                defaults.Clear();
                fetched = new Dictionary<string, string>();
                active.Clear();
                info = new ConfigInfo(LastFetchStatus.Pending, FetchFailureReason.Invalid, ConfigInfo.UnixEpoch, ConfigInfo.UnixEpoch);
            }
        }
    }
}
