// Stand-in for Cinemachine's virtual camera: its lens settings are kept, nothing is rendered.
namespace Cinemachine
{
    public partial class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens;
    }
}
