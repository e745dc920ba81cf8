/*
 * Draws the joystick with three rect transforms and fades a canvas group's alpha with a DOTween
 * sequence. Activation sizes the stick from the joystick's movement radius and fades in. Touching
 * ends a running fade at once. Updates move the root to the joystick's start position and the
 * center to its current position. Deactivation fades out. One sequence at a time is held in
 * displaySequence, and each new fade kills the previous one first.
 */
using DG.Tweening;
using UnityEngine;

namespace DalbeNix.VirtualJoysticks.Skins
{
    public class Default : Skin
    {
        public enum LimitTypes
        {
            Center,
            EdgeOut,
            EdgeIn
        }

        /// <summary>
        /// Recomputed on every OnActivate from the joystick's movement radius, so a value set in
        /// the inspector does not survive activation.
        /// </summary>
        [SerializeField]
        protected float stickFactorRadius;
        [SerializeField]
        protected CanvasGroup mainCanvasGroup;
        [SerializeField]
        protected RectTransform rootRectTransfrom;
        [SerializeField]
        protected RectTransform centerRectTransfrom;
        [SerializeField]
        protected RectTransform stickRectTransfrom;


        [SerializeField]
        protected LimitTypes limitType;

        protected Sequence displaySequence;

        [SerializeField]
        private float displayAnimationDuration;

        public void SetLimitType(LimitTypes _limitType)
        {
            limitType = _limitType;
        }

        protected override void OnInitialize()
        {
            // Children are scaled in place once, when the joystick takes this skin.
            Vector2 l_factorScreenSize = new Vector2(Screen.width / 1920f, Screen.height / 1080f);

            for (int i = 0; i < rootRectTransfrom.childCount; i++)
            {
                // The Vector3 position is converted to Vector2 for the component-wise product, so
                // x and y are scaled by the screen-to-1920x1080 ratio, and z becomes 0 when the
                // result is stored back.
                rootRectTransfrom.GetChild(i).localPosition = rootRectTransfrom.GetChild(i).localPosition * l_factorScreenSize;
            }
        }

        public override void OnActivate()
        {
            Vector2 l_factorScreenSize = new Vector2(Screen.width / 1920f, Screen.height / 1080f);

            // On a 1920x1080 screen this gives (85, 85); on 960x540 it gives (42.5, 42.5).
            Vector2 l_newPosition = new Vector2(Screen.width / 1920f, Screen.height / 1080f) * 85f;

            stickRectTransfrom.anchoredPosition = l_newPosition;

            // With a movement radius of 100: 108000 / 32 = 3375, / 55 ≈ 61.36, + 105 ≈ 166.36.
            stickFactorRadius = (1080f * virtualJoystick.MovementRadius) / 32f;
            stickFactorRadius /= 55;
            stickFactorRadius += 105;

            // Vector2 division is component-wise, so the screen factors cancel, and the size is
            // (stickFactorRadius, stickFactorRadius) on any screen with non-zero dimensions.
            l_newPosition = (new Vector2(Screen.width / 1920f, Screen.height / 1080f) * stickFactorRadius) / l_factorScreenSize;

            stickRectTransfrom.sizeDelta = l_newPosition;

            if (displaySequence != null)
            {
                // A plain Kill leaves alpha where the old fade stopped, so the new fade starts
                // from that value rather than jumping.
                displaySequence.Kill();
            }
            displaySequence = DOTween.Sequence();
            displaySequence.Join(DOTween.To(value => mainCanvasGroup.alpha = value, mainCanvasGroup.alpha, 1f, displayAnimationDuration));
            displaySequence.SetEase(AnimationCurve.EaseInOut(0, 0, 1, 1));
        }

        public override void OnDown()
        {
            // Touching cuts a running fade short and ends it on its target alpha.
            if (displaySequence != null)
            {
                displaySequence.Kill(true);
                displaySequence = null;
            }
        }

        public override void OnUpdate()
        {
            // The root follows the joystick's base, and the center rect marks the clamped finger
            // point, so the gap between them shows the deflection.
            rootRectTransfrom.position = virtualJoystick.StartPosition;
            centerRectTransfrom.position = virtualJoystick.CurrentPosition;
        }

        public override void OnUp()
        {
            // Re-placing the visuals on release returns the center to the start position, because
            // the joystick has already reset its current position by then.
            OnUpdate();
        }

        public override void OnDeactivate()
        {
            if (displaySequence != null)
            {
                displaySequence.Kill();
            }
            displaySequence = DOTween.Sequence();
            displaySequence.Join(DOTween.To(value => mainCanvasGroup.alpha = value, mainCanvasGroup.alpha, 0f, displayAnimationDuration));
            displaySequence.SetEase(AnimationCurve.EaseInOut(0, 0, 1, 1));
        }

        public override RectTransform InitialPosition()
        {
            // The joystick copies this transform's world position as its start position on
            // Activate and Reset.
            return centerRectTransfrom;
        }
    }
}
