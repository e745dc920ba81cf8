// Stand-in for Unity UI's GridLayoutGroup: marks a grid layout parent; no layout pass runs.
namespace UnityEngine.UI
{
    public partial class GridLayoutGroup : MonoBehaviour { }
}
