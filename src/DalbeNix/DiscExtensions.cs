/*
 * Alpha helpers for a Shapes Disc: set the alpha directly or tween it with DOTween.
 */
using DG.Tweening;
using Shapes;

namespace DalbeNix
{
    public static class DiscExtensions
    {
        public static void SetAlpha(this Disc disc, float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back.
            var color = disc.Color;
            color.a = alpha;
            disc.Color = color;
        }

        public static Tweener DOFade(this Disc disc, float endValue, float duration)
        {
            return DOTween.To(() => disc.Color.a, disc.SetAlpha, endValue, duration).SetTarget(disc);
        }
    }
}
