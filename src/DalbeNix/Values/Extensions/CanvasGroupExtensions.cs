using System.Collections;
using UnityEngine;

namespace DalbeNix.Values.Extensions
{
    public static class CanvasGroupExtensions
    {
        /// <summary>
        /// Yieldable: moves the alpha from its current value to the target along the curve over
        /// the time given, and ends exactly on the target.
        /// </summary>
        public static IEnumerator AlphaLocalTo(this CanvasGroup canvasGroup, float alpha, float overTime, AnimationCurve animationCurve)
        {
            float from = canvasGroup.alpha;
            for (float time = 0f; time < overTime; time += Time.deltaTime)
            {
                canvasGroup.alpha = Mathf.LerpUnclamped(from, alpha, animationCurve.Evaluate(time / overTime));
                yield return null;
            }

            canvasGroup.alpha = alpha;
        }
    }
}
