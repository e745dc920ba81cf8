/*
 * Plays one AnimationSettings asset on the component's own RectTransform, either when the
 * component is enabled or on request. Play builds a single AnimationInstance whose start and end
 * matrices combine translation, rotation, scale and an optional extra matrix. Each channel is
 * taken from the settings when its curve is valid and from the current pose otherwise. Play then
 * restores the pose and starts the instance with this component as caster. Stop halts every
 * coroutine on the component, and the end UnityEvent can also be subscribed to through
 * OnEndCallBack.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DalbeNix.Menus.Animations
{
    [AddComponentMenu("DalbeNix/Animations Player")]
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AnimationPlayer : MonoBehaviour
    {
        [field: SerializeField, Tooltip("Set the Animation you want to play from start without declaring it in code")]
        public AnimationSettings AnimationToPlay { get; set; }

        [field: Tooltip("Delay before play animation if this variable is true the animation ignore other remaining delay, -1 value is used for discover animation delay value without cast value in code")]
        [field: SerializeField]
        public bool OverrideDelay { get; set; }

        [field: SerializeField]
        public float Delay { get; set; }

        [SerializeField] private UnityEvent _endCallBack;

        [field: SerializeField, Tooltip("If this value is false call PLay() and Resume() is necessary call Stop() and Pause()")]
        public bool PlayOnEnable { get; set; } = true;
         
        private RectTransform _rt;

        private void OnEnable()
        {
            if (PlayOnEnable)
                Play();
        }

        private void OnDisable()
        {
            // Mirrors OnEnable: only animations that were auto-played on enable are stopped here.
            if (PlayOnEnable)
                Stop();
        }

        private void PlayEndCallback()
        {
            _endCallBack.Invoke();
        }
        
        public void Play(AnimationSettings newAnimation)
        {
            AnimationToPlay = newAnimation;
            Play();
        }

        [ContextMenu("Play Animations")]
        public void Play()
        {
            AnimationInstance instance = null;

            if (AnimationToPlay == null)
                return;

            var rt = GetComponent<RectTransform>();

            var savedPos = rt.localPosition;
            var savedRot = rt.localRotation;
            var savedScale = rt.localScale;

            var curves = AnimationToPlay.Curves;

            // A valid Matrix curve on its own does not start playback; at least one of the move,
            // rotation or scale curves must be valid.
            if (!curves.LocMove.isValid && !curves.Rotation.isValid && !curves.Scale.isValid)
                return;

            // One instance carries the three channels; a channel without a valid curve holds the
            // element's current pose.
            if (AnimationToPlay.Curves.LocMove.isValid)
                instance = AnimationInstance.Translate(this, rt, AnimationToPlay.From.Position,
                    AnimationToPlay.To.Position, AnimationToPlay);
            else
                instance = AnimationInstance.Translate(this, rt, savedPos, savedPos, AnimationToPlay);
            // Each multiplication is added on the right, so the final matrices are T*R*S, followed
            // by the settings' Matrix when that curve is valid.
            if (AnimationToPlay.Curves.Rotation.isValid)
                instance.MultiplyFromMatrix(Matrix4x4.Rotate(AnimationToPlay.From.Rotation))
                    .MultiplyToMatrix(Matrix4x4.Rotate(AnimationToPlay.To.Rotation));
            else
                instance.MultiplyFromMatrix(Matrix4x4.Rotate(savedRot)).MultiplyToMatrix(Matrix4x4.Rotate(savedRot));
            if (AnimationToPlay.Curves.Scale.isValid)
                instance.MultiplyFromMatrix(Matrix4x4.Scale(AnimationToPlay.From.Scale))
                    .MultiplyToMatrix(Matrix4x4.Scale(AnimationToPlay.To.Scale));
            else
                instance.MultiplyFromMatrix(Matrix4x4.Scale(savedScale)).MultiplyToMatrix(Matrix4x4.Scale(savedScale));

            if (AnimationToPlay.Curves.Matrix.isValid)
                instance.MultiplyFromMatrix(AnimationToPlay.From.Matrix).MultiplyToMatrix(AnimationToPlay.To.Matrix);

            // Puts the saved pose back, so the element is left as it was before the instance was
            // built.
            rt.localPosition = savedPos;
            rt.localRotation = savedRot;
            rt.localScale = savedScale;

            _rt = rt;
            // Without OverrideDelay the delay passed on is -1 rather than Delay.
            instance.Play(OverrideDelay ? Delay : -1, PlayEndCallback);
        }
        
        [ContextMenu("Stop Animations")]
        public void Stop()
        {
            // _rt is set only by Play, so Stop does nothing before a first Play.
            if (this._rt == null) return;
            StopAllCoroutines();
        }

        public event Action OnEndCallBack
        {
            // The listener is value.Invoke. Removal still matches because delegates for the same
            // target and method compare equal, so the same Action must be passed to both add and
            // remove.
            add => _endCallBack.AddListener(value.Invoke);
            remove => _endCallBack.RemoveListener(value.Invoke);
        }
    }
}
