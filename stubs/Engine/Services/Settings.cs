// Stand-in for the Unity engine's player settings and device folders: read from environment variables (not the real engine).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>The stand-in's settings; read on each use so a test can change them between runs.</summary>
    internal static class Settings
    {
        static string Cwd(string sub)
        {
            return Path.Combine(Directory.GetCurrentDirectory(), ".run", sub);
        }

        static string Get(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        static string Folder(string name, string fallback)
        {
            string path = Path.GetFullPath(Get(name, fallback));
            if (path.Length > 1)
            {
                path = path.TrimEnd('/', '\\');
            }
            Directory.CreateDirectory(path);
            return path;
        }

        public static string PersistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", Cwd("persistent")); }
        }

        public static string DataPath
        {
            get { return Folder("UNITY_DATA_PATH", Cwd("data")); }
        }

        public static string StreamingAssetsPath
        {
            get { return Folder("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets")); }
        }

        public static string AppVersion
        {
            // With no variable set, the version is a fixed 1.0.0. Unity gives the version set in
            // the project's player settings.
            get { return Get("UNITY_APP_VERSION", "1.0.0"); }
        }

        public static NetworkReachability InternetReachability
        {
            get
            {
                NetworkReachability value;
                string text = Get("UNITY_INTERNET_REACHABILITY", "ReachableViaLocalAreaNetwork");
                // The state comes from a variable, defaulting to local network. Unity reports the
                // device's actual connection.
                return Enum.TryParse(text, true, out value) ? value : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        public static string HostsFile
        {
            get { return Get("UNITY_HOSTS", Path.Combine(AppContext.BaseDirectory, "hosts.txt")); }
        }

        public static string WeChatProfile
        {
            get { return Get("UNITY_WECHAT_PROFILE", Path.Combine(AppContext.BaseDirectory, "wechat-profile.json")); }
        }
    }
}
