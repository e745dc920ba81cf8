// Stand-in for PaintIn3D's P3dPaintableTexture: a data holder that keeps the texture and colour it
// was last cleared to; paints nothing.
using UnityEngine;

namespace PaintIn3D
{
    public partial class P3dPaintableTexture : MonoBehaviour
    {
        public Texture Texture { get; private set; }
        public Color Color { get; private set; }

        public void Clear(Texture texture, Color tint)
        {
            Texture = texture;
            Color = tint;
        }
    }
}
