using UnityEngine;

namespace Curve
{
	/*
	 * Use it to draw props positions
	 */
	public class Gizmo : MonoBehaviour
	{
		// Edit preferences
		[Header("Gizmo customization")]
		[SerializeField]
		private GizmoShape _gizmoShape;

		[SerializeField]
		private Vector3 _gizmoSize;

		[SerializeField]
		private float _gizmoRadius;

		[SerializeField]
		private Color _normalColor;

		[SerializeField]
		private Color _selectionColor;

		// Declare all drawing non selected props methods here

		protected void DrawNormalGizmo()
		{
			Gizmos.color = _normalColor;
			DrawGizmo();
		}

		// Declare all drawing selected props methods here

		protected void DrawSelectedGizmo()
		{
			Gizmos.color = _selectionColor;
			DrawGizmo();
		}

		// Draw the prop at the position
		private void DrawGizmo()
		{
			// Shapes other than Sphere and Cube draw nothing.
			switch (_gizmoShape)
			{
				case GizmoShape.Sphere:
					Gizmos.DrawSphere(transform.position, _gizmoRadius);
					break;

				case GizmoShape.Cube:
					// Cube uses _gizmoSize and sphere uses _gizmoRadius, so each shape ignores the
					// other's size field.
					Gizmos.DrawCube(transform.position, _gizmoSize);
					break;
			}

			// Colour is reset to black after each shape, so callers must set their colour before
			// every draw.
			Gizmos.color = Color.black;
		}

		protected void DrawNormalLine(Vector3 to)
		{
			Gizmos.color = _normalColor;
			Gizmos.DrawLine(transform.position, to);
		}

		protected void DrawSelectedLine(Vector3 to)
		{
			Gizmos.color = _selectionColor;
			Gizmos.DrawLine(transform.position, to);
		}
	}
}
