// Stand-in for Cinemachine's CinemachineClearShot: a virtual camera the brain can make live like any other.
namespace Cinemachine
{
    public partial class CinemachineClearShot : CinemachineVirtualCameraBase
    {
    }
}
