// Stand-in for Unity's CanvasRenderer: the component UI graphics draw through; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class CanvasRenderer : Component { }
}
