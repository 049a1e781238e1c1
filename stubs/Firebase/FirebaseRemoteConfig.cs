// Stand-in for Firebase Remote Config: no server, so a fetch brings nothing new and every value
// is the default the app set (typed as asked). Safe to call from task continuations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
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
                defaults.TryGetValue(key, out string value);
                return new ConfigValue(value);
            }
        }

        /// <summary>The (absent) server's config is empty: the fetch succeeds with nothing new.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            return Task.Run(() =>
            {
                lock (sync)
                {
                    info = new ConfigInfo(LastFetchStatus.Success, info.LastFetchFailureReason,
                        DateTime.UtcNow, info.ThrottledEndTime);
                }
            });
        }

        /// <summary>Nothing new was ever fetched, so there is nothing to activate.</summary>
        public static bool ActivateFetched()
        {
            return false;
        }
    }
}
