// Stand-in for the Unity engine's Application, RuntimePlatform and NetworkReachability (not the real engine).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Settings.PersistentDataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Settings.StreamingAssetsPath; }
        }

        public static string dataPath
        {
            get { return Settings.DataPath; }
        }

        public static string version
        {
            get { return Settings.AppVersion; }
        }

        public static RuntimePlatform platform
        {
            // Always Android, whatever the host machine is; Unity reports the platform the player
            // really runs on.
            get { return RuntimePlatform.Android; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Settings.InternetReachability; }
        }

        /// <summary>The phone would open the browser; the stand-in shows the address.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineLoop.Quit();
        }
    }
}
