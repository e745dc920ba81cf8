// Stand-in for TextMeshPro's TMP_Text: keeps its text and colour; draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
