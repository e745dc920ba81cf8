// Stand-in for Unity's SceneManagement.LoadSceneParameters.
namespace UnityEngine.SceneManagement
{
    public partial struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;

        public LoadSceneParameters(LoadSceneMode mode) => loadSceneMode = mode;
    }
}
