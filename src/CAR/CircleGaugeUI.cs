/*
 * Shows and hides a gauge made of two Shapes discs: a background ring and an arc whose end angle
 * follows a ratio. Both are faded in or out with DOTween, and the arc's end angle is set from
 * UpdateValue. Awake records each disc's authored alpha, so every fade runs between zero and those
 * values. SetActive enables the discs before fading them in, but disables them only after the
 * fade-out completes. LateUpdate keeps both discs at this object's height every frame.
 */
using Shapes;
using UnityEngine;
using DG.Tweening;
using DalbeNix;

namespace CAR
{
    public class CircleGaugeUI : MonoBehaviour
    {
        [SerializeField] private Disc _background = default;

        [SerializeField] protected Disc _fillAmount;
        [SerializeField] protected float _fillAmountAngleMin = default;
        [SerializeField] protected float _fillAmountAngleMax = default;

        [SerializeField] protected float _fadeDuration = default;

        protected bool _isDisplayed;

        private float _backgroundInitialAlpha;
        private float _fillAmountInitialAlpha;

        public virtual bool SetActive(bool value)
        {
            // Returns false when the gauge is already in the requested state, so repeated calls
            // don't restart a fade; the result tells the caller whether anything changed.
            if (_isDisplayed == value) return false;
            _isDisplayed = value;

            // A fade still running from the last change is stopped, so it can't undo this one.
            _background.DOKill();
            _fillAmount.DOKill();

            switch (_isDisplayed)
            {
                case true:
                    // Objects are switched on first, because a disabled disc would fade unseen.
                    SetActiveBackground(true);
                    SetActiveFillAmount(true);

                    _background.SetAlpha(0);
                    _fillAmount.SetAlpha(0);
                    _background.DOFade(_backgroundInitialAlpha, _fadeDuration);
                    _fillAmount.DOFade(_fillAmountInitialAlpha, _fadeDuration);

                    break;

                case false:
                    _background.SetAlpha(_backgroundInitialAlpha);
                    _fillAmount.SetAlpha(_fillAmountInitialAlpha);
                    // Disabling waits for the fade-out. DOKill does not fire OnComplete by
                    // default, so showing the gauge again mid-fade cancels the pending
                    // deactivation.
                    _background.DOFade(0, _fadeDuration).OnComplete(() => SetActiveBackground(false));
                    _fillAmount.DOFade(0, _fadeDuration).OnComplete(() => SetActiveFillAmount(false));

                    break;
            }

            return true;
        }

        protected bool SetActiveFillAmount(bool value)
        {
            // The test uses activeInHierarchy, so under an inactive parent this reports false and
            // still calls SetActive on the disc itself.
            if (_fillAmount.gameObject.activeInHierarchy == value) return false;

            _fillAmount.gameObject.SetActive(value);

            return true;
        }

        protected bool SetActiveBackground(bool value)
        {
            if (_background.gameObject.activeInHierarchy == value) return false;

            _background.gameObject.SetActive(value);

            return true;
        }

        public void UpdateValue(float ratio)
        {
            // Mathf.Lerp clamps the ratio to 0..1. Example: min 0, max 360, ratio 0.25 gives 90
            // degrees, which is about 1.571 radians for AngRadiansEnd.
            _fillAmount.AngRadiansEnd = Mathf.Lerp(_fillAmountAngleMin, _fillAmountAngleMax, ratio) * Mathf.Deg2Rad;
        }

        protected virtual void Awake()
        {
            // Read before any fade runs, so these are the editor-set alphas the fades return to.
            _backgroundInitialAlpha = _background.Color.a;
            _fillAmountInitialAlpha = _fillAmount.Color.a;

            SetActive(value: false);
        }

        private void LateUpdate()
        {
            if (KAMath.Approximately(_background.transform.position.y, transform.position.y) == false)
            {
                // The background is placed 0.1 units above this object's height, while the fill
                // arc below sits at exactly that height.
                _background.transform.position = new Vector3(_background.transform.position.x,
                                                             transform.position.y + 0.1f,
                                                             _background.transform.position.z);
            }

            if (KAMath.Approximately(_fillAmount.transform.position.y, transform.position.y) == false)
            {
                _fillAmount.transform.position = new Vector3(_fillAmount.transform.position.x,
                                                             transform.position.y,
                                                             _fillAmount.transform.position.z);
            }
        }
    }
}
