using UnityEngine;

namespace Curve
{
	/*
	 * A handle of a curve point; a point is itself a handle of the curve
	 */
	public class CurveHandle : MonoBehaviour
	{
		public CurvePointType Point;

		// The point holding this handle: its parent in the hierarchy
		public CurveHandle Parent => transform.parent ? transform.parent.GetComponent<CurveHandle>() : null;

		public CurveHandle Instance => this;

		// The handle on the other side of the same point
		public CurveHandle ChainedHandle => Parent is CurvePoint point ? point.GetLink(this) : null;
	}
}
