/*
 * Variant of ManagedCamera whose editor Reset also looks up a CinemachineMixingCamera beside the
 * virtual camera and exposes it for callers that need its child weights.
 */
using Cinemachine;
using UnityEngine;

namespace DalbeNix.CameraManager {
    public class ManagedMixingCamera : ManagedCamera {
        #region Variables
        [SerializeField] protected CinemachineMixingCamera cinemachineMixingCamera;
        #endregion

        #region Properties
        public CinemachineMixingCamera CinemachineMixingCamera => cinemachineMixingCamera;
        #endregion
        
        protected override void Reset() {
            base.Reset();

            cinemachineMixingCamera = CinemachineVirtualCameraBase.GetComponent<CinemachineMixingCamera>();
        }
    }
}
