/*
 * An abstract component, allowed once per GameObject, whose subclasses compute a Vector4 of radii
 * from an image rect.
 */
namespace UnityEngine.UI.ProceduralImage
{
    using UnityEngine;

    [DisallowMultipleComponent]
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        protected Graphic graphic;
        /// <summary>
        /// Fetches the sibling Graphic on first use and caches it.
        /// </summary>
        protected Graphic _Graphic => graphic ? graphic : graphic = GetComponent<Graphic>();

        public abstract Vector4 CalculateRadius(Rect imageRect);
    }
}
