// Stand-in for UnityEngine.SceneManagement.SceneManager. Scenes are engine assets that are not
// written, so LoadScene cannot load one: it logs that it was asked and does nothing else (the
// objects and statics of the running game stay as they are).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();

        public static void LoadScene(int sceneBuildIndex)
        {
            Debug.Log("SceneManager.LoadScene(" + sceneBuildIndex + ") asked; scenes are not written, nothing is loaded");
        }
    }
}
