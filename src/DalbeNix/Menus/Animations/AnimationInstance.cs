/*
 * Plays one UI element between two poses, each held as a 4x4 matrix whose translation, rotation
 * and scale are read back through properties. The static factories go through Posed, which stores
 * the start and end matrices and, when the settings ask for fading, the element's CanvasGroup.
 * Callers can then compose more transforms with the Multiply methods before calling Play, which
 * hands a delay to PlayApply. Stop halts the coroutines held on the caster MonoBehaviour, unhooks
 * OnAnimate from the settings' callback and raises OnStopped.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.Menus.Animations
{
    public partial class AnimationInstance
    {
        /// <summary>
        /// Raised by every Stop call, even when no coroutine was running.
        /// </summary>
        public event Action OnStopped;

        private AnimationSettings _settings;

        private MonoBehaviour _caster;
        
        private RectTransform _rt;
        private CanvasGroup _canvasGroup;
        
        private Coroutine _coroutine;
        private Coroutine _fadeCoroutine;

        private Matrix4x4 _fromMatrix;
        private Matrix4x4 _toMatrix;

        private bool _reversed;
        
        /// <summary>
        /// Starts from identity matrices and writes only the translation column, so both matrices
        /// are pure translations that the Multiply methods can extend with rotation and scale.
        /// </summary>
        public static AnimationInstance Translate(MonoBehaviour caster, RectTransform rt, Vector3 from, Vector3 to,
            AnimationSettings animation)
        {
            var instance = Posed(caster, rt, Matrix4x4.identity, Matrix4x4.identity, animation);
            instance.FromPos = from;
            instance.ToPos = to;

            return instance;
        }

        public static AnimationInstance Rotate(MonoBehaviour caster, RectTransform rt, Quaternion from, Quaternion to,
            AnimationSettings animation)
        {
            return Posed(caster, rt, Matrix4x4.Rotate(from), Matrix4x4.Rotate(to), animation);
        }

        public static AnimationInstance Scale(MonoBehaviour caster, RectTransform rt, Vector3 from, Vector3 to,
            AnimationSettings animation)
        {
            return Posed(caster, rt, Matrix4x4.Scale(from), Matrix4x4.Scale(to), animation);
        }

        private static AnimationInstance Posed(MonoBehaviour caster, RectTransform rt, Matrix4x4 from, Matrix4x4 to,
            AnimationSettings animation)
        {
            var instance = Create<AnimationInstance>(caster, animation, rt);
            instance._posed = true;
            instance._fromMatrix = from;
            instance._toMatrix = to;

            // Only fading animations look up the CanvasGroup; otherwise the field stays null.
            if (animation.Fade)
                instance._canvasGroup = rt.GetComponent<CanvasGroup>();

            return instance;
        }

        public AnimationSettings Settings => _settings;
        public RectTransform Rt => _rt;
        public RectTransform RectTransform => _rt;

        public Vector3 FromPos
        {
            // Column 3 of a transform matrix holds the translation; the setter writes w = 1 so the
            // column stays a point, e.g. (4,2,0) becomes (4,2,0,1).
            get => _fromMatrix.GetColumn(3);
            private set => _fromMatrix.SetColumn(3, new Vector4(value.x, value.y, value.z, 1f));
        }

        public Vector3 ToPos
        {
            get => _toMatrix.GetColumn(3);
            private set => _toMatrix.SetColumn(3, new Vector4(value.x, value.y, value.z, 1f));
        }

        public Vector3 FromScale => _fromMatrix.lossyScale;

        public Vector3 ToScale => _toMatrix.lossyScale;

        public Quaternion FromRot => _fromMatrix.rotation;

        public Quaternion ToRot => _toMatrix.rotation;

        public AnimationInstance MultiplyFromMatrix(Matrix4x4 matrix)
        {
            // Multiplies on the right, so the new transform applies before the existing ones:
            // Translate, then Rotate, then Scale gives T*R*S, which scales first and translates
            // last.
            _fromMatrix *= matrix;
            return this;
        }

        public AnimationInstance MultiplyToMatrix(Matrix4x4 matrix)
        {
            _toMatrix *= matrix;
            return this;
        }

        public AnimationInstance Play(Action onEnd = null)
        {
            //move with current time
            var remainingTime = _settings.Duration * (_reversed ? 1 - _rt.GetLocalTime() : _rt.GetLocalTime());
            return Play(remainingTime, onEnd);
        }

        public AnimationInstance Play(float delay,Action onEnd = null)
        {
            return PlayApply(delay, onEnd);
        }
        
        public AnimationInstance Stop()
        {
            if (_coroutine != null)
            {
                _caster.StopCoroutine(_coroutine);
                _settings.OnAnimateCallback.Action -= _settings.OnAnimate;
            }
            
            if (_fadeCoroutine != null) 
                _caster.StopCoroutine(_fadeCoroutine);

            OnStopped?.Invoke();
            // Reset so that the next Play measures time forwards.
            _reversed = false;
            return this;
        }

        /// <summary>
        /// Lets an instance be yielded or stored as its Coroutine; the result is null until
        /// _coroutine has been assigned.
        /// </summary>
        public static implicit operator Coroutine(AnimationInstance instance) => instance._coroutine;
    }
}
