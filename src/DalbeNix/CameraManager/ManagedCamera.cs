/*
 * Component for one Cinemachine virtual camera. In Awake it registers with CameraManager, records
 * its starting priority and clones the manager's default transition when it has none of its own.
 * Each transition method forwards to the manager with this camera as the target. An activate flag
 * guards Activate and Deactivate, and Activate starts a transition with this camera's default
 * unless it was called from Awake. With setCurrentAtAwake set, Awake makes a zero-duration
 * transition to this camera and marks it active.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

using Cinemachine;

namespace DalbeNix.CameraManager {
    /// <summary>
    /// Order 10 makes Awake run after scripts at the default order 0, which includes CameraManager
    /// unless it sets its own order.
    /// </summary>
    [RequireComponent(typeof(CinemachineVirtualCameraBase))]
    [DefaultExecutionOrder(10)]
    public class ManagedCamera : MonoBehaviour {
        #region Variables
        /// <summary>
        /// When left empty, Awake fills it with a clone of CameraManager's default transition.
        /// </summary>
        [SerializeField] private Transition defaultTransition;

        /// <summary>
        /// Set by OnActivate and cleared by OnDeactivate; Activate and Deactivate return early when
        /// it already holds the wanted state.
        /// </summary>
        protected bool activate = false;

        [SerializeField] protected bool stayActivate = false;
        [SerializeField] protected bool setCurrentAtAwake = false;

        [SerializeField] protected CinemachineVirtualCameraBase cinemachineVirtualCameraBase;

        /// <summary>
        /// Captured in Awake from the virtual camera and written back by SetDefaultPriority.
        /// </summary>
        protected int defaultPriority;
        #endregion

        #region Properties
        public Transition DefaultTransition => defaultTransition;
        public CinemachineVirtualCameraBase CinemachineVirtualCameraBase => cinemachineVirtualCameraBase;
        public CinemachineVirtualCamera virtualCamera => cinemachineVirtualCameraBase as CinemachineVirtualCamera;
        /// <summary>
        /// Transitions leaving this camera, shortest first, until each ends or is killed.
        /// </summary>
        public PriorityQueue<Transition, float> ongoingTransitions { get; } = new PriorityQueue<Transition, float>();
        #endregion

        #region MonoBehaviour
        protected virtual void Awake() {
            defaultPriority = cinemachineVirtualCameraBase.Priority;
            CameraManager.Instance.AddManagedCamera(this);

            if (defaultTransition == null)
                defaultTransition = DalbeNix.CameraManager.Transition.Clone(CameraManager.Instance.DefaultTransition);

            if (setCurrentAtAwake) {
                // The literal 0 selects the float duration overload. Since no camera may be
                // current yet, the transition can start and end at this camera.
                CameraManager.Instance.Transition(this, 0);
                // Passing true skips the second transition that Activate would otherwise start.
                Activate(true);
            }
        }

        private void OnDestroy() {
            // Kills any DOTween tweens whose target is this component, so none runs on after it is
            // destroyed.
            DOTween.Kill(this);
        }
        #endregion

        #region Virtual Camera Activation
        public void Activate(bool _awake = false) {
            if (activate)
                return;

            // Only a call from outside Awake starts a transition, using this camera's own
            // defaultTransition.
            if (!_awake)
                CameraManager.Instance.Transition(this, defaultTransition);

            OnActivate();
        }

        public void SetDefaultPriority() {
            cinemachineVirtualCameraBase.Priority = defaultPriority;
        }

        public void Deactivate() {
            if (!activate)
                return;

            OnDeactivate();
        }

        /// <summary>
        /// Overrides in subclasses have to call the base method, or the activate flag stays unset
        /// and Activate no longer returns early.
        /// </summary>
        protected virtual void OnActivate() {
            activate = true;
        }

        /// <summary>
        /// Overrides in subclasses have to call the base method, or the activate flag stays set and
        /// Deactivate no longer returns early.
        /// </summary>
        protected virtual void OnDeactivate() {
            activate = false;
        }
        #endregion

        #region Transition
        /// <summary>
        /// Uses this camera's defaultTransition object itself, so the manager's currentTransition
        /// then refers to that object.
        /// </summary>
        public void Transition(Action _callback = null) {
            CameraManager.Instance.Transition(this, defaultTransition, _callback);
        }

        public void Transition(Transition _transition, Action _callback = null) {
            CameraManager.Instance.Transition(this, _transition, _callback);
        }

        public void Transition(float _duration, Action _callback = null) {
            CameraManager.Instance.Transition(this, _duration, _callback);
        }

        public void Transition(float _duration, CinemachineBlendDefinition.Style _style, Action _callback = null) {
            CameraManager.Instance.Transition(this, _duration, _style, _callback);
        }

        public void Transition(float _duration, AnimationCurve _curve, Action _callback = null) {
            CameraManager.Instance.Transition(this, _duration, _curve, _callback);
        }

        public void TransitionBySpeed(float _speed, Action _callback = null) {
            CameraManager.Instance.TransitionBySpeed(this, _speed, _callback);
        }

        public void TransitionBySpeed(float _speed, float _maxDuration, Action _callback = null) {
            CameraManager.Instance.TransitionBySpeed(this, _speed, _maxDuration, _callback);
        }

        public void TransitionBySpeed(float _speed, CinemachineBlendDefinition.Style _style, Action _callback = null) {
            CameraManager.Instance.TransitionBySpeed(this, _speed, _style, _callback);
        }

        public void TransitionBySpeed(float _speed, float _maxDuration, CinemachineBlendDefinition.Style _style, Action _callback = null) {
            CameraManager.Instance.TransitionBySpeed(this, _speed, _maxDuration, _style, _callback);
        }

        public void TransitionBySpeed(float _speed, AnimationCurve _curve, Action _callback = null) {
            CameraManager.Instance.TransitionBySpeed(this, _speed, _curve, _callback);
        }

        /// <summary>
        /// Forwards to the manager with this camera as the target.
        /// </summary>
        public void TransitionBySpeed(ManagedCamera _managedCamera, float _speed, float _maxDuration, AnimationCurve _curve, Action _callback = null) {
            CameraManager.Instance.TransitionBySpeed(this, _speed, _maxDuration, _curve, _callback);
        }
        #endregion
        
        /// <summary>
        /// Editor Reset fills the base reference from the required component on this object;
        /// subclasses call it first, then look up their specific type.
        /// </summary>
        protected virtual void Reset() {
            cinemachineVirtualCameraBase = GetComponent<CinemachineVirtualCameraBase>();
        }
    }
}
