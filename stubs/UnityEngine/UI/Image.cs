// Stand-in for Unity UI's Image: keeps its sprite and fill amount (clamped to 0..1 as Unity does).
namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }
}
