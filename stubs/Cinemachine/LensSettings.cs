// Stand-in for Cinemachine's lens settings: only copied from camera to camera.
namespace Cinemachine
{
    public partial struct LensSettings
    {
    }
}
