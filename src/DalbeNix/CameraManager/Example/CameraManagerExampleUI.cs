/*
 * Button handlers that drive cameras through CameraManager: a transition from a serialized
 * ManagedCamera, lookups by index and by id, a zero-duration switch, and a shake.
 */
using UnityEngine;

namespace DalbeNix.CameraManager.Example
{
    public class CameraManagerExampleUI : MonoBehaviour
    {
        #region INTERNAL
        [SerializeField]
        protected ManagedCamera managedCamera;
        [SerializeField]
        protected Transition transitionOverride;
        [SerializeField]
        protected AnimationCurve AnimationCurve;
        [SerializeField]
        protected Shake shake;
        #endregion

        public void ButtonTransitionManagerCamera() => managedCamera.Transition();

        /// <summary>
        /// Only transitionOverride's Duration is used; the curve comes from AnimationCurve, and
        /// Create with a curve sets the Custom blend style.
        /// </summary>
        public void ButtonTransitionByIndex() => CameraManager.Instance.GetManagedCamera(2).Transition(Transition.Create(transitionOverride.Duration, AnimationCurve));

        public void ButtonTransitionById() => CameraManager.Instance.GetManagedCamera("Camera 3").Transition();

        /// <summary>
        /// A zero duration makes the change without a transition, and the callback just logs.
        /// </summary>
        public void ButtonSkipTransition() => CameraManager.Instance.GetManagedCamera(1).Transition(0, _callback: () => Debug.LogError("momo nuk moum"));

        public void ButtonShake() => CameraManager.Instance.ShakePlay(shake);
    }
}
