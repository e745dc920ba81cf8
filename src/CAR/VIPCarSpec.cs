/*
 * Runs a VIP car visit. Parking lowers the window with a tween, shows a hand and turns on a
 * dedicated virtual camera. A coroutine then waits a delay, marks the spec done and raises
 * VipCarGoneAway. If the player enters the trigger while the window is down, it is paid the
 * configured currency amount once. Exiting raises the window back to its stored start position,
 * hides the hand and camera, and invokes OnLeftLane.
 */
using System;
using System.Collections;
using Cinemachine;
using DG.Tweening;
using Ketchapp.Mayo.Dependencies;
using UnityEngine;

namespace CAR
{
    public class VIPCarSpec : CarSpec
    {
        [SerializeField]
        private GameObject _handVisual;

        [SerializeField]
        private TriggerEvent _trigger;

        [Space]
        [SerializeField]
        private int _amount;

        [SerializeField]
        protected DalbeNix.Vault.Currency _currencyType;

        [SerializeField]
        private CinemachineVirtualCamera _vCamera;

        private PlayerController _player;

        [SerializeField]
        private Transform _window;

        [SerializeField]
        private float _exitDelay;

        [SerializeField]
        private float _exitDelayFirstTime;

        /// <summary>
        /// Captured once in Init; both the lowering target and the return tween are based on it.
        /// </summary>
        private Vector3 _windowStartPosition;

        private bool _windowDown;

        private float _startTimeDisplay;

        public Action OnLeftLane;

        public event Action<VIPCarSpec, Car> VipCarGoneAway;

        /// <summary>
        /// Limits the visit to a single payment.
        /// </summary>
        private bool _alreadyGaveTip;

        private const float WINDOW_DURATION = 0.5f;

        private const string FIRST_TIME = "VIPCarSpecFirstTime";

        public VIPCarSpec() { }

        public override void Init(Car car)
        {
            base.Init(car);
            _windowStartPosition = _window.localPosition;
            _trigger.OnTriggerEnterEvent += OnTriggerEnterEvent;
        }

        /// <summary>
        /// The VIP lowers its window, holds out its hand for the player and goes away after its
        /// delay (the longer first-time delay on a profile's first VIP).
        /// </summary>
        protected override void OnCarParked(Lane lane)
        {
            _isUsed = true;
            _handVisual.SetActive(true);
            _vCamera.gameObject.SetActive(true);
            // The window drops by its own local Y scale over 0.5 s; for example, start y 1.2 with
            // scale 0.8 ends at 0.4.
            _window.DOLocalMoveY(_windowStartPosition.y - _window.localScale.y, WINDOW_DURATION);
            _windowDown = true;

            // The flag defaults to true and is read before it is cleared, so only the first
            // parking on a profile gets the first-time delay.
            bool firstTime = Dependencies.Get<PlayerManager>().GetBool(FIRST_TIME, true);
            Dependencies.Get<PlayerManager>().SetBool(FIRST_TIME, false);
            StartCoroutine(GoneAwayRoutine(firstTime ? _exitDelayFirstTime : _exitDelay));
        }

        private IEnumerator GoneAwayRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Set when the delay ends, whether or not the tip was taken.
            _isDone = true;
            VipCarGoneAway?.Invoke(this, Car);
        }

        /// <summary>
        /// The player reaching the window while it is down takes the tip, once.
        /// </summary>
        private void OnTriggerEnterEvent(Collider other, TriggerEvent trigger)
        {
            _player = other.GetComponentInParent<PlayerController>();
            // Tips are paid only while the window is down; parking sets that state and exit clears
            // it.
            if (_player == null || !_windowDown || _alreadyGaveTip)
                return;

            _alreadyGaveTip = true;
            _handVisual.SetActive(false);
            // Pays _amount of _currencyType and passes the window's world position to the gain.
            _player.Account().Gain(_currencyType, _amount, _window.position);
        }

        protected override void OnCarExit()
        {
            _handVisual.SetActive(false);
            _vCamera.gameObject.SetActive(false);
            // Moves back to the full stored start position, not just its Y.
            _window.DOLocalMove(_windowStartPosition, WINDOW_DURATION);
            _windowDown = false;
            OnLeftLane?.Invoke();
        }
    }
}
