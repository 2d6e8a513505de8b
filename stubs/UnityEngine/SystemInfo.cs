// Stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                // A random id is kept in PlayerPrefs, so PlayerPrefs.DeleteAll gives a new one on
                // the next read; Unity's value does not change when PlayerPrefs are deleted.
                const string key = "__deviceUniqueIdentifier";
                if (!PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.SetString(key, Guid.NewGuid().ToString("N"));
                }
                return PlayerPrefs.GetString(key, string.Empty);
            }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }
}
