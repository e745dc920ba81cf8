using System;
using System.Collections;
using System.Collections.Generic;
using Test_race;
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
            
        }

        private int GetPointsCount()
        {
            return 0;
        }

        #region Handle points moving

        private void SetupPoints()
        {

        }

        private bool OneTransformHasChanged()
        {
            return default;
        }

        private void SavePositions()
        {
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
        }

        #region Dynamic bezier

        private void CheckForDestroyedParts()
        {
           
        }
        
        private void RebuildAllGroups()
        {
          
        }

        private void RebuildPoint(CurvePoint point)
        {
           
        }
        
        #endregion
        
        #endregion
    }
}
