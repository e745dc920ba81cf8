// Stand-in for Unity's AnimationClip: an asset reference only.
namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
    }
}
