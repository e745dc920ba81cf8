// Stand-in for Unity's Texture: an asset reference; nothing is drawn.
namespace UnityEngine
{
    public partial class Texture : Object { }
}
