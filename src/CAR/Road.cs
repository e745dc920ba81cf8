using FluffyUnderware.Curvy;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// A piece of road: a spline cars drive along, from its first control point to its end.
    /// </summary>
    public class Road : MonoBehaviour
    {
        [SerializeField] private CurvySpline _spline;

        public CurvySpline Spline => _spline;
        public CurvySplineSegment StartNode => _spline.ControlPoints[0];
        public Vector3 StartPosition => _spline.Interpolate(0f);
        public Vector3 EndPosition => _spline.Interpolate(1f);
    }
}
