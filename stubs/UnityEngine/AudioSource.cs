// Stand-in for Unity's AudioSource (minimal: the pitch scripts set); plays nothing.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        [field: SerializeField] public float pitch { get; set; } = 1f;
    }
}
