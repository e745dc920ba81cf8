// Stand-in for Unity's CanvasRenderer: the component a UI graphic draws through; nothing is drawn.
namespace UnityEngine
{
    public sealed partial class CanvasRenderer : Component { }
}
