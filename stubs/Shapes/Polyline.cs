// Stand-in for Shapes' Polyline: keeps its points, thickness and closed flag; draws nothing.
using System.Collections.Generic;

namespace Shapes
{
    public partial class Polyline : ShapeRenderer
    {
        public List<PolylinePoint> points = new List<PolylinePoint>();
        public float Thickness { get; set; } = 0.125f;
        public bool Closed { get; set; }

        public void SetPoints(List<PolylinePoint> points) => this.points = new List<PolylinePoint>(points);
    }
}
