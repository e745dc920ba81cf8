// Stand-in for Curvy's CurvySplineSegment: a control point of a spline (its transform) with its
// Bezier handles kept as data.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public partial class CurvySplineSegment : MonoBehaviour
    {
        public Vector3 Handle1 { get; set; }
        public Vector3 Handle2 { get; set; }
    }
}
