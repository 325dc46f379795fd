// Stand-in of the Unity engine: UnityEngine.Application. persistentDataPath is a folder of this
// machine, set by the environment variable GAME_DATA_DIR (default: a folder in the user's home).
// The platform answers Android, since the scripts take the Android path.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        internal static bool HasQuit;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir);
            }
        }

        public static string dataPath { get { return StandIn.AssetsRoot; } }

        /// <summary>Sends OnApplicationQuit to the behaviours; the player (StandIn.Run) stops stepping.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            StandIn.SendQuit();
        }

        /// <summary>The stand-in opens nothing; it logs the address.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        internal static void ResetQuit() { HasQuit = false; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static float dpi { get; internal set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static partial class StandIn
    {
        /// <summary>Sets the screen size in pixels (default 1280 x 720) and density.</summary>
        public static void SetScreen(int width, int height, float dpi = 320f)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.dpi = dpi;
        }
    }
}
