// Stand-in for outside code: UnityEngine.SceneManagement of the Unity engine. No scene files: a load takes
// effect at the end of the frame (Host), destroying every object not kept by DontDestroyOnLoad, and raises
// sceneLoaded so that the host can build the new scene's objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }

        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }

    public static class SceneManager
    {
        internal static Scene activeScene = new Scene(string.Empty, -1);

        /// <summary>Raised after a load, once the old scene's objects are gone.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return activeScene; }

        public static void LoadScene(string sceneName) { Host.pendingScene = sceneName; }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Host.BuildScenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: it is not in the build");
                return;
            }
            Host.pendingScene = Host.BuildScenes[sceneBuildIndex];
        }

        internal static void Loaded(string name, int buildIndex)
        {
            activeScene = new Scene(name, buildIndex);
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}
