// Stand-in for Cinemachine's brain: after the scripts' Update, it cuts its output camera to the live
// virtual camera, the enabled one with the highest Priority (the most recently activated on a tie).
using UnityEngine;

namespace Cinemachine
{
    [DefaultExecutionOrder(-100)]
    public partial class CinemachineBrain : MonoBehaviour
    {
        public Camera OutputCamera => GetComponent<Camera>();

        void LateUpdate()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (CinemachineVirtualCameraBase vcam in FindObjectsOfType<CinemachineVirtualCameraBase>())
                if (vcam.isActiveAndEnabled && (live == null || vcam.Priority > live.Priority || vcam.Priority == live.Priority && vcam.m_Activation > live.m_Activation))
                    live = vcam;
            if (live != null)
                OutputCamera.transform.SetPositionAndRotation(live.transform.position, live.transform.rotation);
        }
    }
}
