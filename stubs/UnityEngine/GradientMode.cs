// Stand-in for Unity's GradientMode: blend between keys or keep each key's colour up to it.
namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }
}
