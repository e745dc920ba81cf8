/*
 * Variant of ManagedCamera whose editor Reset also looks up a CinemachineClearShot beside the
 * virtual camera and exposes it for callers that need clear-shot settings.
 */
using Cinemachine;
using UnityEngine;

namespace DalbeNix.CameraManager {
    public class ManagedClearShot : ManagedCamera {
        #region Variables
        [SerializeField] protected CinemachineClearShot cinemachineClearShot;
        #endregion

        #region Properties
        public CinemachineClearShot CinemachineClearShot => cinemachineClearShot;
        #endregion
        
        protected override void Reset() {
            base.Reset();

            cinemachineClearShot = CinemachineVirtualCameraBase.GetComponent<CinemachineClearShot>();
        }
    }
}
