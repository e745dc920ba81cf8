// Stand-in for Unity's RigidbodyInterpolation (rendering smoothing; kept, not applied).
namespace UnityEngine
{
    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }
}
