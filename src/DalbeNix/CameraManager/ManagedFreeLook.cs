/*
 * Variant of ManagedCamera whose editor Reset also looks up a CinemachineFreeLook beside the
 * virtual camera and exposes it for callers that need free-look settings.
 */
using Cinemachine;
using UnityEngine;

namespace DalbeNix.CameraManager {
    public class ManagedFreeLook : ManagedCamera {
        #region Variables
        [SerializeField] protected CinemachineFreeLook cinemachineFreeLook;
        #endregion

        #region Properties
        public CinemachineFreeLook CinemachineFreeLook => cinemachineFreeLook;
        #endregion
        
        protected override void Reset() {
            base.Reset();

            cinemachineFreeLook = CinemachineVirtualCameraBase.GetComponent<CinemachineFreeLook>();
        }
    }
}
