/*
 * Animates a joystick skin. OnInitialize records the rest anchored position and the root's world
 * position. OnActivate restores both and fades and scales the root in from zero, and OnDeactivate
 * fades and scales it out. OnUpdate and OnUp pin the root to the joystick's start position and the
 * center to its current position.
 */
using UnityEngine;
using DG.Tweening;

namespace DalbeNix.VirtualJoysticks.Skins
{
    public class Stretchy : Skin
    {
        public enum LimitTypes { Center, EdgeOut, EdgeIn }

        [SerializeField, Range(0, 1.5f)] protected float stickFactorRadius;


        float scaleFactor;
        [SerializeField] protected CanvasGroup mainCanvasGroup;
        [SerializeField] protected RectTransform rootRectTransfrom, centerRectTransfrom, stickRectTransfrom;
        protected Sequence displaySequence;
        [SerializeField] float displayAnimationDuration = 0.25f;

        protected RectTransform rect => (RectTransform)transform;
        protected Vector2 LocalPosition;
        protected Vector3 Center;

        protected override void OnInitialize()
        {
            LocalPosition = rect.anchoredPosition;
            Center = rootRectTransfrom.position;
        }
        public override void OnActivate()
        {
            //Display
            mainCanvasGroup.alpha = 0;
            rect.anchoredPosition = LocalPosition;
            rootRectTransfrom.position = Center;
            rootRectTransfrom.localScale = Vector3.zero;
            // Killing the running sequence before building a new one keeps a show tween and a hide
            // tween from driving the same alpha and scale at once.
            displaySequence.Kill();
            displaySequence = DOTween.Sequence();
            displaySequence.Insert(0, mainCanvasGroup.DOFade(1, displayAnimationDuration));
            displaySequence.Insert(0, rootRectTransfrom.DOScale(1, displayAnimationDuration).SetEase(Ease.OutSine));
        }
        public override void OnDown()
        {

        }
        public override void OnUpdate()
        {
            // These assignments set world positions, so the joystick's StartPosition and
            // CurrentPosition are applied as world-space points.
            rootRectTransfrom.position = virtualJoystick.StartPosition;
            centerRectTransfrom.position = virtualJoystick.CurrentPosition;
        }
        public override void OnUp()
        {
            OnUpdate();
        }
        public override void OnDeactivate()
        {
            displaySequence.Kill();
            displaySequence = DOTween.Sequence();
            displaySequence.Insert(0, mainCanvasGroup.DOFade(0, displayAnimationDuration));
            displaySequence.Insert(0, rootRectTransfrom.DOScale(0, displayAnimationDuration).SetEase(Ease.InSine));
        }

        /// <summary>
        /// The center transform, not this object's rect, is returned as the initial position.
        /// </summary>
        public override RectTransform InitialPosition() => centerRectTransfrom;





    }
}
