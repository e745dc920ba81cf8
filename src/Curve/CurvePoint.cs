using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Curve
{
	public class CurvePoint : CurveHandle
	{
		public CurvePointType Point;

		private List<CurveHandle> _curveHandles = new List<CurveHandle>
		{
			null, null
		};

		public bool AutoInit;

		public CurveHandle HandleA;

		public CurveHandle HandleB;

		public bool IsEdge { get; private set; }

		[System.Flags]
		public enum EType
		{
			Static = 1,
			Right = 2
		}

		public EType Type;

		[SerializeField, HideInInspector]
		private PolylineCurve _contour;

		private (Vector3, Vector3, Vector3) _savedPositions;

		// A point joins its curve as its child and becomes the curve's end
		public PolylineCurve Contour
		{
			get => _contour;
			set
			{
				_contour = value;
				transform.SetParent(value.transform);
				value.End = this;
			}
		}

		// A position in the point's parent space, where the Bezier groups are built
		private Vector3 Local(CurveHandle handle) => (handle ? handle.transform.position : transform.position) - transform.position + transform.localPosition;

		public Vector3 EndHandlePosition => Local(HandleA);

		public Bezier.Group GetGroup(CurvePoint next) => new Bezier.Group(Local(null), Local(HandleB), next.EndHandlePosition, next.Local(null));

		private (Vector3, Vector3, Vector3) Positions => (transform.position, Local(HandleA), Local(HandleB));

		public bool HasChanged() => _savedPositions != Positions;

		public void SavePosition() => _savedPositions = Positions;

		// Turns the front handle opposite the back one
		public void UpdateHandleRotationCounterpart()
		{
			if (HandleA == null || HandleB == null)
				return;

			Vector3 back = HandleA.transform.position - transform.position;
			float length = Point == CurvePointType.Mirrored ? back.magnitude : Vector3.Distance(HandleB.transform.position, transform.position);
			HandleB.transform.position = transform.position - back.normalized * length;
		}

		private void OnValidate()
		{
#if UNITY_EDITOR
			if(!Application.isPlaying)
				return;

			if (!IsEdge)
			{
				_curveHandles.Clear();
				_curveHandles.Add(null);
				_curveHandles.Add(null);
			}

			foreach (CurveHandle handle in _curveHandles)
				if(handle != null)
					handle.Point = Point;
#endif
		}

		private void Awake()
		{
			if (AutoInit)
				Init();
		}

		public void Init()
		{
			IsEdge = true;
			_curveHandles.Clear();
			_curveHandles.Add(HandleA);
			_curveHandles.Add(HandleB);
		}

		public void SetEdge()
		{
			IsEdge = true;

			_curveHandles.Clear();
			_curveHandles.Add(null);
			_curveHandles.Add(null);
		}

		public void SetNotEdge()
		{
			IsEdge = false;

			_curveHandles.Clear();
			_curveHandles.Add(null);
			_curveHandles.Add(null);
		}

		public CurveHandle GetLink(CurveHandle curveHandle)
		{
			if (ReferenceEquals(_curveHandles.ElementAt(0), curveHandle))
				return _curveHandles.ElementAt(1);

			if (ReferenceEquals(_curveHandles.ElementAt(1), curveHandle))
				return _curveHandles.ElementAt(0);

			return null;
		}

		public bool HasSingleHandle => _curveHandles.Contains(null);

		public void DuplicateHandle()
		{
			_curveHandles.Clear();

			if (Parent == null)
				return;

			_curveHandles.Add(Instantiate(Parent.gameObject, Parent.transform.parent).GetComponent<CurveHandle>());
			_curveHandles.Add(Instantiate(Parent.gameObject, Parent.transform.parent).GetComponent<CurveHandle>());
		}
	}
}
