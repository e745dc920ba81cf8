// Stand-in for Shapes' Disc: a data holder; draws nothing.
namespace Shapes
{
    public partial class Disc : ShapeRenderer
    {
        public float AngRadiansEnd { get; set; }
    }
}
