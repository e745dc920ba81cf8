/*
 * Shared base for character states that move the character and drive its animations. Awake gathers
 * the mover, character, animator and navigation agent from the same object. Subclasses write
 * either stick input or a target into the protected _direction field, and UpdateMovement hands
 * that value to the mover. Movement is switched on by StartMovement, which is tied to the game
 * manager's start-and-ongoing event for the component's lifetime. Interaction, car and lane hooks
 * are virtual with empty or immediate defaults, so states that do not use them need no overrides.
 */
using System;
using System.Collections;
using CAR.Tools;
using Cinemachine;
using DG.Tweening;
using DalbeNix.CharacterController.Scripts.Runtime;
using DalbeNix.PhysicMovement.SimpleMovement;
using UnityEngine;
using UnityEngine.AI;

namespace CAR.CharacterStates
{
    public class BaseState : CharacterStateBase, IUpdatable
    {
        [SerializeField] protected float _visualFollowSpeed = 8;
        [SerializeField] protected float _dropDuration = 0.4f;
        [SerializeField] protected float _grabDuration = 0.4f;
        /// <summary>
        /// Defaults to 0, so subclasses that split this delay into wait and move phases act
        /// instantly unless it is set in the inspector.
        /// </summary>
        [SerializeField] protected float _displayToolDelay = 0;
        [SerializeField] protected float _hideToolDelay = 0.4f;
        [SerializeField] protected float _rotateSpeed;
        [SerializeField] protected float _turnSpeedMultiplier = 1f;
        [SerializeField] protected Transform _followTransform;

        public float GrabDuration => _grabDuration;
        public float DropDuration => _dropDuration;
        public Vector2 Input => _input;
        public Vector3 VisualCharacterDirection => _visualCharacterDirection;
        public float DisplayToolDelay => _displayToolDelay;
        public float HideToolDelay => _hideToolDelay;
        public virtual Transform ToolTransform => null;
        public float TurnSpeedMultiplier => _turnSpeedMultiplier;

        /// <summary>
        /// The tool of the bench the character took.
        /// </summary>
        public MonoBehaviour Tool { get; set; }

        /// <summary>
        /// The character this state moves, and the car it works on.
        /// </summary>
        protected CharacterController MyCharacter => _character;
        protected Car LinkedCar => _car;
        
        /// <summary>
        /// Animator parameter hashes are computed once per type, so animator calls pass an int
        /// instead of hashing the name each time; IsSitting below is kept as a plain string.
        /// </summary>
        protected static readonly int Run = Animator.StringToHash("Run");
        protected static readonly int RunSpeed = Animator.StringToHash("RunSpeed");
        protected static readonly int SideWalkDirection = Animator.StringToHash("SideWalkDirection");
        protected static readonly int Grab = Animator.StringToHash("Grab");
        protected static readonly int Drop = Animator.StringToHash("Drop");
        protected static readonly int HoldUp = Animator.StringToHash("HoldUp");
        protected const string ANIMATOR_IS_SITTING_TO_WORKER_PARAMETER = "IsSitting";

        protected Transform _camera;
        protected MoverBase _mover;
        protected Vector2 _input;
        protected Vector3 _direction;
        protected CharacterController _character;
        protected Car _car;
        protected Vector3 _visualCharacterDirection;
        protected float _initialVisualFollowSpeed;
        protected MovementType _movementType;
        protected NavMeshAgent _navMeshAgent;
        protected Animator _animator;
        protected float currentRotateSpeed;
        
        [System.Serializable]
        public enum MovementType
        {
            ByDirection = 0,
            ByTarget = 1
        }
        

        
        /// <summary>
        /// Add a lane to close list
        /// </summary>
        /// <param name="lane"></param>
        protected virtual void AddLane(Lane lane)
        {
        }

        /// <summary>
        /// Remove a lane from close list
        /// </summary>
        /// <param name="lane"></param>
        protected virtual void RemoveLane(Lane lane)
        {
        }
        
        
        
      
        


        /// <summary>
        /// Makes this the character's state.
        /// </summary>
        public void Enter()
        {
            // Passes the concrete runtime type, so calling Enter on a subclass selects that
            // subclass's state, not BaseState.
            _character.SetState(GetType());
        }

        public virtual void EnterAutoInteraction(Action callback)
        {
            // The default finishes at once by calling back synchronously, and a null callback is
            // allowed; the pressed variant below likewise reports the pair (true, false)
            // immediately.
            callback?.Invoke();
        }

        public virtual void EnterPressedInteraction(bool withPerfectZone, Action<bool, bool> callback)
        {
            callback?.Invoke(true, false);
        }

        protected void StartMovement()
        {
            // Enabling the mover is the only movement switch in this class; nothing here disables
            // it again.
            _mover.enabled = true;
        }

        /// <summary>
        /// Moves along the direction, or towards the target, last given.
        /// </summary>
        protected void UpdateMovement(float dt)
        {
            // _direction holds either an input vector on the XZ plane or a target point, depending
            // on which subclass method last wrote it; the mover receives it unchanged, and dt is
            // not passed on.
            _mover.Move(_direction);
        }

        public virtual void OnCarAssigned(Car car)
        {
        }



        protected virtual void OnCarExit(Car car)
        {
        }

        protected override void Awake()
        {
            // The base setup runs before the lookups; passing true to GetComponentInChildren also
            // finds an Animator on an inactive child.
            base.Awake();
            _mover = GetComponent<MoverBase>();
            _character = GetComponent<CharacterController>();
            _animator = GetComponentInChildren<Animator>(true);
            _navMeshAgent = GetComponent<NavMeshAgent>();
        }

        protected virtual void Start()
        {
            // The event is static, so Start subscribes and OnDestroy removes the same handler;
            // without the removal, a destroyed state would still be called when the game starts.
            GameManager.OnStartAndOngoingStateEnter += StartMovement;
        }

        protected virtual void OnDestroy()
        {
            GameManager.OnStartAndOngoingStateEnter -= StartMovement;
        }


        IEnumerator WaitFrameToAttributeCar()
        {
            // Waiting for end of frame lets objects created this frame exist before
            // FindObjectOfType picks a Car.
            yield return new WaitForEndOfFrame();
            _car = FindObjectOfType<Car>();
        }


        /// <summary>
        /// Called every frame while in the state
        /// </summary>
        /// <param name="dt">Delta time, as it's called within FixedUpdate, this value is equal to Time.fixedDeltaTime</param>
        public virtual void UpdateState(float dt)
        {
          
        }

       

       
    }
}
