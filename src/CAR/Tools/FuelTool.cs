using System;
using System.Collections;
using DG.Tweening;
using DalbeNix.Utility;
using UnityEngine;
#if DEBUG
using Debug = UnityEngine.Debug;
#endif

namespace CAR.Tools
{
    public partial class FuelTool : MonoBehaviour
    {
        [Header("Visual")]
        [Space]
        [SerializeField]
        private Transform _gunVisual;

        [SerializeField] private ParticleSystem _startFX;

        [SerializeField] private float _waterDisplayDuration;
        [SerializeField] private Ease _waterDisplayEaseStart;
        [SerializeField] private Ease _waterDisplayEaseEnd;

        [SerializeField]
        protected DalbeNix.AudioManager.AudioObject _audioObject;

        [SerializeField] private GameObject _joystick;
        [SerializeField] private Vector3 _localPositionWithWaterGun;

        public Transform VisualTransform => _gunVisual;
        public Transform FuelTransform => _gunVisual;
        public GameObject Gun => _gunVisual.gameObject;
        public GameObject Joystick => _joystick;
        public Vector3 LocalPositionWithWaterGun => _localPositionWithWaterGun;
        public Car LinkedCar { get; private set; }

        public float FuelDisplayDuration => _waterDisplayDuration;

        private Tweener _currentTweener;

        private bool _isTurningOn;

        public void SetActive(bool value, CarData.EFuelType gunType)
        {
            if (value)
            {
                if (!_isTurningOn)
                {
                    _isTurningOn = true;
                    _gunVisual.localScale = Vector3.zero;
                    _gunVisual.gameObject.SetActive(true);
                    RoutineHelper.StartCoroutine(TurnAnimation(true, null));
                }
            }
            else
            {
                if (!_isTurningOn)
                {
                    RoutineHelper.StartCoroutine(TurnAnimation(false, null));
                }
                else
                {
                    _gunVisual.localScale = Vector3.one;
                    _gunVisual.gameObject.SetActive(true);
                    _isTurningOn = false;
                    DisableTool();
                }
            }
        }

        public void SetLinkedCar(Car car)
        {
            LinkedCar = car;
        }

        public void DisableTool()
        {
            _gunVisual.gameObject.SetActive(false);
        }

        public void Fill(Vector3 localEulerRotation)
        {
            _gunVisual.localEulerAngles = localEulerRotation;
            _startFX.Play();
        }
        
        private IEnumerator TurnAnimation(bool value, Action callback = null)
        {
            yield return _gunVisual.DOScale(value ? Vector3.one : Vector3.zero, _waterDisplayDuration)
                .SetEase(value ? _waterDisplayEaseStart : _waterDisplayEaseEnd)
                .OnKill(() =>
                {
                    if (!value)
                        DisableTool();
                }).WaitForCompletion();

            if (callback != null)
                callback.Invoke();
            else
                _isTurningOn = false;
        }

        private void Awake()
        {
            _gunVisual.gameObject.SetActive(false);
        }
    }
}
