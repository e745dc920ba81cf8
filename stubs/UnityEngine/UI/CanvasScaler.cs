// Stand-in for Unity UI's CanvasScaler: only its setting enums are used.
namespace UnityEngine.UI
{
    public partial class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }
    }
}
