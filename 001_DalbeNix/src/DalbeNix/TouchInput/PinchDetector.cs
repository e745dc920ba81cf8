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

		/// <summary>
		/// Static, so every caller reads and writes one shared gesture state; each delta field
		/// holds the change alongside its current value.
		/// </summary>
		public static float turnAngleDelta;

		public static float turnAngle;

		public static float pinchDistanceDelta;

		public static float pinchDistance;

		public static void CalculatePinch()
		{
		}

		private static float Angle(Vector2 pos1, Vector2 pos2)
		{
			return default(float);
		}
	}
}
