/*
 * Maps the animation ratio straight to a CanvasGroup's alpha through FadeAnimation instances.
 */
using DalbeNix.Menus.Animations;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
	[CreateAssetMenu(fileName = "FadeSettings", menuName = "Menus/Animations/FadeSettings", order = 0)]
	public class FadeSettings : AnimationSettings
	{
		public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
		{
			return AnimationInstance.Create<FadeAnimation>(caster, this, rt);
		}

		public override void UpdateCallback(AnimationInstance instance, float ratio)
		{
			FadeAnimation fadeAnimation = (FadeAnimation)instance;
			fadeAnimation.CanvasGroup.alpha = ratio;
		}

		/// <summary>
		/// Restores the ease-in-out curve, turns off the extra fade and sets PlayOnce. Duration,
		/// delays and fade timings keep their values.
		/// </summary>
		public void Reset()
		{
			_curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
			_fade = false;
			_playBackType = AnimationPlayBackType.PlayOnce;
		}
	}
}
