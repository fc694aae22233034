// Stand-in for Unity's SceneManager: a load happens at the end of the frame (see Host.Frame), and
// the host builds the new scene's objects in code.
namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}
