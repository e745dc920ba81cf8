// Stand-in for Unity UI's Graphic: a colour on a RectTransform; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract partial class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetMaterialDirty() { }
    }
}
