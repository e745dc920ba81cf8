using UnityEngine;

namespace Curve
{
    public static class Bezier
    {
        public enum BezierType
        {
            Quadratic,
            Cubic
        }

        /// <summary>
        /// Quadratic curve from start to end pulled by the end's handle only.
        /// </summary>
        public static Vector3 GetPositionWithoutFrontInfluence(Vector3 start, Vector3 end, Vector3 endHandle, float t)
            => Vector3.Lerp(Vector3.Lerp(start, endHandle, t), Vector3.Lerp(endHandle, end, t), t);

        /// <summary>
        /// A cubic curve from start to end with the handles a (start side) and b (end side).
        /// </summary>
        public class Points
        {
            private readonly Vector3 _start, _a, _b, _end;

            public Points(Vector3 start, Vector3 a, Vector3 b, Vector3 end)
            {
                _start = start;
                _a = a;
                _b = b;
                _end = end;
            }

            public Vector3 GetPoint(float t)
            {
                float u = 1f - t;
                return u * u * u * _start + 3f * u * u * t * _a + 3f * u * t * t * _b + t * t * t * _end;
            }

            /// <summary>
            /// Evenly spaced points from one time to another; smoothness * 10 steps span the whole curve.
            /// </summary>
            public Vector3[] GetAllPointsInRange(float from, float to, int smoothness)
            {
                int count = Mathf.Max(2, Mathf.RoundToInt((to - from) * smoothness * 10f) + 1);
                Vector3[] points = new Vector3[count];
                for (int i = 0; i < count; i++) points[i] = GetPoint(Mathf.Lerp(from, to, i / (count - 1f)));
                return points;
            }
        }

        /// <summary>
        /// The part between two curve points: their positions and facing handles.
        /// </summary>
        public class Group
        {
            private readonly Vector3 _start, _a, _b, _end;

            public Group(Vector3 start, Vector3 a, Vector3 b, Vector3 end)
            {
                _start = start;
                _a = a;
                _b = b;
                _end = end;
            }

            public Points CreatePoints(int pointsCount) => new Points(_start, _a, _b, _end);
        }
    }
}
