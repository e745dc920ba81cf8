// Stand-in for Unity UI's GraphicRaycaster: marks a canvas whose graphics take pointer hits; casts nothing here.
namespace UnityEngine.UI
{
    public partial class GraphicRaycaster : MonoBehaviour { }
}
