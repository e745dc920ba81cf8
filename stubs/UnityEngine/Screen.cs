// Stand-in for Unity's Screen: a fixed size set by the host through EngineLoop.SetScreen.
namespace UnityEngine
{
    public static partial class Screen
    {
        internal static int s_width, s_height;
        internal static float s_dpi;

        static Screen() { Reset(); }
        public static int width => s_width;
        public static int height => s_height;
        public static float dpi => s_dpi;

        internal static void Reset() { s_width = 1080; s_height = 1920; s_dpi = 440f; }
    }
}
