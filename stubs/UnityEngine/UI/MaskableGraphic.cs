// Stand-in for Unity UI's MaskableGraphic (the base of Image and text components).
namespace UnityEngine.UI
{
    public abstract partial class MaskableGraphic : Graphic { }
}
