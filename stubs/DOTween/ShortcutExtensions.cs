// Stand-in for DOTween's shortcut extensions (ShortcutExtensions and the UI module): tweens on
// transforms, rect transforms, canvas groups and images, with the component as their target.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> V3(Component target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => DOTween.Make<Vector3, VectorOptions>(target, getter, setter, endValue, duration, Vector3.LerpUnclamped);

        static TweenerCore<float, float, FloatOptions> F(Component target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => DOTween.Make<float, FloatOptions>(target, getter, setter, endValue, duration, DOTween.Lerp);

        // One axis of a vector property; the other axes keep their current values.
        static TweenerCore<float, float, FloatOptions> Axis(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration)
            => F(target, () => getter()[axis], x => { Vector3 v = getter(); v[axis] = x; setter(v); }, endValue, duration);

        // Euler angles; Fast takes the shortest way on each axis, FastBeyond360 turns the full difference.
        static TweenerCore<Vector3, Vector3, VectorOptions> Rotate(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            var t = V3(target, getter, setter, endValue, duration);
            if (mode == RotateMode.Fast)
                t.fixEnd = (a, b) => a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z));
            return t;
        }

        // Moves straight to endValue while numJumps arcs of height jumpPower rise on the Y axis.
        static Sequence Jump(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = Math.Max(1, numJumps);
            Sequence s = DOTween.Sequence();
            s.target = target;
            return s.Append(DOTween.Make<Vector3, VectorOptions>(target, getter, setter, endValue, duration, (a, b, t) =>
            {
                float f = t * jumps % 1;
                return Vector3.LerpUnclamped(a, b, t) + Vector3.up * (jumpPower * 4 * f * (1 - f));
            }).SetEase(Ease.Linear));
        }

        /// <summary>
        /// DOTween's DOMove, DOLocalMove, their X, Y and Z forms, DOJump and DOAnchorPos also take
        /// an optional snapping flag that rounds values to whole numbers; the versions in this stub
        /// have no such parameter.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.position, v => target.position = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveZ(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localPosition, v => target.localPosition = v, 2, endValue, duration);

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => Jump(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration);

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(Vector3.one * endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOScaleX(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOScaleY(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, mode);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, mode);

        public static TweenerCore<Quaternion, Quaternion, VectorOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => DOTween.Make<Quaternion, VectorOptions>(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, Quaternion.SlerpUnclamped);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => DOTween.Make<Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped);

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => F(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => F(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
