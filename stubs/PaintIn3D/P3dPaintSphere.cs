// Stand-in for PaintIn3D's P3dPaintSphere: the painting brush, a component switched on and off;
// paints nothing.
using UnityEngine;

namespace PaintIn3D
{
    public partial class P3dPaintSphere : MonoBehaviour
    {
    }
}
