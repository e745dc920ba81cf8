// Stand-in for Unity's Texture2D: keeps the pixels set on it.
namespace UnityEngine
{
    public sealed partial class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height) { m_Pixels = new Color[width * height]; this.width = width; this.height = height; }
        public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
        public void Apply() { }
    }
}
