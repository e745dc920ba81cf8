using UnityEngine;

namespace DalbeNix.TouchInput
{
	/// <summary>
	/// One finger (or the mouse, Id -1) from its press to its release.
	/// </summary>
	public class FingerTouch
	{
		public int Id;
		public Vector2 Position;
		public Vector2 StartPosition;
		public float StartTime;
	}
}
