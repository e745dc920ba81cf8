using System;
using System.Collections;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

namespace Curve
{
    /// <summary>
    /// Компонент, хранящий точки кривой полигона.
    /// </summary>
    [RequireComponent(typeof(Shapes.Polygon))]
    public partial class PolygonCurve : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Компонент полигона, на основе которого создается кривая.
        /// </summary>
        private Shapes.Polygon m_polygon;

        /// <summary>
        /// Степень механической точности/плавности генерируемой кривой [0.001 - 0.03]
        /// </summary>
        [SerializeField, Range(0.001f, 0.03f)]
        private float _smoothness;

        private const int MIN_POINTS_COUNT = 3;
        private const int MAX_POINTS_COUNT = 100;

        #endregion

        /// <summary>
        /// Компонент полигона, на основе которого создается кривая.
        /// </summary>
        public Shapes.Polygon Polygon => m_polygon;

        /// <summary> Раздел с полями, созданными для удобного тестирования в редакторе </summary>
        #region Editor only

        /// <summary>
        /// Указывает, была ли кривая полигона изменена.
        /// </summary>
        public bool HasChanged { get; private set; }
        
        /// <summary>
        /// Указывает, была ли кривая полигона инициализирована.
        /// </summary>
        public bool IsInitialized { get; private set; }
        
        [SerializeField] private Curves.ERefreshMode _refreshMode;
        [SerializeField] private float _customRefreshDelay;

        private Coroutine _refresher;

        [SerializeField, HideInInspector] private CurvePoint _startPoint;
        [SerializeField, HideInInspector] private CurvePoint _endPoint;
        [SerializeField, HideInInspector] private GameObject _pointPrefab;
        [SerializeField, HideInInspector] private List<CurvePoint> _curvePoints;

        private List<Bezier.Points> _bezierPoints;
        private List<Bezier.Group> _groups;

        /// <summary>
        /// Вызывается при редактировании скрипта в редакторе Unity.
        /// </summary>
        private void OnValidate()
        {
            SetupPoints();

            _refreshMode = Curves.ERefreshMode.ModeCustom;
        }

        /// <summary>
        /// Вызывается при рисовании графики в редакторе Unity.
        /// </summary>
        private void OnDrawGizmos()
        {

        }
 
        /// <summary>
        /// Перерасчитывает места стыков сплайнов, если кривая полигона была изменена.
        /// </summary>
        public void RefreshCurve(bool check = true)
        {
            Initialize(true);

            #if UNITY_EDITOR
            EditorUtility.SetDirty(this);
            #endif
        }

        /// <summary>
        /// Вызывается при первичной инициализации кривой полигона.
        /// </summary>
        private void Initialize(bool refresh = false)
        {
            m_polygon = GetComponent<Shapes.Polygon>();
            if (!refresh) return;

            RebuildAllGroups();
            SetLinePoints();
            SavePositions();
        }

        /// <summary>
        /// Перестраивает кривую, если точка была удалена или сдвинута.
        /// </summary>
        private void UpdateMultiPath()
        {
            CheckForDestroyedParts();
            if (OneTransformHasChanged()) RefreshCurve();
        }

        #region Refreshing logic

        /// <summary>
        /// Вызывается при старте скрипта.
        /// </summary>
        private void Awake()
        {
            IsInitialized = true;
            HasChanged = OneTransformHasChanged();
        }
        
        /// <summary>
        /// Вызывается при старте скрипта.
        /// </summary>
        private void OnEnable()
        {
            _refresher = StartCoroutine(Refreshing());    
        }

        /// <summary>
        /// Обрабатывает обновление координат кривой полигона через пользовательское время.
        /// </summary>
        private IEnumerator Refreshing()
        {
            WaitForSecondsRealtime delay = new WaitForSecondsRealtime(_customRefreshDelay);
            while (true)
            {
                UpdateMultiPath();
                yield return delay;
            }
        }

        /// <summary>
        /// Вызывается на каждом обновлении физического движка Unity.
        /// </summary>
        private void FixedUpdate()
        {
            if(_refreshMode != Curves.ERefreshMode.ModeFixedUpdate) return;
            UpdateMultiPath();
        }
 
        /// <summary>
        /// Вызывается на каждом кадре.
        /// </summary>
        private void Update()
        {
            if (_refreshMode != Curves.ERefreshMode.ModeUpdate) return;
      
            RefreshCurve();
        }
        #endregion

        private void SetLinePoints()
        {
            // Меньше двух точек не дают контура: полигон остаётся прежним.
            if (_curvePoints.Count < 2) return;

            int pointsCount = GetPointsCount();
            List<Vector3> points = new List<Vector3>();
            foreach (Bezier.Points bezierPoints in _bezierPoints)
                for (int step = 0; step < pointsCount; step++)
                    points.Add(bezierPoints.GetPoint((float)step / pointsCount));

            Polygon.SetPoints(Curves.GetVector2List(points));
        }

        /// <summary>
        /// Число точек на сплайн: шаг _smoothness, от 3 до 100.
        /// </summary>
        private int GetPointsCount()
        {
            return Mathf.Clamp(Mathf.RoundToInt(1f / Mathf.Max(_smoothness, 0.001f)), MIN_POINTS_COUNT, MAX_POINTS_COUNT);
        }

        #region Handle points moving

        private void SetupPoints()
        {
            if (_curvePoints.Count == 0) return;

            _startPoint = _curvePoints[0];
            _endPoint = _curvePoints[^1];
        }

        private bool OneTransformHasChanged()
        {
            foreach (CurvePoint point in _curvePoints)
                if (point != null && point.HasChanged()) return true;

            return false;
        }

        private void SavePositions()
        {
            foreach (CurvePoint point in _curvePoints)
                point.SavePosition();
        }

        #endregion
        
        private void ShowLogPoints(Vector3[] points)
        {
        }
        


        /// <summary>
        /// Добавление новой точки в кривую полигона.
        /// </summary>
        public void AddPoint()
        {
            CurvePoint point = new GameObject($"P{CurvesUtils.GetSimpleName(_curvePoints.Count + 1, 2)}").AddComponent<CurvePoint>();
            point.transform.SetParent(transform, false);

            // Новая точка ставится на единицу правее последней.
            if (_curvePoints.Count > 0) point.transform.localPosition = _curvePoints[^1].transform.localPosition + Vector3.right;

            _curvePoints.Add(point);
            SetupPoints();
        }

        #region Dynamic bezier

        private void CheckForDestroyedParts()
        {
            if (_curvePoints.RemoveAll(point => point == null) == 0) return;

            SetupPoints();
            RefreshCurve();
        }
        
        private void RebuildAllGroups()
        {
            _groups = new List<Bezier.Group>();
            _bezierPoints = new List<Bezier.Points>();
            foreach (CurvePoint point in _curvePoints) RebuildPoint(point);
        }

        /// <summary>
        /// Строит сплайн от точки к следующей; последняя замыкается на первую.
        /// </summary>
        private void RebuildPoint(CurvePoint point)
        {
            int index = _curvePoints.IndexOf(point);
            Bezier.Group group = point.GetGroup(_curvePoints[(index + 1) % _curvePoints.Count]);
            _groups.Add(group);
            _bezierPoints.Add(group.CreatePoints(GetPointsCount()));
        }
        
        #endregion
        
        #endregion
    }
}
