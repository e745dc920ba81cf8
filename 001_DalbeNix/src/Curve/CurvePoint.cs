using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Curve
{
	public class CurvePoint : CurveHandle
	{
		public CurvePointType Point;

		private HashSet<CurveHandle> _curveHandles = new HashSet<CurveHandle>
		{
			null, null
		};

		public bool AutoInit;

		public CurveHandle HandleA;

		public CurveHandle HandleB;

		public bool IsEdge { get; private set; }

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
			if (IsEdge && AutoInit)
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
