// Stand-in for Unity's Cubemap: an asset reference, nothing is sampled.
namespace UnityEngine
{
    public partial class Cubemap : Texture
    {
    }
}
