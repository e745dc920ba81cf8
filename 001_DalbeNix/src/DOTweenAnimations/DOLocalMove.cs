using DG.Tweening;
using UnityEngine;
namespace DOTweenAnimations
{
	public class DOLocalMove : DOTweenAnimation
	{
		/// <summary>
		/// Public fields are serialized by Unity, so values set in the Inspector persist with the
		/// object.
		/// </summary>
		public Vector3 startPosition;
		public Vector3 endPosition;
		public override Tweener DOTween(bool forward=true)
		{
			return null;
		}
		
		public override void SetToStartValue(bool forward=true)
		{
		}
		
		public override void MoveToStartValue(float duration)
		{
		}
		
	}
}
