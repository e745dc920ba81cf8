/*
 * Slides a RectTransform in from, or out to, an offset beside its current anchored position.
 * CreateInstance reads the position once and builds a shift from the chosen side and the offset.
 * It stores From and To in the instance data. UpdateCallback then places the element between them
 * by the tween ratio. Subclasses call this base and add their own fields to the same data.
 */
using DG.Tweening;
using DalbeNix.Menus.Utils;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    [CreateAssetMenu(menuName = "DalbeNix/Menus/Animations/Slide")]
    public class SlideSettings : AnimationSettings
    {
        private enum Direction
        {
            Top,
            Bottom,
            Right,
            Left
        }
        
        [SerializeField, Header("Spline")] private Direction _direction = Direction.Top;
        [SerializeField] private AnimationDirection _type = AnimationDirection.In;
        /// <summary>
        /// When absolute, _offset is in anchored-position units on both axes. Otherwise it scales
        /// the rect's own size, so 1 means one full width or height.
        /// </summary>
        [SerializeField] private bool _absolute; // If not absolute then it'll be based on the rect transform's size
        [SerializeField, Min(0)] private float _offset;

        public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
        {
            var instance = base.CreateInstance(caster, rt);

            var position = rt.anchoredPosition;
            // For example, a 200x100 rect with _offset 0.5, not absolute, gives distance (100,50).
            // The Top direction then shifts by (0,50).
            var distance = _absolute ? Vector2.one * _offset : rt.rect.size * _offset;

            Vector2 shift;
            switch (_direction)
            {
                case Direction.Top:
                    shift = new Vector2(0, distance.y);
                    break;
                case Direction.Bottom:
                    shift = new Vector2(0, -distance.y);
                    break;
                case Direction.Right:
                    shift = new Vector2(distance.x, 0);
                    break;
                // Left falls through to the default branch, so any value other than Top, Bottom or
                // Right shifts left.
                default:
                    shift = new Vector2(-distance.x, 0);
                    break;
            }
            
            // In starts at the shifted spot and ends at the current position. Out starts at the
            // current position and ends shifted.
            instance.Data = new UpdateInstanceData
            {
                From = _type == AnimationDirection.In ? position + shift : position,
                To = _type == AnimationDirection.Out ? position + shift : position
            };
            
            return instance;
        }

        public override void UpdateCallback(AnimationInstance instance, float ratio)
        {
            base.UpdateCallback(instance, ratio);

            var dat = (UpdateInstanceData) instance.Data;

            // LerpUnclamped lets eased ratios below 0 or above 1 overshoot past From or To.
            instance.RectTransform.anchoredPosition = Vector3.LerpUnclamped(dat.From, dat.To, ratio);
        }
    }
}
