// Stand-in for outside code: UnityEngine.Application and the device classes (Screen, SystemInfo,
// QualitySettings) of the Unity engine. The save folder is a setting: the environment variable
// UNITY_PERSISTENT_DATA_PATH, or Application.persistentDataPath set by the host.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer = 13, IPhonePlayer = 8 }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string _persistentDataPath;

        /// <summary>The save folder: the host may set it; else UNITY_PERSISTENT_DATA_PATH; else a folder in the user's profile.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(_persistentDataPath))
                    {
                        _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameSave");
                    }
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
            set
            {
                _persistentDataPath = value;
                Directory.CreateDirectory(value);
            }
        }

        /// <summary>StreamingAssets beside the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>No browser here: the URL is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        public static void Quit() { Debug.Log("Quit"); }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public static class SystemInfo
    {
        /// <summary>Megabytes of memory of the device: this machine's, unless the host sets another.</summary>
        public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class QualitySettings
    {
        static int _level = 2;

        public static void SetQualityLevel(int index) { _level = index; }

        public static int GetQualityLevel() { return _level; }
    }
}
