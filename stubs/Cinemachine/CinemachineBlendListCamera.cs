// Stand-in for Cinemachine's CinemachineBlendListCamera: a virtual camera the brain can make live like any other.
namespace Cinemachine
{
    public partial class CinemachineBlendListCamera : CinemachineVirtualCameraBase
    {
    }
}
