using System;
using System.Collections;
using DalbeNix.Menus.Animations;
using UnityEngine;

namespace DalbeNix.Menus.Transitions
{
	/// <summary>
	/// Plays an animation preset on the menu's body, as the manager's tracked transition of that
	/// menu, then calls back.
	/// </summary>
	[CreateAssetMenu(fileName = "AnimationTransition", menuName = "Menus/Transitions/AnimationTransition")]
	public class AnimationTransition : Transition
	{
		[SerializeField] private AnimationSettings _animation;

		public override void Play(Menu menu, Action callback = null) =>
			MenuManager.Instance.PlayTransition(menu, Playing(menu, callback));

		private IEnumerator Playing(Menu menu, Action callback)
		{
			// A transition cut short left its animation running on the body: it is stopped here.
			menu.basics.Body.RectTransform.ResetAnimations();

			bool playing = true;
			_animation.PlayAnimation(menu.basics.Body, () => playing = false);
			while (playing)
				yield return null;

			MenuManager.Instance.StopTransition(menu);
			callback?.Invoke();
		}

		public override void SetToFrom(Menu menu) => SetTo(menu, 0f);

		public override void SetToTo(Menu menu) => SetTo(menu, 1f);

		private void SetTo(Menu menu, float ratio)
		{
			AnimationInstance instance = _animation.CreateInstance(menu.basics.Body, menu.basics.Body.RectTransform);
			_animation.UpdateCallback(instance, ratio);
			Destroy(instance);
		}
	}
}
