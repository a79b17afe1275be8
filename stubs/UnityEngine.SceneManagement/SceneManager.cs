// Stand-in for outside code: UnityEngine.SceneManagement of the Unity engine. No scene files: a load takes
// effect at the end of the frame (Host), destroying every object not kept by DontDestroyOnLoad, and makes the
// new scene the active one.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; }

        internal Scene(string name)
        {
            this.name = name;
        }
    }

    public static class SceneManager
    {
        internal static Scene activeScene = new Scene(string.Empty);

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

        internal static void Loaded(string name)
        {
            activeScene = new Scene(name);
        }
    }
}
