/*
 * Rotates a RectTransform about z from one fixed angle to another. The two angles are stored in
 * fresh instance data at creation and interpolated by the tween ratio on each update.
 */
using DG.Tweening;
using DalbeNix.Menus.Utils;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    [CreateAssetMenu(menuName = "DalbeNix/Menus/Animations/Spin")]
    public class SpinSettings : AnimationSettings
    {
        [SerializeField, Header("Spin")] 
        private float _from;
        [SerializeField] 
        private float _to;
        
        public override AnimationInstance CreateInstance(MonoBehaviour caster, RectTransform rt)
        {
            var instance = base.CreateInstance(caster, rt);
            // This replaces any Data the base CreateInstance set, keeping only the two angles.
            instance.Data = new UpdateInstanceData { SpinFrom = _from, SpinTo = _to };
            
            return instance;
        }
        
        public override void UpdateCallback(AnimationInstance instance, float ratio)
        {
            // Only the rotation is written here. base.UpdateCallback is not called.
            var dat = (UpdateInstanceData) instance.Data;
            
            instance.RectTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(dat.SpinFrom, dat.SpinTo, ratio));
        }
    }
}
