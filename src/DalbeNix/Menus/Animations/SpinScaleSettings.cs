/*
 * Adds uniform scaling to the spin animation. SpinSettings sets the rotation and stores the
 * angles. This class then adds the initial and starting scale to the same data and lerps
 * localScale toward the fixed target or back to the recorded scale.
 */
using DG.Tweening;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    [CreateAssetMenu(menuName = "DalbeNix/Menus/Animations/Spin&Scale")]
    public class SpinScaleSettings : SpinSettings
    {
        
        [SerializeField, Header("Initial scale"), Tooltip("Whether scale from should be taken from the RectTransform's initial settings, or if it's predefined")] 
        private bool _useInitialScaleFrom;
        [SerializeField] 
        private float _fromScale;
        [SerializeField, Tooltip("Whether scale to should be taken from the RectTransform's initial settings, or if it's predefined")] 
        private bool _useInitialScaleTo;
        [SerializeField] 
        private float _toScale;

        public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
        {
            var instance = base.CreateInstance(caster, rt);
            var dat = (UpdateInstanceData) instance.Data;
            
            // Records the element's scale at creation so _useInitialScaleTo can return to it.
            dat.InitialScale = new Vector2 (rt.localScale.x, rt.localScale.y);
            dat.Scale = new Vector2 (_useInitialScaleFrom ? rt.localScale.x : _fromScale, _useInitialScaleFrom ? rt.localScale.y : _fromScale);
            // Writes the edited data back into the instance for UpdateCallback to read.
            instance.Data = dat;
            
            return instance;
        }

        public override void UpdateCallback(AnimationInstance instance, float ratio)
        {
            base.UpdateCallback(instance, ratio);

            var dat = (UpdateInstanceData) instance.Data;
            
            // For example, from 0 to an initial scale of (1,1) at ratio 0.5 gives (0.5,0.5), and
            // ratios past 1 stay at (1,1).
            instance.RectTransform.localScale = Vector2.Lerp(dat.Scale, new Vector2 (_useInitialScaleTo ? dat.InitialScale.x : _toScale, _useInitialScaleTo ? dat.InitialScale.y : _toScale), ratio);
        }
    }
}
