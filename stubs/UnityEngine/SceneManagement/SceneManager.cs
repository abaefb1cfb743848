// Stand-in for UnityEngine.SceneManagement: LoadScene happens at the end of the frame, through the
// builder that the host registered under the scene's name (PlayerLoop.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => PlayerLoop.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.sActiveScene };
    }
}
