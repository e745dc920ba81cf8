// Stand-in for Unity's Animator.speed: the playback speed, as set.
namespace UnityEngine
{
    public partial class Animator
    {
        public float speed { get; set; } = 1f;
    }
}
