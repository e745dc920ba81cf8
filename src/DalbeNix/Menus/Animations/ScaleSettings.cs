/*
 * Tweens a UI element's x and y scale uniformly between a start value and an end value. The start
 * comes from the instance's base x scale or _from, and the end comes from 1 or _to.
 */
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
	[CreateAssetMenu(fileName = "ScaleSettings", menuName = "Menus/Animations/ScaleSettings", order = 0)]
	public class ScaleSettings : AnimationSettings
	{
		[SerializeField, Header("Scale Specific Settings")]
		[Tooltip("If ticked the animation will start at the scale currently applied to the animated object." +
		         " Otherwise the animation start value will be from the field 'From'")]
		private bool _useInitialScaleFrom;
		[SerializeField] private float _from;
		
		[SerializeField, Tooltip("If ticked the animation will end at scale 1 (no scale applied)." +
		                         " Otherwise the animation end value will be from the field 'To'")]
		private bool _useInitialScaleTo;
		[SerializeField] private float _to;

		public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
		{
			return AnimationInstance.Create<TransformAnimation>(caster, this, rt);
		}

		public override void UpdateCallback(AnimationInstance instance, float ratio)
		{
			TransformAnimation transformInstance = (TransformAnimation)instance;

			// Only BaseScale.x is read, so a non-uniform base scale becomes uniform. With
			// BaseScale.x 0.8, _to 1.2 and ratio 0.5, the result is (1.0, 1.0, 1).
			float from = _useInitialScaleFrom ? transformInstance.BaseScale.x : _from;
			float to = _useInitialScaleTo ? 1f : _to;

			// Writes localScale directly, not through ScaleModifier as bounce does; z is kept at 1.
			transformInstance.RawTransform.localScale = (Vector3)Vector2.Lerp(new Vector2(from, from), new Vector2(to, to), ratio) + Vector3.forward;
		}
	}
}
