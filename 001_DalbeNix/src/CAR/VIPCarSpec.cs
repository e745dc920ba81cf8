using System;
using Cinemachine;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// VIP customer car with its own virtual camera, a movable window and a currency tip.
    /// </summary>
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

        /// <summary>
        /// Separate delay used the first time, instead of _exitDelay.
        /// </summary>
        [SerializeField]
        private float _exitDelayFirstTime;

        /// <summary>
        /// Window position saved so it can be returned after being lowered.
        /// </summary>
        private Vector3 _windowStartPosition;

        private bool _windowDown;

        private float _startTimeDisplay;

        public Action OnLeftLane;

        public event Action<VIPCarSpec, Car> VipCarGoneAway;

        /// <summary>
        /// Guards against paying the tip more than once.
        /// </summary>
        private bool _alreadyGaveTip;

        public VIPCarSpec() { }

        protected override void OnCarParked(Lane lane) { }

        protected override void OnCarExit() { }
    }
}
