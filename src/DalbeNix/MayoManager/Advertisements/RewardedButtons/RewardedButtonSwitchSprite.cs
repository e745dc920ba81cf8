#if KETCHAPP_MAYO_ADS
using DalbeNix.MayoManager.Advertisements.RewardedButtons;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalbeNix.MayoManager.Advertisements.RewardedButtons
{
    /// <summary>Rewarded button switching sprite</summary>
    public class RewardedButtonSwitchSprite : RewardedButton
    {
        #region Enums
        /// <summary>Rotation direction</summary>
        public enum RotationDirections
        {
            /// <summary>Right</summary>
            Right,
            /// <summary>Left</summary>
            Left
        }
        #endregion

        #region Fields

        #region Inspector
        [SerializeField] protected Button button;
        [SerializeField] protected Image image;
        [SerializeField] protected Sprite spriteVideoAvailable;
        [SerializeField] protected Sprite spriteVideoNotAvailable;
        [SerializeField] protected bool rotateVideoNotAvailable;
        [SerializeField] protected float rotateSpeed;
        [SerializeField] protected int rotateStep;
        [SerializeField] protected RotationDirections rotationDirection;
        [SerializeField] protected Image imageProgression;
        [SerializeField] protected bool autoProgression;
        [SerializeField] protected float autoProgressionDuration;
        #endregion

        protected Tween link;
        protected Tweener rotateTweener;
        protected Tween progressionTween;
        protected bool showProgression;
        #endregion

        #region Methods

        protected override void OnEnable() { base.OnEnable(); }
        protected override void OnDisable() { base.OnDisable(); }
        #endregion

        #region Main Methods
        /// <summary>Show the video progression (Only if one is defined in inspector)</summary>
        public void ShowProgression()
        {
            showProgression = true;
            link.Pause();
            image.sprite = spriteVideoNotAvailable;
            image.rectTransform.localPosition = Vector3.zero;
            StartProgression(autoProgressionDuration);
        }

        /// <summary>Start the progression of defined duration</summary>
        public void StartProgression(float _duration)
        {
            if (imageProgression == null)
                return;

            imageProgression.fillAmount = 0f;
            imageProgression.gameObject.SetActive(true);

            link.Pause();
            image.rectTransform.localPosition = Vector3.zero;
            progressionTween = imageProgression.DOFillAmount(1, _duration);
            progressionTween.SetUpdate(true);
            progressionTween.onComplete = OnProgressionComplete;
        }
        /// <summary>End of the progression: the button shows the video's availability again</summary>
        protected void OnProgressionComplete()
        {
            showProgression = false;
            progressionTween = null;
            imageProgression.gameObject.SetActive(false);
            if (Advertisement.Instance != null && Advertisement.Instance.IsRewardedVideoAvailable)
                OnRewardedVideoAvailable();
            else
                OnRewardedVideoNotAvailable();
        }
        /// <summary>Video available</summary>
        protected override void OnRewardedVideoAvailable()
        {
            button.interactable = true;
            if (showProgression && progressionTween != null)
                return;

            link.Play();
            rotateTweener.Kill();
            image.sprite = spriteVideoAvailable;
            button.gameObject.SetActive(true);
            image.rectTransform.localPosition = Vector3.zero;
            image.rectTransform.localRotation = Quaternion.identity;
        }
        /// <summary>Video not available</summary>
        protected override void OnRewardedVideoNotAvailable()
        {
            button.interactable = false;
            link.Pause();
            image.sprite = spriteVideoNotAvailable;
            if (rotateTweener != null && rotateTweener.IsPlaying())
                return;

            if (!rotateVideoNotAvailable)
                return;

            var angleStep = 360f / Mathf.Max(1, rotateStep);
            image.rectTransform.localPosition = new Vector3(0, 0, 0);
            rotateTweener = DOVirtual.Float(0f, 360f, rotateSpeed, _rotation =>
            {
                var angle = (rotationDirection == RotationDirections.Left ? -1 : 1)
                            * Mathf.Floor(_rotation / angleStep) * angleStep;
                image.rectTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
            }).SetSpeedBased();
            rotateTweener.SetUpdate(true);
            rotateTweener.SetLoops(-1);
            rotateTweener.SetEase(Ease.Linear);
        }
        #endregion
    }
}
#endif
