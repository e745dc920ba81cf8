/*
 * Animates only local Y between startY and endY; the X and Z values the transform already has stay
 * untouched during tweens and snaps.
 */
using DG.Tweening;
using UnityEngine;

namespace DOTweenAnimations
{
    public class DOLocalMoveY : DOTweenAnimation
    {
        public float startY, endY;

        public override Tweener DOTween(bool forward = true)
        {
            return transform.DOLocalMoveY(forward ? endY : startY, duration);
        }

        public override void SetToStartValue(bool forward = true)
        {
            // localPosition returns a Vector3 copy, so Y is changed on the copy and the whole
            // vector written back.
            Vector3 position = transform.localPosition;
            position.y = forward ? startY : endY;
            transform.localPosition = position;
        }

        public override void MoveToStartValue(float duration)
        {
            transform.DOLocalMoveY(startY, duration).SetEase(ease);
        }
    }
}
