// Stand-in for Shapes' PolylinePoint: a point of a polyline with its thickness and colour.
using UnityEngine;

namespace Shapes
{
    public partial struct PolylinePoint
    {
        public Vector3 point;
        public float thickness;
        public Color color;

        public PolylinePoint(Vector3 point)
        {
            this.point = point;
            thickness = 1f;
            color = Color.white;
        }
    }
}
