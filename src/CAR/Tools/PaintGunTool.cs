using UnityEngine;

#if DEBUG
using Debug = UnityEngine.Debug;
#endif

namespace CAR.Tools
{
    public class PaintGunTool : MonoBehaviour
    {
        [Header("Visual")]
        [Space]
        [SerializeField]
        private PaintGunInfo _emptyGun;

        [SerializeField] private PaintGunInfo _blueGun;

        [SerializeField] private PaintGunInfo _redGun;

        [SerializeField] private PaintGunInfo _yellowGun;

        [SerializeField] private PaintGunInfo _greenGun;

        [SerializeField]
        protected DalbeNix.AudioManager.AudioObject _audioObject;

        [SerializeField]
        private Transform _followTransform;

        /// <summary>
        /// The point the gun follows while it paints a car.
        /// </summary>
        public Transform FollowTransform => _followTransform;

        /// <summary>
        /// Back in hand for another try: the spray stops.
        /// </summary>
        public void OnStart()
        {
            SetActivePaintFX(false);
        }

        /// <summary>
        /// Close to the car: the spray starts.
        /// </summary>
        public void OnClose()
        {
            SetActivePaintFX(true);
        }

        /// <summary>
        /// 0 puts the empty gun back; any other state shows the gun of its colour.
        /// </summary>
        public void SetState(int state)
        {
            SetActive(state != 0);
        }

        public CarData.EPaintType Color { get; private set; }

        private bool _isActive = false;
        private PaintGunInfo _currentPaintGunInfo;

        [System.Serializable]
        public struct PaintGunInfo
        {
            public GameObject gameObject;
            public ParticleSystem fx;
        }

        public void SetActive(bool value)
        {
#if DEBUG
            if (_emptyGun.gameObject == null)
                Debug.LogError($"{nameof(_emptyGun.gameObject)} is null", this);
            if (_blueGun.gameObject == null)
                Debug.LogError($"{nameof(_blueGun.gameObject)} is null", this);
            if (_redGun.gameObject == null)
                Debug.LogError($"{nameof(_redGun.gameObject)} is null", this);
            if (_yellowGun.gameObject == null)
                Debug.LogError($"{nameof(_yellowGun.gameObject)} is null", this);
            if (_greenGun.gameObject == null)
                Debug.LogError($"{nameof(_greenGun.gameObject)} is null", this);
#endif
            _isActive = value;
            if (value)
            {
                _emptyGun.gameObject.SetActive(false);
                if (_currentPaintGunInfo.gameObject != null)
                    _currentPaintGunInfo.gameObject.SetActive(value);
            }
            else
            {
                _isActive = false;
                _emptyGun.gameObject.SetActive(true);
                if (_currentPaintGunInfo.gameObject != null)
                    _currentPaintGunInfo.gameObject.SetActive(false);
            }
        }

        public void SetColor(CarData.EPaintType gunType)
        {
            if (_isActive == false)
                SetActive(true);

            switch (gunType)
            {
                case CarData.EPaintType.Blue:
                    _emptyGun.gameObject.SetActive(false);
                    _greenGun.gameObject.SetActive(false);
                    _redGun.gameObject.SetActive(false);
                    _yellowGun.gameObject.SetActive(false);
                    _blueGun.gameObject.SetActive(true);

                    _currentPaintGunInfo = _blueGun;
                    break;
                case CarData.EPaintType.Red:
                    _emptyGun.gameObject.SetActive(false);
                    _greenGun.gameObject.SetActive(false);
                    _blueGun.gameObject.SetActive(false);
                    _yellowGun.gameObject.SetActive(false);
                    _redGun.gameObject.SetActive(true);

                    _currentPaintGunInfo = _redGun;
                    break;
                case CarData.EPaintType.Yellow:
                    _emptyGun.gameObject.SetActive(false);
                    _greenGun.gameObject.SetActive(false);
                    _blueGun.gameObject.SetActive(false);
                    _redGun.gameObject.SetActive(false);
                    _yellowGun.gameObject.SetActive(true);

                    _currentPaintGunInfo = _yellowGun;
                    break;
                case CarData.EPaintType.Green:
                    _emptyGun.gameObject.SetActive(false);
                    _blueGun.gameObject.SetActive(false);
                    _redGun.gameObject.SetActive(false);
                    _yellowGun.gameObject.SetActive(false);
                    _greenGun.gameObject.SetActive(true);

                    _currentPaintGunInfo = _greenGun;
                    break;
                default:
#if DEBUG
                    Debug.LogWarning($"Type not regonize {gunType}", this);
#endif
                    break;
            }

            Color = gunType;
            SetActivePaintFX(_isActive);
        }

        public void SetActivePaintFX(bool value)
        {
            if (_currentPaintGunInfo.fx != null)
            {
                if (value)
                    _currentPaintGunInfo.fx.Play();
                else
                    _currentPaintGunInfo.fx.Stop();
            }
        }

        private void Awake()
        {
            _emptyGun.gameObject.SetActive(true);
            _blueGun.gameObject.SetActive(false);
            _redGun.gameObject.SetActive(false);
            _yellowGun.gameObject.SetActive(false);
            _greenGun.gameObject.SetActive(false);
        }
    }
}
