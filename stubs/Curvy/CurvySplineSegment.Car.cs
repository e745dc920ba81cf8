// Stand-in for Curvy's CurvySplineSegment (continued): the control point's pose as the roads read it.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public partial class CurvySplineSegment
    {
        public Vector3 Position => transform.position;
        public Quaternion LocalRotation => transform.localRotation;
    }
}
