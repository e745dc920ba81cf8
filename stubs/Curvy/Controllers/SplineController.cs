// Stand-in for Curvy's SplineController as this project uses it: moves its transform along the
// spline of its SplineRoot at Speed (world units per second) each frame, unless ManualControl is
// set; Position is the relative position (0..1), AbsolutePosition the distance along the spline.
using System;
using UnityEngine;

namespace FluffyUnderware.Curvy.Controllers
{
    public partial class SplineController : MonoBehaviour
    {
        GameObject m_SplineRoot;

        public CurvySpline Spline { get; set; }
        public float Speed { get; set; }
        public float Position { get; set; }
        public MovementDirection MovementDirection { get; set; }
        public bool ManualControl { get; set; }
        public Transform Transform => transform;

        /// <summary>Raised with the move's direction each time the transform is relocated.</summary>
        public event Action<Vector3> RelocateTransformOnSplint;

        public GameObject SplineRoot
        {
            get => m_SplineRoot;
            set { m_SplineRoot = value; Spline = value != null ? value.GetComponentInChildren<CurvySpline>() : null; }
        }

        public float CalculateLength => Spline.Length;

        public float AbsolutePosition
        {
            get => Spline != null ? Spline.TFToDistance(Position) : 0f;
            set => Position = Spline.DistanceToTF(value);
        }

        public float TFtoDistance(float tf) => Spline.TFToDistance(tf);
        public Vector3 InterpolateTangentByDistance(float distance) => Spline.InterpolateTangentByDistance(distance);
        public Vector3 GetTangentPositionByDistance(float distance) => Spline != null ? Spline.InterpolateTangentByDistance(distance) : Vector3.zero;

        void Update()
        {
            if (ManualControl || Spline == null || Spline.Length <= 0f) return;
            float step = Speed * Time.deltaTime / Spline.Length;
            Position = Mathf.Clamp01(Position + (MovementDirection == MovementDirection.Forward ? step : -step));
            Vector3 previous = transform.position;
            transform.position = Spline.Interpolate(Position);
            RelocateTransformOnSplint?.Invoke(transform.position - previous);
        }
    }
}
