// Stand-in for Unity's SceneManager: loads the scenes the host registered, by name, at the start
// of the next frame (the old scene's objects are destroyed, DontDestroyOnLoad ones stay).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveSceneName); }

        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestScene(sceneName); }
    }
}
