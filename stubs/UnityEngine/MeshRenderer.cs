// Stand-in for Unity's MeshRenderer: a Renderer.
namespace UnityEngine
{
    public partial class MeshRenderer : Renderer { }
}
