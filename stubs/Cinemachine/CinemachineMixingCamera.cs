// Stand-in for Cinemachine's CinemachineMixingCamera: a virtual camera the brain can make live like any other.
namespace Cinemachine
{
    public partial class CinemachineMixingCamera : CinemachineVirtualCameraBase
    {
    }
}
