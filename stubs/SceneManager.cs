// Stand-in for Unity's scene loading (not Unity's code): the load happens at the next frame,
// through the builder that the host registered for the scene (Engine.Scenes).
namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single }

    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.Load(sceneBuildIndex);
    }
}
