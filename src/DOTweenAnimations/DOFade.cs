/*
 * Fades a CanvasGroup's alpha between two stored values. Display shows or hides the group by
 * playing forward to endAlpha or backward to startAlpha.
 */
using DG.Tweening;
using UnityEngine;

namespace DOTweenAnimations
{
	[RequireComponent(typeof(CanvasGroup))]
	public class DOFade : DOTweenAnimation
	{
		#region Variables

		public float startAlpha = 1;
		public float endAlpha = 1;
		private CanvasGroup canvasGroup;
		public CanvasGroup CanvasGroup { get { return canvasGroup ?? (canvasGroup = GetComponent<CanvasGroup>()); } }
		#endregion
		
		#region DOTweenAnimation Methods
		
		public override Tweener DOTween( bool forward = true ) {
			return CanvasGroup.DOFade(forward ? endAlpha : startAlpha, duration);
		}
		public override void SetToStartValue( bool forward = true ) {
			CanvasGroup.alpha = forward ? startAlpha : endAlpha;
		}
		public override void MoveToStartValue( float duration ) {
			CanvasGroup.DOFade(startAlpha, duration).SetEase(ease);
		}
		#endregion


		/// <summary>
		/// Kills any running tween first. With withFade false, alpha is set straight to the target,
		/// so the tween Play still starts runs from the target to itself; Display(false, false),
		/// for example, snaps to startAlpha and then plays backward toward startAlpha.
		/// </summary>
		public Tweener Display(bool value, bool withFade = true)
		{
			if(tweener != null)
			{
				tweener.Kill();
			}

			if(!withFade)
			{
				UpdateCanvasGroup(value);
			}

			return Play(value);
		}
		public void UpdateCanvasGroup(bool value)
		{
			if(CanvasGroup != null)
			{
				CanvasGroup.alpha = value ? endAlpha : startAlpha;
			}
		}
	}
}
