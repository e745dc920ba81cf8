using UnityEngine;

namespace DalbeNix.CameraManager.Example
{
    /// <summary>
    /// Each public method is meant to be hooked to a UI button.
    /// </summary>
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

        public void ButtonTransitionManagerCamera() => managedCamera.TransitionFromManager();

        /// <summary>
        /// Index 2 with a curve built from the override's duration.
        /// </summary>
        public void ButtonTransitionByIndex() => managedCamera.TransitionTo(2, new CustomTransition(transitionOverride.Duration, AnimationCurve)); 

        public void ButtonTransitionById() => managedCamera.TransitionTo("Camera 3");

        /// <summary>
        /// Passing false requests the change without its transition, and the callback just logs.
        /// </summary>
        public void ButtonSkipTransition() => managedCamera.TransitionTo(1, false, _callback: () => Debug.LogError("momo nuk moum"));

        public void ButtonShake() => managedCamera.Shake(shake);
    }
}
