/*
 * Tweens an Image's fillAmount between two stored values through the shared start/end animation
 * contract; the cached Image property relies on RequireComponent keeping an Image on this object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DOTweenAnimations
{
	[RequireComponent(typeof(Image))]
	public class DOFillAmount : DOTweenAnimation
	{
		#region Variables

		public float startFillAmount = 1;
		public float endFillAmount = 1;
		private Image image;
		public Image Image { get { return image ?? (image = GetComponent<Image>()); } }
		#endregion

		#region DOTweenAnimation Methods

		public override Tweener DOTween( bool forward = true ) {
			return Image.DOFillAmount(forward ? endFillAmount : startFillAmount, duration);
		}

		/// <summary>
		/// Snaps to the value that a tween in the given direction starts from: startFillAmount
		/// going forward, endFillAmount going backward.
		/// </summary>
		public override void SetToStartValue( bool forward = true ) {
			Image.fillAmount = forward ? startFillAmount : endFillAmount;
		}

		public override void MoveToStartValue( float duration ) {
			Image.DOFillAmount(startFillAmount, duration).SetEase(ease);
		}

		#endregion
	}
}
