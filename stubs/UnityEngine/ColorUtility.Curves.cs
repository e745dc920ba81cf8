// Stand-in for Unity's ColorUtility (hex strings of colours).
namespace UnityEngine
{
    public partial class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}";
        }
    }
}
