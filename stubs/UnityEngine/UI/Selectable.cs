// Stand-in for Unity UI's Selectable: the interactable flag, target graphic and colour tints, as set.
namespace UnityEngine.UI
{
    public partial class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public ColorBlock colors { get; set; } = new ColorBlock { colorMultiplier = 1f };
    }

    public partial struct ColorBlock
    {
        public float colorMultiplier { get; set; }
    }
}
