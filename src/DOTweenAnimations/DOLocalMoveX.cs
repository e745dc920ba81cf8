/*
 * Animates only local X between startX and endX; the Y and Z values the transform already has stay
 * untouched during tweens and snaps.
 */
using DG.Tweening;
using UnityEngine;

namespace DOTweenAnimations
{
    public class DOLocalMoveX : DOTweenAnimation
    {
        public float startX, endX;

        public override Tweener DOTween(bool forward = true)
        {
            return transform.DOLocalMoveX(forward ? endX : startX, duration);
        }

        public override void SetToStartValue(bool forward = true)
        {
            // localPosition returns a Vector3 copy, so X is changed on the copy and the whole
            // vector written back.
            Vector3 position = transform.localPosition;
            position.x = forward ? startX : endX;
            transform.localPosition = position;
        }

        public override void MoveToStartValue(float duration)
        {
            transform.DOLocalMoveX(startX, duration).SetEase(ease);
        }
    }
}
