// Stand-in for Unity's AudioSource (minimal: the pitch scripts set); plays nothing.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public float pitch = 1f;
    }
}
