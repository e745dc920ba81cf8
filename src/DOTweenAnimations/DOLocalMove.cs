/*
 * Tweens the object's local position between startPosition and endPosition, or snaps it to
 * whichever point a forward or backward run begins from.
 */
using DG.Tweening;
using UnityEngine;
namespace DOTweenAnimations
{
	public class DOLocalMove : DOTweenAnimation
	{
		public Vector3 startPosition;
		public Vector3 endPosition;
		public override Tweener DOTween(bool forward=true)
		{
			return transform.DOLocalMove(forward ? endPosition : startPosition, duration);
		}
		
		public override void SetToStartValue(bool forward=true)
		{
			transform.localPosition = forward ? startPosition : endPosition;
		}
		
		public override void MoveToStartValue(float duration)
		{
			// Unlike DOTween, this return-to-start tween applies the inherited ease itself.
			transform.DOLocalMove(startPosition, duration).SetEase(ease);
		}
		
	}
}
