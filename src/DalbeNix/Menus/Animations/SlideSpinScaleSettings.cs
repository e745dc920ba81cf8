/*
 * Chains the slide, spin and scale animations. This class inherits from SlideSpinSettings, which
 * inherits from SlideSettings. Each CreateInstance call adds its own fields to the same instance
 * data. Each UpdateCallback call first lets the base set position and rotation, then writes
 * localScale.
 */
using DG.Tweening;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    [CreateAssetMenu(menuName = "DalbeNix/Menus/Animations/Slide&Spin&Scale")]
    public class SlideSpinScaleSettings : SlideSpinSettings
    {
        [SerializeField, Header("Initial scale"), Tooltip("Whether scale from should be taken from the RectTransform's initial settings, or if it's predefined")]
        private bool _useInitialScaleFrom;

        /// <summary>
        /// This is a uniform scale used on both x and y when _useInitialScaleFrom is off.
        /// </summary>
        [SerializeField] private float _fromScale;

        [SerializeField, Tooltip("Whether scale to should be taken from the RectTransform's initial settings, or if it's predefined")]
        private bool _useInitialScaleTo;

        /// <summary>
        /// This is a uniform target scale used when _useInitialScaleTo is off.
        /// </summary>
        [SerializeField] private float _toScale;

        public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
        {
            var instance = base.CreateInstance(caster, rt);
            var dat = (UpdateInstanceData) instance.Data;

            dat.InitialScale = new Vector2(rt.localScale.x, rt.localScale.y);
            // The start scale is either the element's current x and y scale or (_fromScale,
            // _fromScale).
            dat.Scale = new Vector2(_useInitialScaleFrom ? rt.localScale.x : _fromScale,
                _useInitialScaleFrom ? rt.localScale.y : _fromScale);
            // Writes the edited data back so the update step sees the scale fields.
            instance.Data = dat;

            return instance;
        }

        public override void UpdateCallback(AnimationInstance instance, float ratio)
        {
            base.UpdateCallback(instance, ratio);

            var dat = (UpdateInstanceData) instance.Data;

            // The ratio is clamped here, unlike the base slide, so scale stops exactly at its
            // target. Assigning a Vector2 to localScale sets z to 0.
            instance.RectTransform.localScale = Vector2.Lerp(dat.Scale,
                new Vector2(_useInitialScaleTo ? dat.InitialScale.x : _toScale,
                    _useInitialScaleTo ? dat.InitialScale.y : _toScale), ratio);
        }
    }
}
