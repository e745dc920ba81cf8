// Stand-in for Unity UI's VerticalLayoutGroup: marks a layout parent; no layout pass runs.
namespace UnityEngine.UI
{
    public partial class VerticalLayoutGroup : MonoBehaviour { }
}
