// Stand-in for Unity's SceneManager.LoadScene by build index.
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneBuildIndex, mode);
    }
}
