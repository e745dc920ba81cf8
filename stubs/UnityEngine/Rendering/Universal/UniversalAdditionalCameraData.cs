// Stand-in for the Universal Render Pipeline's per-camera data: its render type and camera stack, kept as set; renders nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType { Base, Overlay }

    public partial class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType;
        public List<Camera> cameraStack = new List<Camera>();
    }

    public static partial class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            return camera.TryGetComponent(out UniversalAdditionalCameraData data) ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}
