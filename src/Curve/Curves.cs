using System.Collections.Generic;
using UnityEngine;

namespace Curve
{
    public static class Curves
    {
        public static Vector2 GetVector2(Vector3 @from)
        {
            // Drops z, so two points differing only in depth map to the same 2D point.
            return new Vector2(from.x, from.y);
        }

        /// <summary>
        /// Capacity is preset to the input length, so adding never regrows the list; a null array
        /// throws.
        /// </summary>
        public static List<Vector2> GetVector2List(Vector3[] points)
        {
            var points2D = new List<Vector2>(points.Length);
            foreach (var point in points)
                points2D.Add(GetVector2(point));
            return points2D;
        }

        public static List<Vector2> GetVector2List(List<Vector3> points)
        {
            var points2D = new List<Vector2>(points.Count);
            foreach (var point in points)
                points2D.Add(GetVector2(point));
            return points2D;
        }

	    /// <summary>
	    /// Only declares when segments get recomputed; nothing in this class acts on the chosen
	    /// mode.
	    /// </summary>
	    public enum ERefreshMode
	    {
			/// <summary>
			/// The segments will be computed new on creation and never any other time.
			/// After that it is assumed that they are constant and a recomputation is not needed.
			/// </summary>
		    Never,
			/// <summary>
			/// The segments will be computed in the next fixed update after the animation was applied.
			/// </summary>
		    FixedUpdate,
			/// <summary>
			/// The segments will be computed in the next update after the animation was applied.
			/// </summary>
		    Update,
			/// <summary>
			/// The segments will be computed in a given amount of seconds.
			/// This can be used if several animations are playing at the same time and the final form of the spline is needed.
			/// With the fixed update or update refresh modes, every single animation will result in a recomputation of the spline, which is not necessary.
			/// </summary>
		    Delay,
			/// <summary>
			/// No recomputation will be performed unless the the spline is queried. This is for performance sensitive scenarios.
			/// </summary>
		    OnAsk,
		    // Other names the curves use for the same modes.
		    ModeFixedUpdate = FixedUpdate,
		    ModeUpdate = Update,
		    EveryFrame = Update,
		    ModeCustom = Delay,
		    OnFixedCustom = Delay,
		    Manual = OnAsk
	    }

    }
}
