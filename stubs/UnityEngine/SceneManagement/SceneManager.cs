// Stand-in for the Unity engine: scenes; loading a scene is only recorded for the host.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene an object lives in.</summary>
    public struct Scene
    {
        readonly bool m_loaded;
        internal Scene(bool loaded) { m_loaded = loaded; }
        public bool isLoaded => m_loaded;
    }

    /// <summary>LoadScene records the request in loadRequests; the host acts on it.</summary>
    public static class SceneManager
    {
        public static readonly List<string> loadRequests = new List<string>();
        public static void LoadScene(string sceneName) => loadRequests.Add(sceneName);
        internal static void Reset() => loadRequests.Clear();
    }
}
