// Stand-in for the Unity engine: Application facts of this run.
using System;
using System.IO;

namespace UnityEngine
{

    /// <summary>A standalone player: version "1.0", data next to the binaries, persistent data under $HOME.</summary>
    public static class Application
    {
        public static string version => "1.0";
        public static bool isEditor => false;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>$HOME/.local/share/game, created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("HOME");
                if (string.IsNullOrEmpty(home)) home = Path.GetTempPath();
                var p = Path.Combine(home, ".local", "share", "game");
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }
}
