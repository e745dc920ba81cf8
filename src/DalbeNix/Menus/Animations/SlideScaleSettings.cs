/*
 * Extends the slide animation with a uniform scale. At creation it records the element's current
 * scale and picks a start scale. On each update the base slide moves the position first, then
 * localScale is lerped from that start scale toward either the recorded scale or the fixed target.
 */
using DG.Tweening;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    [CreateAssetMenu(menuName = "DalbeNix/Menus/Animations/Slide&Scale")]
    public class SlideScaleSettings : SlideSettings
    {
        [SerializeField, Header("Initial scale"), Tooltip("Whether scale from should be taken from the RectTransform's initial settings, or if it's predefined")] private bool _useInitialScaleFrom;
        [SerializeField] private float _from;
        [SerializeField, Tooltip("Whether scale to should be taken from the RectTransform's initial settings, or if it's predefined")] private bool _useInitialScaleTo;
        [SerializeField] private float _to;
        
        public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
        {
            var instance = base.CreateInstance(caster, rt);
            // The cast relies on SlideSettings.CreateInstance having stored an UpdateInstanceData
            // in Data.
            var dat = (UpdateInstanceData) instance.Data;

            dat.InitialScale = new Vector2 (rt.localScale.x, rt.localScale.y);
            // For example, with _useInitialScaleFrom off and _from at 0, the element starts at
            // scale (0,0) whatever its current size is.
            dat.Scale = new Vector2 (_useInitialScaleFrom ? rt.localScale.x : _from, _useInitialScaleFrom ? rt.localScale.y : _from);
            // Writes the edited data back into the instance so UpdateCallback can read
            // InitialScale and Scale.
            instance.Data = dat;
            
            return instance;
        }

        public override void UpdateCallback(AnimationInstance instance, float ratio)
        {
            base.UpdateCallback(instance, ratio);

            var dat = (UpdateInstanceData) instance.Data;

            // Vector2.Lerp clamps ratio to 0..1, so an easing that overshoots moves the position
            // but not the scale. Assigning a Vector2 to localScale sets z to 0.
            instance.RectTransform.localScale = Vector2.Lerp(dat.Scale, new Vector2(_useInitialScaleTo ? dat.InitialScale.x : _to, _useInitialScaleTo ? dat.InitialScale.y : _to), ratio);
        }
    }
}
