using System.Collections;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    public static class RoutineExt
    {
        /// <summary>
        /// Yielded for one empty frame.
        /// </summary>
        public static object Empty => null;

        /// <summary>
        /// Runs the routine on the AnimationService, apart from the element whose instance id starts it.
        /// </summary>
        public static Coroutine StartRoutineWrapper(this int instanceId, IEnumerator routine) => AnimationService.Play(routine);

        /// <summary>
        /// Runs on the caster, or on the AnimationService when there is none.
        /// </summary>
        public static Coroutine StartCoroutineWrapper(this MonoBehaviour caster, IEnumerator routine) =>
            caster ? caster.StartCoroutine(routine) : AnimationService.Play(routine);
    }
}
