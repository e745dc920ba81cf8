using DG.Tweening;

namespace DOTweenAnimations
{
    public class DOLocalMoveY : DOTweenAnimation
    {
        /// <summary>
        /// Only Y values are declared here; this class has no X or Z fields.
        /// </summary>
        public float startY, endY;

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
