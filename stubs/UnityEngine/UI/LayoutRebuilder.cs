// Stand-in for Unity UI's LayoutRebuilder: there is no layout pass here, so a rebuild has nothing
// to recompute.
namespace UnityEngine.UI
{
    public static partial class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
