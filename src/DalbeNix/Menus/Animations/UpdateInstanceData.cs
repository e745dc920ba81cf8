using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Start and end values the slide and spin presets keep in AnimationInstance.Data.
    /// </summary>
    public struct UpdateInstanceData
    {
        public Vector2 From, To;
        public float SpinFrom, SpinTo;
        public Vector2 InitialScale, Scale;
    }
}
