// Stand-in for TextMeshPro's TMP_Text: keeps the text it is given; nothing is drawn.
namespace TMPro
{
    public partial class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
