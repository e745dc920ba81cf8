/*
 * Keeps a registry of managed cameras, the camera most recently moved to, the transition in use
 * and a shared list of camera shakes. Every transition overload sets currentTransition, either to
 * the given Transition or to a clone of defaultTransition edited for duration, style or curve, and
 * then calls PlayCurrentTransition. That call plays from the current camera to the target and then
 * records the target as current. The speed overloads work out the duration from the distance
 * between the two virtual camera transforms. LateUpdate applies live shakes to the output camera
 * each frame and drops finished ones.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Cinemachine;

using DalbeNix.Core.DesignPatterns;

namespace DalbeNix.CameraManager {
    /// <summary>
    /// The Camera and CinemachineBrain are required on this object, and Reset fills both fields
    /// from them.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    [RequireComponent(typeof(CinemachineBrain))]
    public class CameraManager : Singleton<CameraManager> {
        #region Variables
        [SerializeField] protected Camera camera;
        [SerializeField] protected CinemachineBrain cinemachineBrain;
        /// <summary>
        /// Passed to Transition.Clone by every overload that takes no Transition, and the returned
        /// clone receives the duration, style or curve edits.
        /// </summary>
        [SerializeField] protected Transition defaultTransition;

        /// <summary>
        /// Last transition started; null until the first Transition or TransitionBySpeed call.
        /// </summary>
        protected Transition currentTransition;
        /// <summary>
        /// Camera most recently transitioned to; while null, DurationFromSpeed and
        /// PlayCurrentTransition use the target as the start.
        /// </summary>
        protected ManagedCamera currentManagedCamera;
        protected List<ManagedCamera> managedCameras = new List<ManagedCamera>();

        /// <summary>
        /// Static, so every CameraManager instance shares one list; ShakePlay adds to it and
        /// LateUpdate drives and prunes it.
        /// </summary>
        private static List<Shake> shakes = new List<Shake>();
        #endregion

        #region Properties
        public Camera Camera => camera;
        public CinemachineBrain CinemachineBrain => cinemachineBrain;
        public Transition DefaultTransition => defaultTransition;

        public ManagedCamera CurrentManagedCamera => currentManagedCamera;
        /// <summary>
        /// Returns the list itself, so callers can change it directly, without the duplicate check
        /// in AddManagedCamera.
        /// </summary>
        public List<ManagedCamera> ManagedCamera => managedCameras;
        #endregion

        #region GetVirtualCamera
        /// <summary>
        /// Compares against the Unity object name and returns the first match, or null when none
        /// matches, since List.Find returns the default.
        /// </summary>
        public ManagedCamera GetManagedCamera(string _name) {
            Predicate<ManagedCamera> search = delegate (ManagedCamera v) {
                return v.name == _name;
            };

            return managedCameras.Find(search);
        }

        /// <summary>
        /// An index outside 0 to Count - 1 returns null instead of throwing; with three cameras,
        /// index 3 gives null.
        /// </summary>
        public ManagedCamera GetManagedCamera(int _index) {
            if (_index < 0 || _index >= managedCameras.Count)
                return null;

            return managedCameras[_index];
        }
        #endregion
        #region AddVirtualCamera
        /// <summary>
        /// A camera already in the list is ignored, so each appears at most once;
        /// ManagedCamera.Awake calls this.
        /// </summary>
        public void AddManagedCamera(ManagedCamera _managedVirtualCameraBase) {
            if (managedCameras.Contains(_managedVirtualCameraBase))
                return;

            managedCameras.Add(_managedVirtualCameraBase);
        }

        /// <summary>
        /// Removing a camera that is not registered does nothing.
        /// </summary>
        public void RemoveManagedCamera(ManagedCamera _managedVirtualCameraBase) {
            if (!managedCameras.Contains(_managedVirtualCameraBase))
                return;

            managedCameras.Remove(_managedVirtualCameraBase);
        }
        #endregion

        #region Transition
        /// <summary>
        /// The same _duration goes to both duration arguments of UpdateDuration, and it needs a
        /// transition already started so that currentTransition is set.
        /// </summary>
        public void UpdateCurrentTransitionDuration(float _duration, Transition.UpdateDurationTypes _updateDurationType = DalbeNix.CameraManager.Transition.UpdateDurationTypes.Both) {
            currentTransition.UpdateDuration(_duration, _duration, _updateDurationType);
        }

        /// <summary>
        /// The given Transition is stored as it is, so a later UpdateCurrentTransitionDuration
        /// edits that same object.
        /// </summary>
        public void Transition(ManagedCamera _managedCamera, Transition _transition, Action _callback = null) {
            currentTransition = _transition;

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// Both durations become _duration, and the style and curve stay as in the default.
        /// </summary>
        public void Transition(ManagedCamera _managedCamera, float _duration, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(_duration, _duration);

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// As the duration overload, with the blend style also replaced.
        /// </summary>
        public void Transition(ManagedCamera _managedCamera, float _duration, CinemachineBlendDefinition.Style _style, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(_duration, _duration);
            currentTransition.UpdateStyle(_style);

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// As the duration overload, with the blend curve also replaced.
        /// </summary>
        public void Transition(ManagedCamera _managedCamera, float _duration, AnimationCurve _curve, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(_duration, _duration);
            currentTransition.UpdateCurve(_curve);

            PlayCurrentTransition(_managedCamera, _callback);
        }

        public void TransitionBySpeed(ManagedCamera _managedCamera, float _speed, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            // Both durations come from the distance over the speed, each capped by its Duration
            // value, which is also used alone when the speed is exactly 0.
            currentTransition.UpdateDuration(DurationFromSpeed(_managedCamera, _speed, defaultTransition.DurationMax), DurationFromSpeed(_managedCamera, _speed, defaultTransition.Duration));

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// _maxDuration caps only the first duration; the second is still capped by the default's
        /// Duration.
        /// </summary>
        public void TransitionBySpeed(ManagedCamera _managedCamera, float _speed, float _maxDuration, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(DurationFromSpeed(_managedCamera, _speed, _maxDuration), DurationFromSpeed(_managedCamera, _speed, defaultTransition.Duration));

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// As the first speed overload, with the blend style also replaced.
        /// </summary>
        public void TransitionBySpeed(ManagedCamera _managedCamera, float _speed, CinemachineBlendDefinition.Style _style, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(DurationFromSpeed(_managedCamera, _speed, defaultTransition.DurationMax), DurationFromSpeed(_managedCamera, _speed, defaultTransition.Duration));
            currentTransition.UpdateStyle(_style);

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// Combines the _maxDuration cap on the first duration with a replaced blend style.
        /// </summary>
        public void TransitionBySpeed(ManagedCamera _managedCamera, float _speed, float _maxDuration, CinemachineBlendDefinition.Style _style, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(DurationFromSpeed(_managedCamera, _speed, _maxDuration), DurationFromSpeed(_managedCamera, _speed, defaultTransition.Duration));
            currentTransition.UpdateStyle(_style);

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// As the first speed overload, with the blend curve also replaced.
        /// </summary>
        public void TransitionBySpeed(ManagedCamera _managedCamera, float _speed, AnimationCurve _curve, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(DurationFromSpeed(_managedCamera, _speed, defaultTransition.DurationMax), DurationFromSpeed(_managedCamera, _speed, defaultTransition.Duration));
            currentTransition.UpdateCurve(_curve);

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// Combines the _maxDuration cap on the first duration with a replaced blend curve.
        /// </summary>
        public void TransitionBySpeed(ManagedCamera _managedCamera, float _speed, float _maxDuration, AnimationCurve _curve, Action _callback = null) {
            currentTransition = DalbeNix.CameraManager.Transition.Clone(defaultTransition);
            currentTransition.UpdateDuration(DurationFromSpeed(_managedCamera, _speed, _maxDuration), DurationFromSpeed(_managedCamera, _speed, defaultTransition.Duration));
            currentTransition.UpdateCurve(_curve);

            PlayCurrentTransition(_managedCamera, _callback);
        }

        /// <summary>
        /// Example: a distance of 10 at a speed of 4 gives 2.5 seconds, at most _maxDuration. A speed
        /// of exactly 0 returns _maxDuration. The first transition, with no camera to leave, takes 0.
        /// </summary>
        protected float DurationFromSpeed(ManagedCamera _managedCamera, float _speed, float _maxDuration) {
            // Checking for exactly zero keeps the division below from running with a zero divisor.
            if (_speed == 0)
                return _maxDuration;

            // Measures from the current camera, or from the target itself when none is current,
            // giving distance 0. With a distance of 10, a speed of 4 and a cap of 2, Min(2.5, 2)
            // returns 2.
            return Mathf.Min(Vector3.Distance((currentManagedCamera != null ? currentManagedCamera : _managedCamera).CinemachineVirtualCameraBase.transform.position, _managedCamera.CinemachineVirtualCameraBase.transform.position) / _speed, _maxDuration);
        }

        /// <summary>
        /// The first transition has no camera to leave, so it leaves the camera it goes to.
        /// </summary>
        protected void PlayCurrentTransition(ManagedCamera _managedCamera, Action _callback) {
            // Play runs before currentManagedCamera is updated, so it gets the camera being left
            // as the start.
            currentTransition.Play(currentManagedCamera != null ? currentManagedCamera : _managedCamera, _managedCamera, _callback);
            currentManagedCamera = _managedCamera;
        }
        #endregion

        #region Shake
        /// <summary>
        /// The first pass stops shakes that report done and applies the rest to the output camera.
        /// The second pass removes the finished ones.
        /// </summary>
        protected virtual void LateUpdate() {
            for (int i = 0; i < shakes.Count; i++) {
                if (shakes[i].IsDone())
                    shakes[i].Stop();

                // IsDone is checked again after the stop, so a shake that has just been stopped is
                // not applied this frame.
                if (!shakes[i].IsDone())
                    shakes[i].SetPositionNRotation(camera);
            }

            // Walks backward so that RemoveAt does not shift an unvisited element into the index
            // just checked.
            for (int i = shakes.Count - 1; i >= 0; i--) {
                if (shakes[i].IsDone())
                    shakes.RemoveAt(i);
            }
        }

        /// <summary>
        /// Registers the shake before Play and returns that same instance, so the caller can stop
        /// it later.
        /// </summary>
        public Shake ShakePlay(Shake _shake) {
            shakes.Add(_shake);

            _shake.Play();

            return _shake;
        }

        /// <summary>
        /// Builds the shake through Shake.Create, then registers and plays it as ShakePlay(Shake)
        /// does.
        /// </summary>
        public Shake ShakePlay(Shake.SmoothTypes _smooth, Shake.NoiseTypes _noise, Vector3 _moveExtent, Vector3 _rotateExtent, float _speed) {
            Shake shake = Shake.Create(_smooth, _noise, _moveExtent, _rotateExtent, _speed);

            shakes.Add(shake);

            shake.Play();

            return shake;
        }

        /// <summary>
        /// Same as the overload above, with _duration also passed to Shake.Create.
        /// </summary>
        public Shake ShakePlay(Shake.SmoothTypes _smooth, Shake.NoiseTypes _noise, Vector3 _moveExtent, Vector3 _rotateExtent, float _speed, float _duration) {
            Shake shake = Shake.Create(_smooth, _noise, _moveExtent, _rotateExtent, _speed, _duration);

            shakes.Add(shake);

            shake.Play();

            return shake;
        }

        /// <summary>
        /// Only stops each shake, with _immediate passed on; LateUpdate removes a shake from the
        /// list once it reports done.
        /// </summary>
        public void ShakeStopAll(bool _immediate = false) {
            for (int i = 0; i < shakes.Count; i++) {
                shakes[i].Stop(_immediate);
            }
        }
        #endregion

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; the camera field
        /// is taken from the brain's OutputCamera.
        /// </summary>
        protected void Reset() {
            cinemachineBrain = GetComponent<CinemachineBrain>();
            camera = cinemachineBrain.OutputCamera;
        }
    }
}
