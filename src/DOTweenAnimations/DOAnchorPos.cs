/*
 * Tweens a RectTransform's anchored position between two stored points. It implements the shared
 * start/end animation contract, so the base class's Play can build, ease and loop the tween.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

namespace DOTweenAnimations
{
	[RequireComponent(typeof(RectTransform))]
	public class DOAnchorPos : DOTweenAnimation
	{
		#region Variables

		public Vector2 startPosition = new Vector2();
		public Vector2 endPosition = new Vector2();
		private RectTransform rectTransform;
		/// <summary>
		/// Looks up the RectTransform on first access and caches it; RequireComponent keeps one on
		/// this object.
		/// </summary>
		public RectTransform RectTransform { get { return rectTransform ?? (rectTransform = GetComponent<RectTransform>()); } }
		#endregion

		#region DOTweenAnimation Methods

		public override Tweener DOTween( bool forward = true ) {
			return RectTransform.DOAnchorPos(forward ? endPosition : startPosition, duration);
		}
		public override void SetToStartValue( bool forward = true ) {
			RectTransform.anchoredPosition = forward ? startPosition : endPosition;
		}

		public override void MoveToStartValue( float duration ) {
			RectTransform.DOAnchorPos(startPosition, duration).SetEase(ease);
		}
		
		#endregion
	}
}
