// Stand-in for Curvy's BuildShapeExtrusion generator module: keeps the shape's scale; builds no mesh.
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator.Modules
{
    public partial class BuildShapeExtrusion : MonoBehaviour
    {
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
    }
}
