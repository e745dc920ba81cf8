// Stand-in for Cinemachine's CinemachineFreeLook: a virtual camera the brain can make live like any other.
namespace Cinemachine
{
    public partial class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
    }
}
