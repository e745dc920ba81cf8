using System;
using System.Collections;
using UnityEngine;
using Cinemachine;

namespace DalbeNix.CameraManager
{
    /// <summary>
    /// Holds the blend settings for a camera change and, while it runs, the pair of cameras and the
    /// pending callback.
    /// </summary>
    [CreateAssetMenu]
    public class Transition : ScriptableObject
    {
        #region Internal
        public enum UpdateDurationTypes { Both, Shorter, Longer }

        [SerializeField] protected float duration;

        [SerializeField] protected float durationMax;

        [SerializeField] protected CinemachineBlendDefinition.Style style;

        [SerializeField] protected AnimationCurve curve;

        protected ManagedCamera managedCameraOut;

        protected ManagedCamera managedCameraIn;

        protected Action callback;

        protected Coroutine callbackEndCinemachineBlend;

        protected float progression;

        protected bool isKilled;

        public float Duration => duration;

        public float DurationMax => durationMax;

        public CinemachineBlendDefinition.Style Style => style;

        public AnimationCurve Curve => curve;


        #endregion

        #region Create

        public static Transition Create(float _duration, CinemachineBlendDefinition.Style _style = CinemachineBlendDefinition.Style.EaseInOut)
        {
            Transition _transition = CreateInstance<Transition>();
            _transition.duration = _duration;

            // Custom is only allowed through the curve overload; without a curve it is turned into
            // Cut.
            _transition.style = _style == CinemachineBlendDefinition.Style.Custom ? CinemachineBlendDefinition.Style.Cut : _style;

            return _transition;
        }

        public static Transition Create(float _duration, AnimationCurve _curve)
        {
            Transition _transition = CreateInstance<Transition>();
            _transition.duration = _duration;

            _transition.style = CinemachineBlendDefinition.Style.Custom;
            _transition.curve = _curve;
            return _transition;
        }

        public static Transition Clone(Transition _transition)
        {
            return Instantiate(_transition);
        }
        #endregion

        /// <summary>
        /// Stop Transition
        /// </summary>
        /// <param name="_callback">True : Reach callback before killing @default(false)</param>
        public void Kill(bool _callback = false)
        {
            // Having no out camera means the transition is not running, so killing it twice does
            // nothing.
            if (managedCameraOut == null || managedCameraOut.ongoingTransitions == null)
                return;

            if (_callback)
            {
                // Cleared once it runs, so it is never invoked a second time.
                callback?.Invoke();
                callback = null;
            }
            if (callbackEndCinemachineBlend != null)
            {
                // The coroutine runs on the in camera, so it has to be stopped on that same
                // component.
                managedCameraIn.StopCoroutine(callbackEndCinemachineBlend);
                callbackEndCinemachineBlend = null;
            }

            // Removes the front entry of the queue, which is not always this transition when
            // several are queued.
            managedCameraOut.ongoingTransitions.TryDequeue(out _, out _);
            managedCameraOut = null;
            managedCameraIn = null;
            isKilled = true;
        }

        /// <summary>
        /// Update the duration of the current Transition
        /// </summary>
        /// <param name="_duration">Time computed for a new transition</param>
        /// <param name="_updateDurationType">Update the duration with :    
        /// - Both = _duration                                              
        /// - Shorter = Math.Min(managedCamera.defaultTransition.Duration,_duration)
        /// - Longer = Math.Max(managedCamera.defaultTransition.Duration,_duration)@default(both) 
        /// <param>
        public void UpdateDuration(float _duration, UpdateDurationTypes _updateDurationType = UpdateDurationTypes.Both)
        {
            switch (_updateDurationType)
            {
                case UpdateDurationTypes.Both:
                    duration = _duration;
                    break;
                case UpdateDurationTypes.Shorter:
                    // Shorter and Longer read the out camera, so they only work while the
                    // transition is playing.
                    duration = Math.Min(managedCameraOut.DefaultTransition.Duration, _duration);
                    break;
                case UpdateDurationTypes.Longer:
                    duration = Math.Max(managedCameraOut.DefaultTransition.Duration, _duration);
                    break;
            }
        }

        /// <summary>
        /// Sets the longest duration too, then the duration as the overload above does.
        /// </summary>
        public void UpdateDuration(float _duration, float _durationMax, UpdateDurationTypes _updateDurationType = UpdateDurationTypes.Both)
        {
            durationMax = _durationMax;
            UpdateDuration(_duration, _updateDurationType);
        }

        public void UpdateStyle(CinemachineBlendDefinition.Style _style)
        {
            style = _style;
        }

        public void UpdateCurve(AnimationCurve _curve)
        {
            curve = _curve;
        }

        /// <summary>
        /// Launch a new transition 
        /// </summary>
        /// <param name="_managedCameraOut">Managed camera y is leaving</param>
        /// <param name="_managedCameraIn">Managed camera that you come in</param>
        /// <param name="_callback">Call back for more effect need like spawn</param>
        public void Play(ManagedCamera _managedCameraOut, ManagedCamera _managedCameraIn, Action _callback = null)
        {
            // A play still running ends here, calling back, so only one coroutine runs at a time.
            Kill(true);
            managedCameraOut = _managedCameraOut;
            managedCameraIn = _managedCameraIn;


            // Lens is copied first so the blend starts without a jump in field of view; only plain
            // virtual cameras have one.
            if (managedCameraIn.virtualCamera != null && managedCameraOut.virtualCamera != null)
                managedCameraIn.virtualCamera.m_Lens = managedCameraOut.virtualCamera.m_Lens;
 
            callback = _callback;
            managedCameraOut.CinemachineVirtualCameraBase.enabled = false;
            managedCameraOut.CinemachineVirtualCameraBase.Priority = 0;
            managedCameraIn.CinemachineVirtualCameraBase.enabled = true;
            // Priority rises one above the default on every play, even for a camera left before or
            // the one being left; SetDefaultPriority at the end of the coroutine puts it back.
            managedCameraIn.SetDefaultPriority();
            managedCameraIn.CinemachineVirtualCameraBase.Priority++;

            managedCameraOut.ongoingTransitions.Enqueue(this, duration);
            
            
            // The callback is captured now, so clearing the field afterwards does not stop it;
            // only isKilled does.
            callbackEndCinemachineBlend = managedCameraIn.StartCoroutine(CallbackEndCinemachineBlend(duration, callback));
        }

        IEnumerator CallbackEndCinemachineBlend(float _duration, Action _callback)
        {
            isKilled = false;
            float progress = 0f;

            // Loops on the field, not _duration, so a duration changed through UpdateDuration
            // while running still counts.
            while (progress < duration)
            {
                progress += Time.deltaTime;
                progression = progress;
                yield return null;
            }
            // isKilled is only a guard; Kill stops this coroutine, so this line is reached only on
            // normal completion.
            if (_callback != null && !isKilled) _callback();
            
            managedCameraIn.SetDefaultPriority();
            managedCameraOut.ongoingTransitions.TryDequeue(out _, out _);
            managedCameraOut = null;
        }
    }
}
