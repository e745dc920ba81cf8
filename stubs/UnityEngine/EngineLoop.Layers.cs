// Stand-in host entry point (not in Unity): names the project's layers, as Unity's tag manager does.
namespace UnityEngine
{
    public static partial class EngineLoop
    {
        public static void SetLayerName(int layer, string name) { LayerMask.LayerNames[layer] = name; }
    }
}
