// Stand-in for TextMeshPro's UI text component.
namespace TMPro
{
    public partial class TextMeshProUGUI : TMP_Text { }
}
