// Stand-in for Unity's RuntimeAnimatorController: an asset holding its clips.
namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
