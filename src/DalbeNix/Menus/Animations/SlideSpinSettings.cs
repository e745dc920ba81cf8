/*
 * Adds a z-axis spin to the slide animation. The start and end angles are copied into the slide's
 * instance data at creation, then interpolated after the base has set the position.
 */
using DG.Tweening;
using DalbeNix.Menus.Utils;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    [CreateAssetMenu(menuName = "DalbeNix/Menus/Animations/Slide&Spin")]
    public class SlideSpinSettings : SlideSettings
    {
        [SerializeField, Header("Spin")] private float _from;

        [SerializeField] private float _to;
        
        public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
        {
            var instance = base.CreateInstance(caster, rt);
            var dat = (UpdateInstanceData) instance.Data;
            
            // Angles are in degrees and are stored per instance next to the slide's From and To.
            dat.SpinFrom = _from;
            dat.SpinTo = _to;
            instance.Data = dat;
            
            return instance;
        }
        
        public override void UpdateCallback(AnimationInstance instance, float ratio)
        {
            base.UpdateCallback(instance, ratio);

            var dat = (UpdateInstanceData) instance.Data;
            
            // The whole localRotation is replaced with a rotation about z only, and Mathf.Lerp
            // clamps ratio to 0..1.
            instance.RectTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(dat.SpinFrom, dat.SpinTo, ratio));
        }
    }
}
