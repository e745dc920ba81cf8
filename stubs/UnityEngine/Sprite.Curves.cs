// Stand-in for Unity's Sprite (its texture, for the colour picker).
namespace UnityEngine
{
    public sealed partial class Sprite
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}
