/*
 * Draws a Bezier curve through a LineRenderer, built from four transforms: start, handle A, handle
 * B and end. A coroutine started in OnEnable rebuilds the curve and line positions every frame or
 * after a realtime delay. Update rebuilds only the parts whose inputs differ from the snapshot
 * saved at the last line build. StartDraw and DrawAmount pick the drawn span of the curve.
 * FixedUpdate publishes the same change test through HasChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Curve {

    [RequireComponent(typeof(LineRenderer))]
    public class SimpleCurve : MonoBehaviour {
        
        private LineRenderer _lineRenderer;

        [Range(0f, 1f)] public float DrawAmount = 1f;
        /// <summary>
        /// Written by SaveDrawValues after each line build and compared in DrawValueHasChanged.
        /// </summary>
        private float _previousDrawAmount;

        [Range(0f, 1f)] public float StartDraw = 0f;
        private float _previousStartDraw;

        /// <summary>
        /// OnValidate floors this to a whole number, since it is cast to int for sampling and also
        /// scales the point count.
        /// </summary>
        [Range(0.1f, 10f)] [SerializeField] private float _smoothness = 5f;

        private const int MIN_POINTS_COUNT = 3, MAX_POINTS_COUNT = 100;

        [SerializeField] private Transform _start = default;
        /// <summary>
        /// These cached positions are refreshed only in SavePositions, after a line build, so they
        /// serve both change detection and the gizmo lines.
        /// </summary>
        private Vector3 _startPosition;

        [SerializeField] private Transform _handleA = default;
        private Vector3 _handleAPosition;

        [SerializeField] private Transform _end = default;
        private Vector3 _endPosition;

        [SerializeField] private Transform _handleB = default;
        private Vector3 _handleBPosition;

        public Transform Start => _start;

        public Transform HandleA => _handleA;

        public Transform End => _end;

        public Transform HandleB => _handleB;

        [SerializeField] private List<CurvePoint> _points;

        /// <summary>
        /// The part is drawn from its first point and front handle to its last point and its HandleA.
        /// </summary>
        public List<CurvePoint> Points {
            get => _points;
            // The list must hold at least one element, because indices 0 and ^1 are read; a single
            // element makes the start and end the same transform.
            set {
                _points = value;
                _start = value[0].transform;
                _handleA = (value[0].HandleB ? value[0].HandleB : value[0].HandleA).transform;
                _end = value[^1].transform;
                _handleB = value[^1].HandleA.transform;
            }
        }

        public bool HasChanged { get; private set; }

        [SerializeField] private Curves.ERefreshMode _refreshMode = Curves.ERefreshMode.Update;
        [SerializeField] private float _customRefreshDelay = 0.1f;

        private CurveHandle _startHandle;
        private CurveHandle _endHandle;

        private CurveHandle _aHandle, _bHandle;

        private Bezier.BezierType _bezierType;
        private Bezier.Points _bezierPoints;

        private Coroutine _refresher;

        private void OnValidate() {
            // For example, 5.7 becomes 5.
            _smoothness = Mathf.Floor(_smoothness);
            _lineRenderer = GetComponent<LineRenderer>();
            
            // SetupPoints reads all four positions, so the refresh runs only once every transform
            // is assigned.
            if (_start && _handleA && _handleB && _end) RefreshCurve();
        }

        private void OnDrawGizmos() {
            if (_handleA && _handleB) {
                Gizmos.color = Color.white * 0.5f;
                Gizmos.DrawLine(from: _startPosition,
                    to: _handleAPosition);
                Gizmos.DrawLine(from: _endPosition,
                    to: _handleBPosition);
            }
        }

        public void RefreshCurve() {
            SetupPoints();
            SetLinePoints();
        }

        private void Awake() {
            _lineRenderer = GetComponent<LineRenderer>();
        }

        private void OnEnable() {
            // Stopping the stored routine first leaves one refresh loop per component.
            if (_refresher != null) StopCoroutine(_refresher);
            _refresher = StartCoroutine(routine: Refreshing());
        }

        private IEnumerator Refreshing() {
            // The wait object is created once, so a changed refresh mode or delay takes effect
            // only after the component is re-enabled.
            var wait = new WaitForSecondsRealtime(
                seconds: _refreshMode == Curves.ERefreshMode.Update ? 0f : _customRefreshDelay);
            while (true) {
                RefreshCurve();
                yield return wait;
            }
        }

        private void FixedUpdate() {
            HasChanged = OneTransformHasChanged() || DrawValueHasChanged();
        }
        
        private void Update() {
            // SetupPoints leaves the cached positions untouched, so this stays true until a later
            // SetLinePoints call saves them.
            if (OneTransformHasChanged()) {
                SetupPoints();
            }
            if (DrawValueHasChanged()) {
                SetLinePoints();
            }
        }
        
        private void SetLinePoints() {
            // With smoothness 5 and DrawAmount 0.5, the count is 25 and floatIndex is 12.5, so the
            // range ends at 13.5/25 = 0.54. At DrawAmount 1, 51/50 clamps to 1.
            var floatIndex = GetPointsCount() * DrawAmount;

            var points = _bezierPoints.GetAllPointsInRange(
                from: StartDraw,
                to: Mathf.Clamp01(value: (floatIndex + 1f) / GetPointsCount()),
                smoothness: (int) _smoothness);

            _lineRenderer.positionCount = points.Length;
            _lineRenderer.SetPositions(
                positions: points
            );

            // Saving after drawing means Update and FixedUpdate compare against what the line
            // currently shows.
            SavePositions();
            SaveDrawValues();
        }

        private int GetPointsCount() {
            // A DrawAmount of 0 yields 0, which is raised to the minimum of 3. Smoothness 10 at
            // full draw gives 100, the maximum.
            return (int) Mathf.Clamp(value: _smoothness * DrawAmount * 10f,
                min: MIN_POINTS_COUNT,
                max: MAX_POINTS_COUNT);
        }

        private void SetupPoints() {
            var start = Start.position;
            var handleA = HandleA.position;
            var handleB = HandleB.position;
            var end = End.position;
            _bezierPoints = new Bezier.Points(
                start: start,
                a: handleA,
                b: handleB,
                end: end);
        }
        
        private bool OneTransformHasChanged() {
            return _startPosition != Start.position ||
                   _handleAPosition != HandleA.position ||
                   _endPosition != End.position ||
                   _handleBPosition != HandleB.position;
        }
        
        private bool DrawValueHasChanged() {
            return (_previousDrawAmount != DrawAmount) || (_previousStartDraw != StartDraw);
        }
        
        private void SavePositions() {
            _startPosition = Start.position;
            _handleAPosition = HandleA.position;
            _endPosition = End.position;
            _handleBPosition = HandleB.position;
        }
        
        private void SaveDrawValues() {
            _previousDrawAmount = DrawAmount;
            _previousStartDraw = StartDraw;
        }

        public void SetStart(Transform newStart) {
            // Rebuilding at once shows the new transform without waiting for the refresh loop.
            _start = newStart;
            SetupPoints();
            SetLinePoints();
        }

        public void SetHandleA(Transform newHandleA) {
            _handleA = newHandleA;
            SetupPoints();
            SetLinePoints();
        }

        /// <summary>
        /// Logs each point with its index, one message per point.
        /// </summary>
        private void ShowLogPoints(Vector3[] points) {
            var index = 0;
            foreach (var vector3 in points) {
                Debug.Log($"{index}  -  {vector3}");
                index++;
            }
        }
    }
}
