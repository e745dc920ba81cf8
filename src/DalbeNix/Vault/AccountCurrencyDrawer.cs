/*
 * Shows an account currency amount in a text label, counting to a new value over half a second and
 * then bouncing a transform. The world-position overload of Refresh turns a world point into a
 * screen point through the canvas camera, moves the collect start marker there, then calls
 * Refresh(amount). _value holds the amount the counter last finished on. Refreshing reads it as
 * the start and writes it only at the end, and StopRefresh falls back to it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DalbeNix.Menus.Animations;
using DalbeNix.Vault;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.Vault {
    public partial class AccountCurrencyDrawer : MonoBehaviour
    {
        private const float REFRESH_TIME = 0.5f;
        public TMP_Text Txt;
        public Image Img;

        #region COLLECT
        [Header("COLLECT")]
        [SerializeField] private UiCollectData _collectData;
        [SerializeField] private RectTransform _collectStart;
        [SerializeField] private RectTransform _collectTarget;
        private UiCollect uiCollect => GetComponent<UiCollect>();
        #endregion

        #region BOUNCER
        [Header("BOUNCER")]
        [SerializeField] private RectTransform _bounceTransform;
        [SerializeField] private AnimationSettings _bouncerAnimation;
        #endregion

        private Coroutine _refresher;
        private float _value;
        private Camera m_camera;
        /// <summary>
        /// Cached after the first lookup; it needs a Menu (which has a Canvas) in the scene on
        /// first access.
        /// </summary>
        public Camera Camera => m_camera ?? (m_camera = GameObject.FindObjectOfType<Menus.Menu>()
                                    .GetComponent<Canvas>()
                                    .worldCamera);
        public void Refresh(float amount, Vector3 fromWorldPosition)
        {
            _collectStart.position = Camera.WorldToScreenPoint(fromWorldPosition);
            Refresh(amount);
        }

        private IEnumerator Refreshing(float value)
        {
            float time = 0;

            while (time < REFRESH_TIME)
            {
                yield return null;
                time += Time.deltaTime;
                // Interpolates linearly from the committed _value and truncates to int. With
                // _value 100, value 200 and time 0.25, the label shows 150.
                Txt.text = ((int)(_value + (value - _value) * (time / REFRESH_TIME))).ToString();
            }
            
            // Writes the exact target after the loop, so the label ends on value whatever the last
            // frame's time was; only then is _value committed and the bounce started.
            Txt.text = ((int)value).ToString();
            _value = value;
            Bounce();
        }
        
        private void Bounce()
        {
            // Resetting to one first makes a bounce start from rest even if one is already
            // playing. The tween adds From.Scale on top of one, and two yoyo loops grow it and
            // then shrink it back.
            _bounceTransform.localScale = Vector3.one;
            var setting = _bouncerAnimation;
            _bounceTransform.DOScale(setting.From.Scale + Vector3.one, setting.Duration).SetEase(setting.Curve).SetLoops(2, LoopType.Yoyo);
        }

        public void StopRefresh()
        {
            if (_refresher == null)
            {
                return;
            }

            StopCoroutine(_refresher);
            _refresher = null;
            // If the count is cut short, _value still holds the previous amount, so the label
            // snaps back to it rather than to the target.
            Txt.text = ((int)_value).ToString();
        }
    }
}
