// Stand-in for Shapes' Polygon: keeps the points set on it; draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Shapes
{
    public partial class Polygon : ShapeRenderer
    {
        public List<Vector2> points = new List<Vector2>();

        public void SetPoints(List<Vector2> points) => this.points = new List<Vector2>(points);
    }
}
