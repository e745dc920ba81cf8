/*
 * Camera extensions that show, hide or test layers in the culling mask by setting, clearing or
 * comparing bits, each taking either a ready mask or a layer name turned into a one-bit mask.
 */
using UnityEngine;

namespace DalbeNix.Core.Extensions
{
    public static class CameraX
    {
        public static void LayerCullingShow(this Camera cam, int layerMask)
        {
            cam.cullingMask |= layerMask;
        }
        public static void LayerCullingShow(this Camera cam, string layer)
        {
            cam.LayerCullingShow(1 << LayerMask.NameToLayer(layer));   
        }

        public static void LayerCullingHide(this Camera cam, int layerMask)
        {
            cam.cullingMask &= ~layerMask;
        }
        public static void LayerCullingHide(this Camera cam, string layer)
        {
            cam.LayerCullingHide(1 << LayerMask.NameToLayer(layer));
        }

        public static bool LayerCullingIncludes(this Camera cam, int layerMask)
        {
            // True only when every bit of layerMask is already set; for example, mask 0b0110
            // includes 0b0010 but not 0b1010.
            return cam.cullingMask == (cam.cullingMask | layerMask);
        }
        public static bool LayerCullingIncludes(this Camera cam, string layer)
        {
            return cam.LayerCullingIncludes(1 << LayerMask.NameToLayer(layer));
        }
    }
}
