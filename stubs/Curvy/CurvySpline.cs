// Stand-in for Curvy's CurvySpline: a Catmull-Rom spline through the world positions of its
// control points (its child CurvySplineSegments, or those it adds). TF runs 0..1 over the
// segments, one equal share each; lengths and nearest points come from 20 samples per segment.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public partial class CurvySpline : MonoBehaviour
    {
        const int Samples = 20;
        List<CurvySplineSegment> m_ControlPoints;

        public List<CurvySplineSegment> ControlPoints
            => m_ControlPoints ??= new List<CurvySplineSegment>(GetComponentsInChildren<CurvySplineSegment>());

        public CurvySplineSegment Add()
        {
            var segment = new GameObject("CP" + ControlPoints.Count).AddComponent<CurvySplineSegment>();
            segment.transform.SetParent(transform, false);
            ControlPoints.Add(segment);
            return segment;
        }

        Vector3 Point(int index) => ControlPoints[Mathf.Clamp(index, 0, ControlPoints.Count - 1)].transform.position;

        /// <summary>
        /// Returns world positions taken from the control points' transforms, whereas Curvy's
        /// Interpolate(tf) gives positions in the spline's local space.
        /// </summary>
        public Vector3 Interpolate(float tf)
        {
            if (ControlPoints.Count < 2) return ControlPoints.Count == 1 ? Point(0) : transform.position;
            float x = Mathf.Clamp01(tf) * (ControlPoints.Count - 1);
            int s = Mathf.Min((int)x, ControlPoints.Count - 2);
            float f = x - s;
            Vector3 p0 = Point(s - 1), p1 = Point(s), p2 = Point(s + 1), p3 = Point(s + 2);
            return 0.5f * (2f * p1 + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (f * f * f));
        }

        public Vector3 InterpolateTangent(float tf)
            => (Interpolate(tf + 0.001f) - Interpolate(tf - 0.001f)).normalized;

        // Distance along the spline at each sample; sample i sits at TF i / (count - 1).
        float[] Distances()
        {
            int count = Mathf.Max(1, ControlPoints.Count - 1) * Samples + 1;
            var distances = new float[count];
            Vector3 previous = Interpolate(0f);
            for (int i = 1; i < count; i++)
            {
                Vector3 p = Interpolate(i / (count - 1f));
                distances[i] = distances[i - 1] + Vector3.Distance(previous, p);
                previous = p;
            }
            return distances;
        }

        /// <summary>
        /// Length resamples the whole spline on every read, whereas Curvy keeps the length cached
        /// since its last refresh.
        /// </summary>
        public float Length => Distances()[^1];

        public float TFToDistance(float tf)
        {
            float[] d = Distances();
            float x = Mathf.Clamp01(tf) * (d.Length - 1);
            int i = Mathf.Min((int)x, d.Length - 2);
            return Mathf.Lerp(d[i], d[i + 1], x - i);
        }

        public float DistanceToTF(float distance)
        {
            float[] d = Distances();
            int i = 1;
            while (i < d.Length - 1 && d[i] < distance) i++;
            float f = d[i] > d[i - 1] ? Mathf.Clamp01((distance - d[i - 1]) / (d[i] - d[i - 1])) : 0f;
            return (i - 1 + f) / (d.Length - 1);
        }

        public Vector3 InterpolateByDistance(float distance) => Interpolate(DistanceToTF(distance));

        public Vector3 InterpolateTangentByDistance(float distance) => InterpolateTangent(DistanceToTF(distance));

        public float GetNearestPointTF(Vector3 position)
        {
            int count = Mathf.Max(1, ControlPoints.Count - 1) * Samples;
            float best = 0f, bestSqr = float.MaxValue;
            for (int i = 0; i < count; i++)
            {
                Vector3 a = Interpolate(i / (float)count), b = Interpolate((i + 1f) / count), ab = b - a;
                float f = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, ab) / ab.sqrMagnitude) : 0f;
                float sqr = (a + ab * f - position).sqrMagnitude;
                if (sqr < bestSqr) { bestSqr = sqr; best = (i + f) / count; }
            }
            return best;
        }

        public Vector3 GetNearestPoint(Vector3 position, Space space)
        {
            Vector3 world = space == Space.Self ? transform.TransformPoint(position) : position;
            Vector3 nearest = Interpolate(GetNearestPointTF(world));
            return space == Space.Self ? transform.InverseTransformPoint(nearest) : nearest;
        }
    }
}
