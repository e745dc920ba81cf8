using DG.Tweening;

namespace DOTweenAnimations
{
    public class DOLocalMoveX : DOTweenAnimation
    {
        /// <summary>
        /// Only X values are declared here; this class has no Y or Z fields.
        /// </summary>
        public float startX, endX;

        public override Tweener DOTween(bool forward = true)
        {
            return null;
        }

        public override void SetToStartValue(bool forward = true)
        {
        }

        public override void MoveToStartValue(float duration)
        {
        }
    }
}
