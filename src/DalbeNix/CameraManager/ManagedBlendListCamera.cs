/*
 * Variant of ManagedCamera whose editor Reset also looks up a CinemachineBlendListCamera on the
 * same object as the virtual camera, and exposes it for callers that need list-specific settings.
 */
using Cinemachine;
using UnityEngine;

namespace DalbeNix.CameraManager {
    public class ManagedBlendListCamera : ManagedCamera {
        #region Variables
        [SerializeField] protected CinemachineBlendListCamera cinemachineBlendListCamera;
        #endregion

        #region Properties
        public CinemachineBlendListCamera CinemachineBlendListCamera => cinemachineBlendListCamera;
        #endregion

        protected override void Reset() {
            base.Reset();

            cinemachineBlendListCamera = CinemachineVirtualCameraBase.GetComponent<CinemachineBlendListCamera>();
        }
    }
}
