// Host-only entry point of the engine stand-in: the build's scene list (Unity's Build Settings).
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>Scene paths in build-index order; a scene's name is its file name without extension.</summary>
        public static void SetBuildScenes(params string[] paths) => SceneManager.s_buildScenes = paths;
    }
}
