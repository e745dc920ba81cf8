/*
 * Animates only local Z between startZ and endZ; the X and Y values the transform already has stay
 * untouched during tweens and snaps.
 */
using DG.Tweening;
using UnityEngine;

namespace DOTweenAnimations
{
    public class DOLocalMoveZ : DOTweenAnimation
    {
        public float startZ, endZ;

        public override Tweener DOTween(bool forward = true)
        {
            return transform.DOLocalMoveZ(forward ? endZ : startZ, duration);
        }

        public override void SetToStartValue(bool forward = true)
        {
            // localPosition returns a Vector3 copy, so Z is changed on the copy and the whole
            // vector written back.
            Vector3 position = transform.localPosition;
            position.z = forward ? startZ : endZ;
            transform.localPosition = position;
        }

        public override void MoveToStartValue(float duration)
        {
            transform.DOLocalMoveZ(startZ, duration).SetEase(ease);
        }
    }
}
