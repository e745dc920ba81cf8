/*
 * A plain value struct bundling a procedural image's size, fall-off distance, pixel size,
 * per-corner radii and border width. The constructor takes pixelSize before radius, unlike the
 * field order.
 */
namespace UnityEngine.UI.ProceduralImage
{
    using UnityEngine;

    public struct ProceduralImageInfo
    {
        public float width;
        public float height;
        public float fallOffDistance;
        public Vector4 radius;
        public float borderWidth;
        public float pixelSize;

        public ProceduralImageInfo(float width, float height, float fallOffDistance, float pixelSize, Vector4 radius, float borderWidth)
        {
            this.width = width;
            this.height = height;
            this.radius = radius;
            this.fallOffDistance = fallOffDistance;
            this.borderWidth = borderWidth;
            this.pixelSize = pixelSize;
        }
    }
}
