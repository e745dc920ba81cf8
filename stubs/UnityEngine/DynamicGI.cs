// Stand-in for Unity's DynamicGI: there is no global illumination to recompute.
namespace UnityEngine
{
    public static partial class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }
}
