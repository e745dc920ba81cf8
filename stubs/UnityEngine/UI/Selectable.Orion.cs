// Stand-in for Unity UI's Selectable.image: the target graphic, as an Image.
namespace UnityEngine.UI
{
    public partial class Selectable
    {
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
    }
}
