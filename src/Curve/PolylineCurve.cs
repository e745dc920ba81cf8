/*
 * Samples a chain of CurvePoint objects into a Shapes Polyline, turning each pair of neighbouring
 * points into a Bezier segment and copying the samples, with optional thickness and colour, into
 * the polyline. RefreshCurve is the single drawing path: it rebuilds the Bezier groups, resamples
 * and trims the line, then stores point positions and draw values so the next change check
 * compares against what was last drawn. Refreshes come from OnValidate in the editor, from Update
 * when a point or draw value changes in play mode, and from the refresh mode, through either
 * FixedUpdate or a coroutine started on first initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Shapes;
using UnityEngine;

namespace Curve
{
    // This script ensures that a polyline component is attached to the linked game object, and causes the polyline to draw a curve.

    [RequireComponent(typeof(Polyline))]
    public class PolylineCurve : MonoBehaviour
    {
        private Polyline m_polyline;

        private const int MIN_POINTS_COUNT = 3;
        private const int MAX_POINTS_COUNT = 100;

        [SerializeField, Header("Draw")] private bool _loop;
        /// <summary>
        /// Loop flag as it was at the last draw; LoopHasChanged compares it with _loop to trigger a
        /// redraw.
        /// </summary>
        private bool _wasLooped;
        
        [Range(0f, 1f)] public float DrawAmount;
        /// <summary>
        /// Draw values from the last refresh; a difference from DrawAmount or StartDraw counts as a
        /// change.
        /// </summary>
        private float _previousDrawAmount;
        
        [Range(0f, 1f)] public float StartDraw;
        private float _previousStartDraw;

        [SerializeField] private AnimationCurve _thicknessCurve;
        [SerializeField] private Gradient _gradient;
        
        [SerializeField, Range(0f, 1f), Header("Display")] private float _smoothness;
        
        [SerializeField] private int _pointsCount;
        [SerializeField, HideInInspector] private CurvePoint _start;
        [SerializeField, HideInInspector] private CurvePoint _end;

        [SerializeField, Header("Refresh")] private Curves.ERefreshMode _refreshMode;
        [SerializeField] private float _customRefreshDelay;

        [SerializeField, HideInInspector] private List<CurvePoint> _points;
        
        /// <summary>
        /// Per-segment Bezier data, read by SetLinePoints at the same index as the segment's first
        /// point.
        /// </summary>
        private List<Bezier.Group> _groups;
        private List<Bezier.Points> _bezierPoints;
        private Coroutine _refresher;

        public Polyline Polyline
        {
            get
            {
                if (m_polyline == null) m_polyline = GetComponent<Polyline>();
                return m_polyline;
            }
        }
        public bool HasChanged { get; private set; }
        public bool IsInitialized { get; private set; }
        public float Thickness => Polyline.Thickness;

        public CurvePoint End { get => _end; set => _end = value; }

        public Vector3 EndPos { set => _end.transform.position = value; }

        private void OnValidate()
        {
            // Drops points whose objects were destroyed and repeated references, so every later
            // index maps to one live point.
            _points.RemoveAll(p => p == null);
            _points = _points.Distinct().ToList();

            // Rounds to two decimals, e.g. 0.456 becomes 0.46, so stored and current draw values
            // are compared on the same grid.
            float validateToNumber(float number) => Mathf.Round(number * 100f) / 100f;
            
            _previousDrawAmount = validateToNumber(_previousDrawAmount);
            _previousStartDraw = validateToNumber(_previousStartDraw);
            DrawAmount = validateToNumber(DrawAmount);
            StartDraw = validateToNumber(StartDraw);
            
            _pointsCount = Mathf.Clamp(_pointsCount, MIN_POINTS_COUNT, MAX_POINTS_COUNT);
            m_polyline = GetComponent<Polyline>();
            
            CheckForDestroyedParts();
            RebuildGroups();

            if (!Application.isPlaying) RefreshCurve(false);
        }
        
        public void RefreshCurve(bool check = true)
        {
            if (!IsInitialized) Initialize();
            
            // With check set, nothing is redrawn unless a point moved or a draw or loop value
            // differs from the last draw.
            if (check && !OneTransformHasChanged()) return;

            // Groups are rebuilt without the nested RefreshCurve call; saving positions and draw
            // values after drawing makes the next change check compare against this draw.
            RebuildGroups(false);
            SetLinePoints();
            SavePositions();
            SaveDrawValues();
        }

        private void Initialize()
        {
            // Any mode other than Manual starts the refresh coroutine, which itself ends at once
            // for modes it does not handle.
            IsInitialized = true;
            if (_refreshMode != Curves.ERefreshMode.Manual) _refresher = StartCoroutine(Refreshing());
        }

        private void Awake()
        {
            IsInitialized = false;
        }
        private void OnEnable()
        {
            if (!IsInitialized) Initialize();
        }

        private IEnumerator Refreshing()
        {
            WaitForSecondsRealtime delay = new WaitForSecondsRealtime(_customRefreshDelay);

            while (true)
            {
                switch (_refreshMode)
                {
                    case Curves.ERefreshMode.EveryFrame: yield return null; break;
                    case Curves.ERefreshMode.OnFixedCustom: yield return delay; break;
                    // Any other mode, including FixedUpdate, ends the coroutine; FixedUpdate mode
                    // is served by the FixedUpdate method instead.
                    default: yield break;
                }

                RefreshCurve();
            }
        }

        private void FixedUpdate()
        {
            if (_refreshMode == Curves.ERefreshMode.FixedUpdate) RefreshCurve();
        }

        private void Update()
        {
            // In play mode, a detected change first updates the handle rotation of each non-static
            // point, then redraws.
            if ( Application.isPlaying && OneTransformHasChanged() ) 
            {
                foreach (var point in _points)
                    if (point is not null && point.Type != CurvePoint.EType.Static)
                        point.UpdateHandleRotationCounterpart();

                RefreshCurve();
            }
        }
        
        private void SetLinePoints()
        {
            // With n points there are n - 1 open segments; fewer than two points leave the
            // polyline untouched.
            int segmentsCount = _points.Count - 1;

            if (segmentsCount < 1) return;
            // A full draw samples each segment with at least 20 points, e.g. 4 points give 3
            // segments and round(97 / 3) + 3 = 35 samples; a partial draw uses the smoothness
            // count scaled by DrawAmount, e.g. smoothness 0.2 and DrawAmount 0.5 give round((19 +
            // 3) * 0.5) = 11.
            int pointsCountPerSegment = DrawAmount == 1 && StartDraw == 0 
                ? Mathf.Max(GetPointsCount(1f / segmentsCount), 20) 
                : GetPointsCountPerStep();

            
            int totalPointsCount = pointsCountPerSegment * segmentsCount;

            Vector3[] points = new Vector3[totalPointsCount];
            float[] thicknessTemp = null;
            float[] thicknessFinal = null;
            Color[] colorsBackup = null;
            Color[] colorsFinal = null;
            
            if (_thicknessCurve != default) thicknessTemp = new float[totalPointsCount];
            if (_gradient != default) colorsBackup = new Color[points.Length];

            for (int i = 0; i < segmentsCount; i++)
                for (int step = 0; step < pointsCountPerSegment; step++)
                {
                    Vector3 globalMin = transform.position - transform.localPosition;
                    
                    int indexPoint = i * pointsCountPerSegment + step;
                    
                    // A point with the Right flag uses its precomputed Bezier samples at t = step
                    // / (n - 1); otherwise the segment is built from the two point positions and
                    // the next point's end handle, shifted by globalMin.
                    points[indexPoint] = ((_points[i].Type & CurvePoint.EType.Right) != 0) ? 
                        _bezierPoints[i].GetPoint(1f / (pointsCountPerSegment - 1f) * step) + globalMin : 
                        Bezier.GetPositionWithoutFrontInfluence(_points[i].transform.position, _points[i+1].transform.position, _points[i+1].EndHandlePosition + globalMin, 1f / (pointsCountPerSegment - 1f) * step);

                    // Curve time is segment index plus local t over the segments count, so the
                    // thickness curve and gradient span 0 to 1 along the whole line.
                    if (thicknessTemp != null) thicknessTemp[indexPoint] = _thicknessCurve.Evaluate((1f / (pointsCountPerSegment - 1f) * step + i) / segmentsCount);
                    if (colorsBackup != null) colorsBackup[indexPoint] = _gradient.Evaluate((1f / (pointsCountPerSegment - 1f) * step + i) / segmentsCount);
                }

            if (DrawAmount < 1 || StartDraw > 0)
            {
                // Trimming keeps indices from round(StartDraw * (total - 1)) to round(DrawAmount *
                // (total - 1)), e.g. total 100, StartDraw 0.25 and DrawAmount 0.75 keep 49 points
                // from index 25; when StartDraw is not below DrawAmount the result is empty.
                int firstIndex = Mathf.Max(0, Mathf.RoundToInt(StartDraw * (totalPointsCount - 1)));
                int lastIndex = Mathf.RoundToInt(DrawAmount * (totalPointsCount - 1));
                int drawnCount = Mathf.Max(0, lastIndex - firstIndex);

                Vector3[] temp;
                (temp, points) = (points, new Vector3[drawnCount]);
            
                for (int step = 0; step < drawnCount; step++) points[step] = temp[firstIndex + step];
                
                if (thicknessTemp != null)
                {
                    thicknessFinal = new float[drawnCount];

                    for (int step = 0; step < drawnCount; step++) thicknessFinal[step] = thicknessTemp[firstIndex + step];
                }
                
                if (colorsBackup != null)
                {
                    colorsFinal = new Color[drawnCount];

                    for (int step = 0; step < drawnCount; step++) colorsFinal[step] = colorsBackup[firstIndex + step];
                }
            }
            else
            {
                thicknessFinal = thicknessTemp;
                colorsFinal = colorsBackup;
            }
            
            // Each sample has this offset subtracted before it is given to the polyline.
            Vector3 offset = transform.position - transform.localPosition - Polyline.transform.position;

            List<PolylinePoint> polylinePoints = new List<PolylinePoint>(points.Length);
            for (int step = 0; step < points.Length; step++)
            {
                PolylinePoint polylinePoint = new PolylinePoint(points[step] - offset);
                if (thicknessFinal != null) polylinePoint.thickness = thicknessFinal[step];
                if (colorsFinal != null) polylinePoint.color = colorsFinal[step];
                polylinePoints.Add(polylinePoint);
            }

            Polyline.SetPoints(polylinePoints);
            Polyline.Closed = _loop;

            _wasLooped = _loop;
        }

        private int GetPointsCountPerStep() => Mathf.RoundToInt(GetPointsCount(_smoothness) * DrawAmount);
        /// <summary>
        /// Maps factor 0 to 3 samples and factor 1 to 100 samples.
        /// </summary>
        private int GetPointsCount(float factor) => Mathf.RoundToInt(factor * (MAX_POINTS_COUNT - MIN_POINTS_COUNT)) + MIN_POINTS_COUNT;

        private bool OneTransformHasChanged()
        {
            foreach (var point in _points)
                if (point is not null && point.HasChanged()) return HasChanged = true;

            return HasChanged = _previousDrawAmount != DrawAmount || _previousStartDraw != StartDraw || LoopHasChanged() || DrawValueHasChanged();
        }

        private bool DrawValueHasChanged() => _previousDrawAmount != DrawAmount || _previousStartDraw != StartDraw;

        private bool LoopHasChanged() => _wasLooped != _loop;

        private void SavePositions()
        {
            foreach (var point in _points)
                if (point != null) point.SavePosition();
        }
        
        private void SaveDrawValues()
        {
            _previousDrawAmount = DrawAmount;
            _previousStartDraw = StartDraw;
        }
        
        public CurvePoint AddPoint()
        {
            // If no end point was set, the current last point becomes _end before the new one is
            // added.
            if (_end == null && _points.Count > 0) _end = _points[^1];
            
            GameObject child = new GameObject($"P{CurvesUtils.GetSimpleName(_points.Count + 1, 2)}");
            CurvePoint point = child.AddComponent<CurvePoint>();

            if (_points.Count == 0) _start = point;

            // From the third point on, a new point is placed one unit right of the previous one in
            // world space and made Static; the first two keep the default position.
            if (_points.Count > 1)
            {
                point.transform.position = _points[^1].transform.position + Vector3.right;
                point.Type = CurvePoint.EType.Static;
            }
                
            _points.Add(point);
            point.Contour = this;

            return point;
        }

        private void RebuildGroups(bool refresh = true)
        {
            List<Bezier.Group> groups = new List<Bezier.Group>();
            List<Bezier.Points> bezierPoints = new List<Bezier.Points>();
            if (_points.Count > 1)
            {
                for (int i = 0; i < _points.Count - 1; i++)
                {
                    groups.Add(_points[i].GetGroup(_points[i + 1]));
                    bezierPoints.Add(groups[i].CreatePoints(_points.Count));
                }

                // Closing group from the last point back to the first, so both lists hold one
                // entry per point.
                groups.Add(_points[^1].GetGroup(_points[0]));
                bezierPoints.Add(groups[^1].CreatePoints(_points.Count));
            }

            _groups = groups;
            _bezierPoints = bezierPoints;
            if (refresh) RefreshCurve(false);
        }

        private void CheckForDestroyedParts()
        {
            // When destroyed points were removed, each remaining point's Contour setter is run
            // again with its current value.
            if (_points.RemoveAll(s => s == null) != 0 )
                for (int i = 0; i < _points.Count; i++)
                    _points[i].Contour = _points[i].Contour;
        }
    }
}
