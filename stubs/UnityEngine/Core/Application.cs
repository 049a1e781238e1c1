// Stand-in for Unity's Application and the device facts it reports. The device settings come from
// environment variables read at each use (DEVICE_PERSISTENT_DATA_PATH, DEVICE_STREAMING_ASSETS_PATH,
// DEVICE_LANGUAGE, DEVICE_NETWORK); OpenURL logs the address, Quit asks the host to stop.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Unity reports the platform the player actually runs on, but this stub always answers
        /// Android, whatever the host is.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        internal static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Setting("DEVICE_PERSISTENT_DATA_PATH",
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XDrum"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Setting("DEVICE_STREAMING_ASSETS_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets")); }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage lang;
                // Unity asks the operating system for the language; this stub parses
                // DEVICE_LANGUAGE by enum name and falls back to English when the variable is
                // unset.
                return Enum.TryParse(Setting("DEVICE_LANGUAGE", "English"), out lang) ? lang : SystemLanguage.Unknown;
            }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                switch (Setting("DEVICE_NETWORK", "wifi"))
                {
                    case "none": return NetworkReachability.NotReachable;
                    case "carrier": return NetworkReachability.ReachableViaCarrierDataNetwork;
                    default: return NetworkReachability.ReachableViaLocalAreaNetwork;
                }
            }
        }

        /// <summary>
        /// Unity opens the address in the device's browser or handler; this stub only writes it to
        /// the log.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Unlike Unity, which ends the player process, this stub only sets a flag for the
            // host's frame loop to stop on.
            Engine.quitRequested = true;
        }
    }
}
