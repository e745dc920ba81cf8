/*
 * Animates a RectTransform's sizeDelta between zero and a serialized full size, to close or open a
 * transition panel. Setup should run first, because it is the only place the two durations are
 * set; while they are 0 the loops are skipped and the size jumps straight to its end value. Close
 * and Open each stop the coroutine held in _player before starting their own, so only one resize
 * runs at a time. Closing shows the background object at its start and Opening hides it.
 */
namespace DalbeNix.Menus.Transitions
{
    
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Image))]
    public class UiSizeAnimator : MonoBehaviour
    {
        [SerializeField]
        private Image _background;
        
        [SerializeField]
        private Image _spriteImage;
            
        [SerializeField]
        private Vector2 _fullSize;
        
        private float _closeDuration;
        
        private float _openDuration;

        private RectTransform m_rectTransform;

        private Coroutine _player;

        /// <summary>
        /// Caches the cast on first access; if the transform is not a RectTransform, the cache
        /// stays null and the cast is repeated on every access.
        /// </summary>
        public RectTransform RectTransform => m_rectTransform ? m_rectTransform : m_rectTransform =  transform as RectTransform;

        public void Setup(Sprite sprite, Color color, float closeDuration, float openDuration)
        {
            _spriteImage.sprite = sprite;
            _background.color = color;
            _closeDuration = closeDuration;
            _openDuration = openDuration;
        }

        public void CloseInstantly()
        {
            // Stopping the running resize keeps it from overwriting the zero size on a later
            // frame, and its onEnd is then never called.
            if (_player != null)
                StopCoroutine(_player);
            
            _background.gameObject.SetActive(true);
            RectTransform.sizeDelta = Vector2.zero;
        }
        
        public void Close(AnimationCurve curve, Action onEnd = null)
        {
            if (_player != null)
                StopCoroutine(_player);
            
            _player = StartCoroutine(Closing(curve, onEnd));
        }

        private IEnumerator Closing(AnimationCurve curve, Action onEnd)
        {
            _background.gameObject.SetActive(true);

            // i adds up frame time, so the curve is sampled from 0 to just under 1; a 0.5 s close
            // at 60 fps takes about 30 frames.
            for (float i = 0f; i < _closeDuration; i += Time.deltaTime)
            {
                // LerpUnclamped lets curve values outside 0..1 overshoot past the full size or go
                // below zero.
                RectTransform.sizeDelta = Vector2.LerpUnclamped(_fullSize, Vector2.zero, curve.Evaluate(i / _closeDuration));
                yield return null;
            }
            
            // The loop exits before the curve reaches 1, so the end size is set exactly here.
            RectTransform.sizeDelta = Vector2.zero;

            onEnd?.Invoke();

            // Clearing the handle marks that no resize is running for the next Close, Open or
            // CloseInstantly.
            _player = null;
        }
        
        public void Open(AnimationCurve curve, Action onEnd = null)
        {
            if (_player != null)
                StopCoroutine(_player);

            _player = StartCoroutine(Opening(curve, onEnd));
        }

        private IEnumerator Opening(AnimationCurve curve, Action onEnd)
        {
            _background.gameObject.SetActive(false);

            for (float i = 0f; i < _openDuration; i += Time.deltaTime)
            {
                RectTransform.sizeDelta = Vector2.LerpUnclamped(Vector2.zero, _fullSize, curve.Evaluate(i / _openDuration));
                yield return null;
            }

            RectTransform.sizeDelta = _fullSize;
            
            onEnd?.Invoke();

            _player = null;
        }
    }
}
