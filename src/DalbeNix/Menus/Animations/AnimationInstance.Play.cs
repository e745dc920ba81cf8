using System;
using System.Collections;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
    /// <summary>
    /// Sits on the animated element. It runs its preset (the settings' AnimationDefinition), or,
    /// when built by Translate/Rotate/Scale, moves the element between its two matrices.
    /// </summary>
    public partial class AnimationInstance : MonoBehaviour
    {
        // Filled by AnimationExtends.PlayAnimation: the end callback, the delay and the start pose.
        public Action onEnd;
        public float Delay;
        public Vector2 target, pos, anchor, size;

        private bool _posed;
        private bool _isPlaying;

        public object Data { get; set; }
        public bool Finished { get; private set; }
        public float LocalTime { get; private set; }

        /// <summary>
        /// Cleared when a run ends, which marks the instance finished and removes it from the element.
        /// </summary>
        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                _isPlaying = value;
                Finished = !value;
                if (!value) Destroy(this);
            }
        }

        public static T Create<T>(MonoBehaviour caster, AnimationSettings settings, RectTransform rt) where T : AnimationInstance
        {
            var instance = rt.gameObject.AddComponent<T>();
            instance._caster = caster;
            instance._settings = settings;
            instance._rt = rt;
            return instance;
        }

        /// <summary>
        /// A negative delay keeps the settings' own delay.
        /// </summary>
        private AnimationInstance PlayApply(float delay, Action onEnd)
        {
            if (_caster == null) _caster = this;
            _settings.OnAnimateCallback.Action += _settings.OnAnimate;
            _coroutine = _caster.StartCoroutine(_posed ? Posing(delay < 0 ? _settings.Delay : delay, onEnd)
                : delay < 0 ? _settings.AnimationDefinition(_caster, _rt, this, onEnd, _reversed)
                : _settings.AnimationDefinition(_caster, _rt, this, delay, onEnd, _reversed));
            return this;
        }

        private IEnumerator Posing(float delay, Action onEnd)
        {
            yield return Wait.For(delay);
            IsPlaying = true;
            if (_canvasGroup)
                _fadeCoroutine = _caster.StartCoroutine(_settings.FadeAnimation(_canvasGroup));

            do
            {
                yield return null;
                LocalTime = _settings.Duration > 0 ? Mathf.Clamp01(LocalTime + Time.deltaTime / _settings.Duration) : 1f;
                float ratio = _settings.ValueFromCurve(LocalTime);
                _rt.localPosition = Vector3.LerpUnclamped(FromPos, ToPos, ratio);
                _rt.localRotation = Quaternion.SlerpUnclamped(FromRot, ToRot, ratio);
                _rt.localScale = Vector3.LerpUnclamped(FromScale, ToScale, ratio);
            } while (LocalTime < 1f);

            IsPlaying = false;
            onEnd?.Invoke();
        }
    }
}
