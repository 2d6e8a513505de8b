// Stand-in for the Unity engine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static int sm_loadedLevel;
        internal static string sm_loadedLevelName = string.Empty;
        private static string sm_persistentDataPath;

        // The stand-in's one extra call: runs one frame of the loop for the start and the tests.
        public static void RunFrame()
        {
            EngineLoop.RunFrame();
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string dataPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        // A folder under the user's home, or the temp folder when there is no home.
        public static string persistentDataPath
        {
            get
            {
                if (sm_persistentDataPath == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    if (string.IsNullOrEmpty(home))
                    {
                        home = Path.GetTempPath();
                    }
                    sm_persistentDataPath = Path.Combine(home, ".arena-client");
                    Directory.CreateDirectory(sm_persistentDataPath);
                }
                return sm_persistentDataPath;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string loadedLevelName
        {
            get { return sm_loadedLevelName; }
        }

        public static void LoadLevel(string name)
        {
            EngineLoop.RequestLevel(name, false);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return EngineLoop.RequestLevel(levelName, false);
        }

        public static void LoadLevelAdditive(string levelName)
        {
            EngineLoop.RequestLevel(levelName, true);
        }

        // Opening a browser is the platform's job; the stand-in logs the address.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback sm_logCallback;

        // The handler gets every message written through Debug.
        public static void RegisterLogCallback(LogCallback handler)
        {
            sm_logCallback = handler;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }
    }
}
