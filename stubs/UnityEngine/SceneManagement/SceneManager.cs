// Stand-in for the Unity engine: scenes; loading a scene is only recorded for the host.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    /// <summary>The scene an object lives in.</summary>
    public struct Scene
    {
        readonly bool m_loaded;
        internal Scene(bool loaded) { m_loaded = loaded; }
        public bool isLoaded => m_loaded;
        public string name => SceneManager.s_active;
    }

    /// <summary>LoadScene records the request in loadRequests; the host acts on it.</summary>
    public static class SceneManager
    {
        internal static string s_active = "game";
        public static readonly List<string> loadRequests = new List<string>();
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => loadRequests.Add(sceneName);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => loadRequests.Add(sceneBuildIndex.ToString());
        internal static void Reset() => loadRequests.Clear();
    }
}
