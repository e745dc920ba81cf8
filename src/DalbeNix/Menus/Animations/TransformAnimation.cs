using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Instance of the scale presets: keeps the element's scale at creation.
    /// </summary>
    public class TransformAnimation : AnimationInstance
    {
        public Vector2 BaseScale { get; private set; }
        public Transform RawTransform => Rt;

        /// <summary>
        /// Sets x and y of the scale and keeps z.
        /// </summary>
        public Vector2 ScaleModifier
        {
            set => RawTransform.localScale = new Vector3(value.x, value.y, RawTransform.localScale.z);
        }

        private void Awake() => BaseScale = transform.localScale;
    }
}
