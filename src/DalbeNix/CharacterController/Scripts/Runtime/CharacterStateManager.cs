/*
 * Runs a queue-driven state machine over the CharacterStateBase components under this GameObject.
 * Awake maps each state by its class-name hash and hands it the child CharacterAnimator. Start
 * replaces the serialized starting state with its mapped instance. Each Update applies at most one
 * queued transition, then lets the current state check its exits and update if it implements
 * IUpdatable.
 */
using System.Collections.Generic;
using DalbeNix.PhysicMovement.SimpleMovement;
using UnityEngine;
using UnityEngine.Events;

namespace DalbeNix.CharacterController.Scripts.Runtime
{
   [DefaultExecutionOrder(-1000)]
   public class CharacterStateManager : MonoBehaviour
   {
      [SerializeField] private CharacterStateBase currentState;  
      [SerializeField, Space] private UnityEvent<CharacterStateBase, CharacterStateBase> onStateChange;
      
      private CharacterAnimator _characterAnimator;
      private CharacterControllerBase _characterController;
      private Queue<CharacterStateBase> _transitionsQueue;
      private Dictionary<int, CharacterStateBase> _states;
      private CharacterStateBase _previousState;

      private Vector2 _input;
      private bool _isInput;

      private Vector3 _target;
      private bool _isTarget;

      public UnityEvent<CharacterStateBase, CharacterStateBase> OnStateChange => onStateChange;

      /// <summary>
      /// A swap needs the state to be flagged to override and to have a controller assigned.
      /// </summary>
      private bool CanCurrentStateOverrideAnimator => currentState.OverrideAnimator && null != currentState.RuntimeAnimatorController;
      public CharacterStateBase CurrentState => currentState;
      public CharacterStateBase PreviousState => _previousState;
      public bool IsMoving => _isInput;

      private void Awake()
      {
         _characterAnimator = GetComponentInChildren<CharacterAnimator>();
         _characterController = GetComponentInParent<CharacterControllerBase>();
         _transitionsQueue = new Queue<CharacterStateBase>();
                  
         InitStates();
      }

      private void Start()
      {
         _characterController = GetComponentInParent<CharacterControllerBase>();

         _previousState = currentState;
         // Looks up the instance with the same class-name hash, and keeps the serialized reference
         // as the previous state.
         currentState = _states[_previousState.StateNameHash];
      }

      private void Update()
      {
         // Transitions run first, so the exit check and update below act on the newly entered
         // state.
         CheckTransitions();
         
         currentState.CheckExitTransition();
         (currentState as IUpdatable)?.UpdateState(Time.deltaTime);
      }

      private void InitStates()
      {
         _states = new Dictionary<int, CharacterStateBase>();
         var states = new List<CharacterStateBase>();
         GetComponentsInChildren(states);
         
         states.ForEach(state =>
         {
            // Dictionary.Add throws if two child states share a class name, because the key is the
            // hash of that name.
            _states.Add(state.StateNameHash, state);
            state.CharacterAnimator = _characterAnimator;
         });
      }

      public void EnqueueTransition(System.Type transitionType)
      {
         // A type with no registered state is ignored and nothing is queued.
         _states.TryGetValue(Animator.StringToHash(transitionType.Name), out var transition);

         if (null != transition)
            _transitionsQueue.Enqueue(transition);
      }

      /// <summary>
      /// Queues the state of type T; immediate applies the next queued transition at once.
      /// </summary>
      public void SetState<T>(bool immediate) where T : CharacterStateBase
      {
         EnqueueTransition(typeof(T));
         if (immediate)
            CheckTransitions();
      }

      private bool CheckTransitions()
      {
         if (null == currentState || _transitionsQueue.Count < 1)
            return false;

         var fromState = currentState;
         var toState = _transitionsQueue.Dequeue();

         // The rejected state has already been dequeued, so it is dropped rather than retried.
         if (!toState.CheckEnterTransition(fromState))
            return false;
         
         _previousState = fromState;
         currentState = toState;
         // Listeners receive the new state first, and they are notified before the old state's
         // ExitState runs.
         OnStateChange?.Invoke(currentState, _previousState);
         fromState.ExitState(Time.deltaTime, currentState);

         // Example: going from a state using controller A to an overriding state with controller B
         // swaps to B. If the new state also uses A, nothing is reloaded.
         var overrideAnimator = CanCurrentStateOverrideAnimator && toState.RuntimeAnimatorController != fromState.RuntimeAnimatorController;
         if (overrideAnimator)
            _characterAnimator.OverrideAnimatorController(currentState.RuntimeAnimatorController);

         toState.EnterState(Time.deltaTime, fromState);

         return true;
      }

      public void UpdateInput(Vector2 input)
      {
         _input = input;
         // IsMoving reads this flag, so any nonzero input counts as movement.
         _isInput = input != Vector2.zero;
      }

      public void UpdateTarget(Vector3 target)
      {
         _target = target;
         _isTarget = target != Vector3.zero;
      }
   }
}
