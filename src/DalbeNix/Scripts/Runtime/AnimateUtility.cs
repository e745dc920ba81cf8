using UnityEngine;

namespace DalbeNix.Scripts.Runtime
{
    public static class AnimateUtility
    {
        /// <summary>
        /// Moves value towards target by at most acceleration per second.
        /// </summary>
        public static void AnimateValue(float dt, ref float value, float target, float acceleration = 1f)
        {
            value = Mathf.MoveTowards(value, target, acceleration * dt);
        }
    }
}
