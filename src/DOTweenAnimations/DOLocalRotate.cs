/*
 * Tweens the transform's local Euler rotation between two Inspector-set angles: DOTween heads for
 * the end (or the start when forward is false), SetToStartValue snaps to the opposite angle, and
 * MoveToStartValue eases back to the start.
 */
using DG.Tweening;
using UnityEngine;

namespace DOTweenAnimations
{
    public class DOLocalRotate : DOTweenAnimation
    {
        public Vector3 startRotation;
        public Vector3 endRotation;
        /// <summary>
        /// With RotateMode.Fast, a turn from 0 to 350 degrees goes -10 degrees; FastBeyond360 turns
        /// the full 350.
        /// </summary>
        public RotateMode rotateMode;

        public override Tweener DOTween(bool forward = true)
        {
            return transform.DOLocalRotate(forward ? endRotation : startRotation, duration, rotateMode);
        }

        public override void SetToStartValue(bool forward = true)
        {
            transform.localRotation = Quaternion.Euler(forward ? startRotation : endRotation);
        }

        public override void MoveToStartValue(float duration)
        {
            // The duration parameter hides the duration field, so this return uses the caller's
            // time.
            transform.DOLocalRotate(startRotation, duration, rotateMode).SetEase(ease);
        }
    }
}
