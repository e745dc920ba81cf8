/*
 * Shapes a gizmo can be drawn with: sphere or cube.
 */
namespace Curve
{
	public enum GizmoShape
	{
		Sphere,
		Cube
	}
}
