// Stand-in for Unity's Scene: a handle into EngineLoop's scene registry. A root GameObject
// belongs to the scene that was active when it was made (or DontDestroyOnLoad's).
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        EngineLoop.SceneData Data => EngineLoop.SceneOf(m_Handle);
        public int handle => m_Handle;
        public string name => Data?.name;
        public string path => Data?.path;
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.isLoaded ?? false;
        public bool IsValid() => Data != null;

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return EngineLoop.s_objects.Where(go => go.m_transform.m_parent == null && go.m_scene == h).ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }
}
