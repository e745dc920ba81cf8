using System.Collections.Generic;
using CAR.CharacterStates;
using DG.Tweening;
using DalbeNix.CharacterController.Scripts.Runtime;
using static DalbeNix.Vault.Vault;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using PaintIn3D;
using Lofelt.NiceVibrations;

namespace CAR
{
    /// <summary>
    /// Handles the logic of the character containing the tools that he can hold and a reference to it's SphereCollider
    /// that allows it to contact the portal and change lanes
    /// </summary>
    public class CharacterController : CharacterControllerBase
    {
        /// <summary>
        /// Speed of the character.
        /// </summary>
        public float _speed;

        /// <summary>
        /// Turning speed of the character.
        /// </summary>
        [SerializeField] private float _turnSpeed;

        /// <summary>
        /// The lane the character will be spawned on.
        /// </summary>
        [Space]
        [SerializeField] protected Lane _defaultLane;

        /// <summary>
        /// Boolean to make the character able to change lanes.
        /// </summary>
        [SerializeField] private bool _canChangeLane;

        /// <summary>
        /// The Painter component that is activated when the character holds the paint gun.
        /// </summary>
        [SerializeField] private P3dPaintSphere _painter;

        [Space]
        [SerializeField] private ECharacterType _characterType;
        [SerializeField] private float _acceleration = 10f;
        [SerializeField] protected Animator _mecanimAnimator;
        [SerializeField] protected GameObject _bonusMagnetVisual;
        [SerializeField] protected Account _account;
        [SerializeField] protected bool _isInteractibleWithCharacter = true;
        [SerializeField] protected bool _roundEventWhenGameIsEnding;

        protected bool _isLocked;
        protected bool _isSpeedBonusActive;
        protected bool _isInstanceInstalled;
        protected float _mecanimSpeed = 1f;
        protected Collider _exitingCollider;
        protected readonly int _mecanimForwardSpeedAnimatorID = Animator.StringToHash("ForwardSpeed");
        protected readonly int _miningMecanimTriggerID = Animator.StringToHash("Mining");
        protected DalbeNix.AudioManager.AudioManager _audioManager => DalbeNix.AudioManager.AudioManager.I;

        #region Unsaved variables

        //Stored in memory
        private Lane _currentLane;

        #endregion Unsaved variables

        #region Temp variables

        //Not saved at all
        private List<Lane> _triggeredLanes = new List<Lane>();

        private float _defaultSpeed;
        private float _currentSpeed;
        private float _currentSpeedRatio;

        //Tween stuff
        private Tweener _interactionUITween;

        #endregion Temp variables

        #region Stats Calculated

        #endregion Stats Calculated

        private NoToolState _noToolState;
        private SpongeState _spongeState;
        private WaterJetState _waterJetState;
        private FuelState _fuelState;
        private PaintGunState _paintGunState;
        private RepairState _repairState;

        private UnityEvent<Lane> _onLaneEnterEvent = new UnityEvent<Lane>();
        private UnityEvent<Lane> _onLaneExitEvent = new UnityEvent<Lane>();

        #region Getter

        /// <summary>
        /// Direction of the CharacterController.
        /// </summary>
        public override Vector3 Direction { get; protected set; }

        /// <summary>
        /// Velocity of the CharacterController.
        /// </summary>
        public override Vector3 Velocity { get; protected set; }

        /// <summary>
        /// Turning speed of the character.
        /// </summary>
        public float TurnSpeed => _turnSpeed;

        /// <summary>
        /// The active account of the player.
        /// </summary>
        public Account CurrentAccount { get; set; }

        /// <summary>
        /// The active State: the character's own state of the kind its bench names.
        /// </summary>
        public BaseState CurrentState => CurrentToolBench != null ? System.Array.Find(GetComponentsInChildren<BaseState>(true), state => state.GetType() == CurrentToolBench.CharacterState.GetType()) : _noToolState;

        /// <summary>
        /// Mirrors CurrentState: without a previous bench this falls back to the no-tool state, and
        /// a bench whose CharacterState is not a BaseState yields null.
        /// </summary>
        public BaseState PreviousState => PreviousToolBench != null ? PreviousToolBench.CharacterState as BaseState : _noToolState;

        /// <summary>
        /// The state of the character when no tool is being used.
        /// </summary>
        public NoToolState NoToolState => _noToolState;

        /// <summary>
        /// The state of the character when it holds the sponge.
        /// </summary>
        public SpongeState SpongeState => _spongeState;

        /// <summary>
        /// The state of the character when it holds the water jet.
        /// </summary>
        public WaterJetState WaterJetState => _waterJetState;

        /// <summary>
        /// The state of the character when it holds the fuel tank.
        /// </summary>
        public FuelState FuelState => _fuelState;

        /// <summary>
        /// The state of the character when it holds the paint gun.
        /// </summary>
        public PaintGunState PaintGunState => _paintGunState;

        /// <summary>
        /// The state of the character when it holds the tool to change a car part.
        /// </summary>
        public RepairState RepairState => _repairState;

        /// <summary>
        /// The current lane the character is on.
        /// </summary>
        public Lane CurrentLane => _currentLane;

        /// <summary>
        /// The STool Bench the character was holding before selecting the current.
        /// </summary>
        public Tools.ToolBench PreviousToolBench { get; private set; }

        /// <summary>
        /// The current STool Bench used by the character.
        /// </summary>
        public Tools.ToolBench CurrentToolBench { get; private set; }

        /// <summary>
        /// The default speed of the character without any modification.
        /// </summary>
        public float DefaultSpeed => _defaultSpeed;

        /// <summary>
        /// The current speed of the character with all the modification applied.
        /// </summary>
        public float Speed { get => _currentSpeed; set => _currentSpeed = value; }

        /// <summary>
        /// Value between 0 and 1 based on the _defaultSpeed and the actual _currentSpeed.
        /// </summary>
        public float SpeedRatio { get => _currentSpeedRatio; set => _currentSpeedRatio = value; }

        /// <summary>
        /// The painter component that is activated when the character holds the paint gun.
        /// </summary>
        public P3dPaintSphere Painter => _painter;

        /// <summary>
        /// The player character of the scene.
        /// </summary>
        public static CharacterController I => FindObjectOfType<PlayerController>();

        public ECharacterType CharacterType => _characterType;
        public CharacterMovementStateIdx CurrentMovementState { get; private set; }
        public Animator SkinAnimator => _mecanimAnimator;
        public Transform VisualTransform => _mecanimAnimator != null ? _mecanimAnimator.transform : transform;
        public NavMeshAgent NavMesh => GetComponent<NavMeshAgent>();
        public bool IsUsingNavMesh => NavMesh != null;
        public float Acceleration => _acceleration;
        public float TargetSpeed => Speed;
        public bool CanMove => !_isLocked;
        public bool IsInteracting { get; set; }
        public bool IsSitting { get; set; }
        public bool LockAnimationMovement { get; set; }
        public bool IsControlledByCar { get; private set; }
        public CarSpec CurrentCar { get; set; }
        public EToolType ToolType => CurrentToolBench != null ? CurrentToolBench.ToolType : EToolType.NoTool;
        public bool HasATool => CurrentToolBench != null;
        public bool IsCarryingGeneric => HasATool && ToolType != EToolType.CarPart;
        public CharacterAnimator CharacterAnimator => GetComponentInChildren<CharacterAnimator>();
        public Rigidbody Rigidbody => GetRigidbody();
        public Transform CachedTransform => transform;
        /// <summary>
        /// The character holds its movement settings (Acceleration, TargetSpeed) itself.
        /// </summary>
        public CharacterController PlayerController => this;
        /// <summary>
        /// The character hands itself its tools.
        /// </summary>
        public CharacterController ToolGiver => this;

        #endregion Getter

        #region Setter

        public event System.Action<Tools.ToolBench> OnStopTool;

        #endregion Setter

        #region IEnum

        public enum EToolType
        {
            NoTool = 0,
            Sponge = 1,
            WaterJet = 2,
            Fuel = 3,
            PaintGunWithColor = 4,
            PaintGunWithoutColor = 5,
            CarPart = 6,
        }

        #endregion IEnum

        #region Public methods

        public Rigidbody GetRigidbody() => GetComponent<Rigidbody>();

        public bool IsTurning() => Direction != Vector3.zero && Vector3.Angle(transform.forward, Direction) > 1f;

        public void SetVisualRotation(Vector3 forward) => VisualTransform.forward = forward;

        public bool SetDestination(Vector3 target) => NavMesh.SetDestination(target);

        public void TakeWaterGun() => GetComponentInChildren<Tools.WaterJetTool>(true).SetActive(true);

        public void ReleaseWaterGun() => GetComponentInChildren<Tools.WaterJetTool>(true).SetActive(false);

        public Car GetCarInRange() => _currentLane != null ? _currentLane.CurrentCar : null;

        public Vector3 GetLastToolPosition() => PreviousToolBench != null ? PreviousToolBench.transform.position : transform.position;

        public void SetCurrentMovementState(CharacterMovementStateIdx movementState, bool stopMovement)
        {
            CurrentMovementState = movementState;
            if (stopMovement)
                Velocity = Vector3.zero;
        }

        /// <summary>
        /// The car drives the character from the given distance along its road.
        /// </summary>
        public void SetControlledByCar(float distance) => IsControlledByCar = true;

        public void End(float delay, float distance, ECharacterState state) => IsControlledByCar = false;

        /// <summary>
        /// A bench offers its tool: the character takes it (the player once its gauge has filled).
        /// </summary>
        public virtual void OnNewToolInteraction(Tools.ToolBench toolBench) => SwitchTool(toolBench);

        /// <summary>
        /// The bench withdraws its offer: the interaction stops and its tool, if held, goes back.
        /// </summary>
        public void OnToolInteractionCanceled(Tools.ToolBench toolBench)
        {
            StopAutoInteractionBench();
            if (CurrentToolBench == toolBench)
                OnCarFinished();
        }

        /// <summary>
        /// Gives back the tool in use, then tells OnStopTool's listeners which it was.
        /// </summary>
        public void OnCarFinished()
        {
            Tools.ToolBench toolBench = CurrentToolBench;
            CurrentToolBench?.StopUsingTool();
            NoTool();
            OnStopTool?.Invoke(toolBench);
        }

        protected void SetActiveBonusMagnetVisual(bool isAcquired)
        {
            if (_bonusMagnetVisual != null)
                _bonusMagnetVisual.SetActive(isAcquired);
        }

        protected void SetActiveFillAmount(bool value)
        {
            InteractionUI interactionUI = GetComponentInChildren<InteractionUI>(true);
            if (interactionUI != null)
                interactionUI.SetActive(value);
        }

        public void AddOnEnterLaneListener(UnityAction<Lane> callback)
        {
            _onLaneEnterEvent.AddListener(callback);
        }

        public void AddOnExitLaneListener(UnityAction<Lane> callback)
        {
            _onLaneExitEvent.AddListener(callback);
        }

        public void RemoveOnLaneEnterListener(UnityAction<Lane> callback)
        {
            _onLaneEnterEvent.RemoveListener(callback);
        }

        public void RemoveOnLaneExitListener(UnityAction<Lane> callback)
        {
            _onLaneExitEvent.RemoveListener(callback);
        }

        /// <summary>
        /// Starts the auto interaction of the current tool and send the result of this interaction to the callback.
        /// </summary>
        /// <param name="isInteractible"></param>
        /// <param name="delay"></param>
        /// <param name="callback"></param>
        public virtual void StartAutoInteraction(bool isInteractible, System.Action callback = null, float delay = -1f)
        {
            if (isInteractible)
            {
                CurrentState.EnterAutoInteraction(callback);
            }
            else
            {
                Tools.Timer.StartTimer(delay, () =>
                {
                    CurrentState.EnterAutoInteraction(callback);
                });
            }
        }

        /// <summary>
        /// Starts the pressed interaction of the current tool and send the result of this interaction to the callback.
        /// </summary>
        /// <param name="callback"></param>
        public virtual void StartPressedInteraction(bool withPerfectZone, System.Action<bool, bool> callback)
        {
            CurrentState.EnterPressedInteraction(withPerfectZone, callback);
        }

        /// <summary>
        /// Stops the auto interaction of the tool of the character.
        /// </summary>
        public virtual void StopAutoInteractionBench()
        {
        }

        public virtual void StopPerfectZoneInteraction()
        {

        }

        /// <summary>
        /// Changes to current state to idling state and set the current tool bench to null.
        /// </summary>
        protected virtual void NoTool(bool stopMovement = false)
        {
            CurrentToolBench = null;
            // Movement is only stopped when asked and the game is in progress; otherwise the
            // character idles but keeps its movement.
            SetCurrentMovementState(CharacterMovementStateIdx.Idling, stopMovement && GameManager.Instance.CurrentGameState == GameState.InGame);

            // Holding no tool always turns the painter off, so paint never continues after the
            // paint gun is dropped.
            _painter.enabled = false;
            CurrentState.Enter();
        }

        public void LinkFuelTank(Car car)
        {
            _fuelState.LinkToFuelTank(car);
        }

        /// <summary>
        /// Switches the tool with the new one if this one is in the ToolBench.
        /// </summary>
        /// <param name="toolBench">The ToolBench containing the tool</param>
        public void SwitchTool(Tools.ToolBench toolBench)
        {
            //On stop the tool in use
            CurrentToolBench?.StopUsingTool();

            // The old bench becomes PreviousToolBench before the new one is assigned, so
            // PreviousState and CurrentState differ here. CurrentState is read from
            // CurrentToolBench, so the tool must be set after this assignment.
            PreviousToolBench = CurrentToolBench;
            CurrentToolBench = toolBench;
            // A null toolBench throws here, after the previous tool was already stopped and
            // PreviousToolBench overwritten.
            CurrentState.Tool = toolBench.ToolData;

            // The bench starts before the state enters, so Enter sees a bench already in use and
            // its tool data already set.
            CurrentToolBench.StartUsingTool(this);
            CurrentState.Enter();
        }

        /// <summary>
        /// Switches the carpart with the new one if this one is in the ToolBench.
        /// </summary>
        /// <param name="part">The car part whose ToolBench holds the part tool</param>
        public void SwitchCarPart(Tools.CarPart part)
        {
            //On stop the CarPart in use
            CurrentToolBench?.StopUsingTool();

            PreviousToolBench = CurrentToolBench;
            // Same order as SwitchTool, but the bench comes from the part; a part without a
            // ToolBench throws on the next line.
            CurrentToolBench = part.ToolBench;
            CurrentState.Tool = CurrentToolBench.ToolData;

            CurrentToolBench.StartUsingTool(this);
            CurrentState.Enter();
        }

        public void SetFuelType(CarData.EFuelType fuelType)
        {
            _fuelState.FuelType = fuelType;
        }

        #endregion Public methods

        #region Monobehaviour Methods

        protected virtual void Awake()
        {
            // The states are components of the character, registered by its state manager.
            _noToolState = GetComponentInChildren<NoToolState>(true);
            _spongeState = GetComponentInChildren<SpongeState>(true);
            _waterJetState = GetComponentInChildren<WaterJetState>(true);
            _fuelState = GetComponentInChildren<FuelState>(true);
            _paintGunState = GetComponentInChildren<PaintGunState>(true);
            _repairState = GetComponentInChildren<RepairState>(true);

            // The inspector speed is captured once as the reference for DefaultSpeed; later
            // changes to Speed leave it untouched, and the ratio starts at 1 (full speed).
            _defaultSpeed = _speed;
            _currentSpeed = _speed;
            _currentSpeedRatio = 1f;
            _isInstanceInstalled = true;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Start()
        {
            // Lane reset and the finish stand hookup wait for the end of the frame, while
            // CurrentState.Enter below runs immediately, so the no-tool state enters before the
            // lane is set.
            StartCoroutine(Util.ExecuteOnEndOfFrame(() =>
            {
                _triggeredLanes.Clear();
                _currentLane = _defaultLane;

                if (GameManager.Instance.CurrentLevel.TryGetComponent(out FinishStand finishStand))
                {
                    // The handler is added on every Start and never removed, so a second Start on
                    // the same level adds a second subscription.
                    finishStand.OnStandStopChanged += () =>
                    {
                        NoTool();

                        PreviousToolBench = null;
                        // NoTool already clears CurrentToolBench; PreviousToolBench is also
                        // cleared so PreviousState falls back to the no-tool state.
                        CurrentToolBench = null;
                    };
                }
            }));

            CurrentState.Enter();
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent(out Lane lane))
            {
                if (_canChangeLane)
                {
                    // A lane already in the list is ignored, so staying inside one portal's
                    // trigger never fires the enter event twice.
                    if (_triggeredLanes.Contains(lane))
                    {
                        return;
                    }

                    //Gérer les pb de portails bleus et oranges en mm temps
                    if (lane == _currentLane)
                    {
                        // Coming back to the current lane clears the pending portals, so the next
                        // different lane counts as a new lane change.
                        if (_triggeredLanes.Count > 0)
                        {
                            _triggeredLanes.Clear();
                        }
                    }
                    else
                    {
                        // Only the first portal touched while the list is empty changes the lane
                        // and fires the enter event; overlapping portals do not.
                        if (_triggeredLanes.Count < 1)
                        {
                            _onLaneEnterEvent?.Invoke(lane);
                            _triggeredLanes.Add(lane);

                            _currentLane = lane;
                        }
                        else
                        {
                            // An overlapping portal of another colour is only recorded, blocking
                            // further changes until every recorded portal is left.
                            if (lane.Color != _triggeredLanes[0].Color)
                            {
                                _triggeredLanes.Add(lane);
                            }
                        }
                    }
                }
            }
        }

        private void OnTriggerStay(Collider other)
        {
        }

        protected virtual void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out Lane lane))
            {
                // Near the end of the game, leaving any lane trigger switches the character back
                // to Driving without stopping it.
                if (_roundEventWhenGameIsEnding && GameManager.Instance.GameIsEnded)
                {
                    SetCurrentMovementState(CharacterMovementStateIdx.Driving, false);
                }

                if (_canChangeLane)
                {
                    if (_triggeredLanes.Contains(lane))
                    {
                        // Removing the portal on exit lets the same lane trigger a change again
                        // once every overlapping portal has been left.
                        _triggeredLanes.Remove(lane);
                    }
                }
                // The exit event passes the current lane, not the trigger just left, so after a
                // change listeners get the new lane.
                _onLaneExitEvent?.Invoke(CurrentLane);
            }
        }

        #endregion Monobehaviour Methods
    }
}
