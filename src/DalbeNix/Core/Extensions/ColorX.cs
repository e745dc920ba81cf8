using UnityEngine;

namespace DalbeNix.Core.Extensions
{
    public static class ColorX
    {
        public static Color HexToColor(this string s)
        {
            // Accepts the formats ColorUtility parses, such as "#RRGGBB" or colour names. Anything
            // it rejects becomes black.
            if (ColorUtility.TryParseHtmlString(s, out Color color))
                return color;

            return Color.black;
        }

        public static Color WithColor(this Color _colorA, Color _colorB)
        {
            // Takes RGB from the second colour and keeps the alpha of the first.
            return new Color(_colorB.r, _colorB.g, _colorB.b, _colorA.a);
        }
        public static Color WithAlpha(this Color _colorA, float _alpha)
        {
            return new Color(_colorA.r, _colorA.g, _colorA.b, _alpha);
        }

        /// <summary>
        /// Returns a texture 1x1 px by default
        /// </summary>
        /// <param name="_color"></param>
        /// <param name="_width"></param>
        /// <param name="_height"></param>
        /// <returns>A texture 1x1 px by default</returns>
        public static Texture2D ToTexture2D(this Color _color, int _width = 1, int _height = 1)
        {
            // Each call makes a new texture. The caller owns it and must destroy it.
            Texture2D texture2d = new Texture2D(_width, _height);
            Color[] pixels = new Color[_width * _height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = _color;
            texture2d.SetPixels(pixels); // not updated until .Apply()
            texture2d.Apply();
            return texture2d;
        }
    }
}
