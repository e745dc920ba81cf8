/*
 * Grows a UI element's scale from its base scale by up to _amount, on both axes, on one axis, or
 * as a squash that grows one axis while shrinking the other. It uses TransformAnimation instances
 * so UpdateCallback can write ScaleModifier.
 */
using DalbeNix.Menus.Animations;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
	[CreateAssetMenu(fileName = "BounceSettings", menuName = "Menus/Animations/BounceSettings", order = 0)]
	public class BounceSettings : AnimationSettings
	{
		[SerializeField, Header("Bounce Specific Settings")] 
		private float _amount;
		[SerializeField] private Direction _direction = Direction.Uniform;

		/// <summary>
		/// With BaseScale (1,1), _amount 0.2 and ratio 0.5, Uniform gives (1.1,1.1) and
		/// SquashHorizontal gives (1.1,0.9).
		/// </summary>
		public override void UpdateCallback(AnimationInstance instance, float ratio)
		{
			TransformAnimation transformInstance = (TransformAnimation)instance;

			switch (_direction)
			{
				case Direction.Uniform:
					transformInstance.ScaleModifier = transformInstance.BaseScale + Vector2.one * (ratio * _amount);
					break;
				case Direction.Horizontal:
					transformInstance.ScaleModifier = transformInstance.BaseScale + Vector2.right * (ratio * _amount);
					break;
				case Direction.Vertical:
					transformInstance.ScaleModifier = transformInstance.BaseScale + Vector2.up * (ratio * _amount);
					break;
				case Direction.SquashHorizontal:
					transformInstance.ScaleModifier = transformInstance.BaseScale + new Vector2(ratio * _amount, -(ratio * _amount));
					break;
				case Direction.SquashVertical:
					transformInstance.ScaleModifier = transformInstance.BaseScale + new Vector2(-(ratio * _amount), ratio * _amount);
					break;
			}
		}

		public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
		{
			return AnimationInstance.Create<TransformAnimation>(caster, this, rt);
		}

		private enum Direction
		{
			Uniform, Horizontal, Vertical, SquashHorizontal, SquashVertical
		}
	}
}
