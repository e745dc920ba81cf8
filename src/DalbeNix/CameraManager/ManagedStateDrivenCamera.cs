/*
 * Variant of ManagedCamera whose editor Reset also looks up a CinemachineStateDrivenCamera beside
 * the virtual camera and exposes it for callers that need state-driven settings.
 */
using Cinemachine;
using UnityEngine;

namespace DalbeNix.CameraManager {
    public class ManagedStateDrivenCamera : ManagedCamera {
        #region Variables
        [SerializeField] protected CinemachineStateDrivenCamera cinemachineStateDrivenCamera;
        #endregion

        #region Properties
        public CinemachineStateDrivenCamera CinemachineStateDrivenCamera => cinemachineStateDrivenCamera;
        #endregion
        
        protected override void Reset() {
            base.Reset();

            cinemachineStateDrivenCamera = CinemachineVirtualCameraBase.GetComponent<CinemachineStateDrivenCamera>();
        }
    }
}
