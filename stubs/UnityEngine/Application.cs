// Stand-in for Unity's Application: data paths under one folder (UNITY_STANDIN_DATA, else a temporary folder), quitting and the log event.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// Fixed here; Unity gives false in the editor outside play mode, and the project's own
        /// version.
        /// </summary>
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;

        static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Path.GetTempPath(), "unity-standin");
                }
                Directory.CreateDirectory(root);
                return root;
            }
        }

        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Root, "persistent")).FullName;
        public static string dataPath => Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;
        public static string streamingAssetsPath => Directory.CreateDirectory(Path.Combine(Root, "data", "StreamingAssets")).FullName;

        internal static void RaiseLog(string text, LogType type)
        {
            logMessageReceived?.Invoke(text, "", type);
        }

        public static void Quit()
        {
            Quit(0);
        }

        /// <summary>
        /// Ignores exitCode and never exits the process, unlike a Unity player.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (!StandIn.Engine.quitRequested)
            {
                StandIn.Engine.quitRequested = true;
                quitting?.Invoke();
            }
        }
    }
}
