/*
 * Turns a two-finger touch gesture into static per-frame readings of finger separation and line
 * angle, plus their change since the last frame. CalculatePinch first clears all four fields, then
 * fills them only when exactly two touches exist and at least one moved, so callers read the
 * fields right after calling it.
 */
using UnityEngine;

namespace DalbeNix.TouchInput
{
	public class PinchDetector
	{
		private const float pinchTurnRatio = 1.5707964f;

		private const float minTurnAngle = 0.1f;

		private const float pinchRatio = 1f;

		private const float minPinchDistance = 0.1f;

		private const float panRatio = 1f;

		private const float minPanDistance = 0.1f;

		private const float minSwipeDistance = 0.1f;

		public static float turnAngleDelta;

		public static float turnAngle;

		public static float pinchDistanceDelta;

		public static float pinchDistance;

		public static void CalculatePinch()
		{
			turnAngle = turnAngleDelta = 0f;
			pinchDistance = pinchDistanceDelta = 0f;

			if (Input.touchCount != 2) return;

			Touch touch1 = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);
			// One moving finger is enough; if neither moved, the fields stay zero.
			if (touch1.phase != TouchPhase.Moved && touch2.phase != TouchPhase.Moved) return;

			pinchDistance = Vector2.Distance(touch1.position, touch2.position);
			// The previous separation is rebuilt by subtracting each touch's deltaPosition from
			// its current position.
			pinchDistanceDelta = pinchDistance - Vector2.Distance(touch1.position - touch1.deltaPosition, touch2.position - touch2.deltaPosition);
			// A change of 0.1 or less clears both distance and delta, so small jitter reads as no
			// pinch.
			if (Mathf.Abs(pinchDistanceDelta) > minPinchDistance)
				pinchDistanceDelta *= pinchRatio;
			else
				pinchDistance = pinchDistanceDelta = 0f;

			turnAngle = Angle(touch1.position, touch2.position);
			// DeltaAngle gives the signed shortest turn across the 0/360 wrap: going from 350 to
			// 10 degrees gives 20, not -340.
			turnAngleDelta = Mathf.DeltaAngle(Angle(touch1.position - touch1.deltaPosition, touch2.position - touch2.deltaPosition), turnAngle);
			if (Mathf.Abs(turnAngleDelta) > minTurnAngle)
				turnAngleDelta *= pinchTurnRatio;
			else
				turnAngle = turnAngleDelta = 0f;
		}

		/// <summary>
		/// Counter-clockwise angle in degrees (0..360) of the line from pos1 to pos2.
		/// </summary>
		private static float Angle(Vector2 pos1, Vector2 pos2)
		{
			Vector2 from = pos2 - pos1;
			return Mathf.Repeat(Mathf.Atan2(from.y, from.x) * Mathf.Rad2Deg, 360f);
		}
	}
}
