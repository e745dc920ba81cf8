// Stand-in for Shapes' ShapeRenderer (the base of every shape): keeps its colour; draws nothing.
using UnityEngine;

namespace Shapes
{
    public partial class ShapeRenderer : MonoBehaviour
    {
        public Color Color { get; set; } = Color.white;
    }
}
