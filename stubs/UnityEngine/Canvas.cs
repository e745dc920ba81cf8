// Stand-in for Unity's Canvas: its render mode, as set; renders nothing.
namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }
}
