using System.Collections;
using UnityEngine;

namespace DalbeNix.Values.Extensions
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Stops the routine the handle holds, if any, and starts the new one in its place.
        /// </summary>
        public static void RestartCoroutine(this MonoBehaviour behaviour, IEnumerator routine, ref Coroutine coroutine)
        {
            if (coroutine != null)
                behaviour.StopCoroutine(coroutine);
            coroutine = behaviour.StartCoroutine(routine);
        }
    }
}
