// Stand-in for TextMeshPro's TMP_FontAsset: a font asset reference; nothing is drawn.
namespace TMPro
{
    public partial class TMP_FontAsset : UnityEngine.ScriptableObject { }
}
