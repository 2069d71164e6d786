// Stand-in for the Unity engine: UnityEngine.Application, RuntimePlatform and Screen.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The running player: a phone (isEditor false), with its data folder taken from GAME_DATA_PATH.
    /// </summary>
    public static class Application
    {
        internal static int sLoadedLevel;
        static string sPersistentDataPath;

        /// <summary>GAME_DATA_PATH, or a folder under the user's home; created when first asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gamedata");
                path = path.TrimEnd('/', '\\');
                if (path != sPersistentDataPath)
                {
                    Directory.CreateDirectory(path);
                    sPersistentDataPath = path;
                }
                return path;
            }
        }

        /// <summary>The folder of the running assembly (the game's data beside it).</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }

        public static int loadedLevel { get { return sLoadedLevel; } }

        public static int levelCount { get { return Engine.LevelCount; } }

        /// <summary>At the end of the frame: destroys every object not kept by DontDestroyOnLoad, lets the host build the level, then sends OnLevelWasLoaded.</summary>
        public static void LoadLevel(int index)
        {
            Engine.LoadLevel(index);
        }

        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8
    }

    /// <summary>
    /// The phone's screen: GAME_SCREEN_WIDTH, GAME_SCREEN_HEIGHT and GAME_SCREEN_DPI (defaults 960, 640, 326: a phone held sideways).
    /// </summary>
    public static class Screen
    {
        public static int width { get { return (int)Setting("GAME_SCREEN_WIDTH", 960f); } }
        public static int height { get { return (int)Setting("GAME_SCREEN_HEIGHT", 640f); } }
        public static float dpi { get { return Setting("GAME_SCREEN_DPI", 326f); } }

        static float Setting(string name, float fallback)
        {
            float v;
            string s = Environment.GetEnvironmentVariable(name);
            return s != null && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : fallback;
        }
    }
}
