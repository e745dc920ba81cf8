// Stand-in for Shapes' Line: a data holder; draws nothing.
namespace Shapes
{
    public partial class Line : ShapeRenderer { }
}
