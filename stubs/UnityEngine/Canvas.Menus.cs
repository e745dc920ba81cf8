// Stand-in for Unity's Canvas, the member the menus set: the sorting order, kept as set.
namespace UnityEngine
{
    public partial class Canvas
    {
        public int sortingOrder { get; set; }
    }
}
