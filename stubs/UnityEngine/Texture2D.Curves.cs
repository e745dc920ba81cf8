// Stand-in for Unity's Texture2D (size and pixel reads, for the colour picker).
namespace UnityEngine
{
    public sealed partial class Texture2D
    {
        public int width { get; }
        public int height { get; }

        public Color GetPixel(int x, int y) => m_Pixels[y * width + x];
    }
}
