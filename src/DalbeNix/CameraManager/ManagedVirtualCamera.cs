/*
 * Variant of ManagedCamera whose editor Reset also looks up a CinemachineVirtualCamera beside the
 * base component, giving typed access to settings the base class lacks.
 */
using Cinemachine;
using UnityEngine;

namespace DalbeNix.CameraManager {
    public class ManagedVirtualCamera : ManagedCamera {
        #region Variables
        [SerializeField] protected CinemachineVirtualCamera cinemachineVirtualCamera;
        #endregion

        #region Properties
        public CinemachineVirtualCamera CinemachineVirtualCamera => cinemachineVirtualCamera;
        #endregion
        
        protected override void Reset() {
            base.Reset();

            cinemachineVirtualCamera = CinemachineVirtualCameraBase.GetComponent<CinemachineVirtualCamera>();
        }
    }
}
