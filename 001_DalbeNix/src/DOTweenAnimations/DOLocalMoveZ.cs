using DG.Tweening;

namespace DOTweenAnimations
{
    public class DOLocalMoveZ : DOTweenAnimation
    {
        /// <summary>
        /// Only Z values are declared here; this class has no X or Y fields.
        /// </summary>
        public float startZ, endZ;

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
