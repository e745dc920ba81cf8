// Stand-in for Unity's Sprite: an asset reference; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class Sprite : Object { }
}
