// Stand-in for Cinemachine's CinemachineStateDrivenCamera: a virtual camera the brain can make live like any other.
namespace Cinemachine
{
    public partial class CinemachineStateDrivenCamera : CinemachineVirtualCameraBase
    {
    }
}
