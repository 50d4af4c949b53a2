// Stand-in for Unity's SceneManager: scenes are built by the host's registered builders (see Host).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        // At the end of the current frame, or at once between frames.
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }

        public static Scene GetActiveScene() => Host.sActiveScene;

        internal static void Raise(Scene loaded, Scene old)
        {
            sceneLoaded?.Invoke(loaded, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(old, loaded);
        }

        internal static void Clear()
        {
            sceneLoaded = null;
            activeSceneChanged = null;
        }
    }
}
