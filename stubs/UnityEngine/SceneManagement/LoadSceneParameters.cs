// Stand-in for Unity's SceneManagement.LoadSceneParameters.
namespace UnityEngine.SceneManagement
{
    public partial struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
    }
}
