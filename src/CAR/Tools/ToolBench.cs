/*
 * Base for a bench whose tool the main character can pick up and use on an assigned car. Unity
 * trigger callbacks track whether the main character is inside the trigger and, once the bench is
 * interactible, offer or withdraw it through the character's tool-interaction calls plus the
 * available/unavailable hooks. StartUsingTool and StopUsingTool bind and release the using
 * character around the start/stop hooks and the usage events. A car arrives through OnCarAssigned,
 * and OnCarUpdated reports completion to the user and re-evaluates the offer. Subclasses supply
 * the usability checks and override the virtual hooks.
 */
using static Lofelt.NiceVibrations.HapticPatterns;
using System;
using System.Collections;
using System.Collections.Generic;
using DalbeNix.CharacterController.Scripts.Runtime;
using UnityEngine;

namespace CAR.Tools
{
    public abstract class ToolBench : MonoBehaviour
    {
        [SerializeField] protected BoxCollider _trigger;
        [SerializeField] protected DalbeNix.AudioManager.AudioObject _audioObject;
        [SerializeField] protected PresetType _vibrationType;

        [SerializeField] protected Transform _interactionTarget;
        [SerializeField] private CharacterStateBase _characterState;
        [SerializeField] private MonoBehaviour _toolData;
        [SerializeField] protected GameObject[] _highlights;
        [SerializeField] protected bool _shouldShowToolOnCharacter;
        [SerializeField] private ToolBench _leftAssistSlot;
        [SerializeField] private ToolBench _rightAssistSlot;
        [field : SerializeField] public CharacterController.EToolType ToolType { get; protected set; }
        /// <summary>
        /// Captured in Awake from this bench's own local position and world rotation.
        /// </summary>
        protected Vector3 _visualToolInitialLocalPosition;
        protected Quaternion _visualToolInitialRotation;

        protected CharacterController _character;
        /// <summary>
        /// Becomes true on trigger entry when the main character holds no tool and stays true on
        /// exit; only a finished car clears it. The offers made in the trigger callbacks and in
        /// OnCarUpdated depend on it.
        /// </summary>
        protected bool IsInteractible { get; set; }
        protected bool IsTriggering { get; private set; }
        public Car Car { get; private set; }
        public Lane Lane { get; set; }
        public CharacterController Character => _character;
        public Transform InteractionTarget => _interactionTarget;
        public string ToolName => this.name;
        public virtual Transform CarTarget => null;
        /// <summary>
        /// The character's state while it uses this bench's tool.
        /// </summary>
        public CharacterStateBase CharacterState => _characterState;
        public MonoBehaviour ToolData => _toolData;
        public Vector3 CharacterTarget => _interactionTarget.position;
        /// <summary>
        /// True from OnCarAssigned until RemoveCharacter clears the car.
        /// </summary>
        public bool IsCarMiniGamePlaying => Car != null;
        public ToolBench LeftAssistSlot => _leftAssistSlot;
        public ToolBench RightAssistSlot => _rightAssistSlot;
        public CarPartBench AssistToolBench { get; set; }
        public CarData.ERepairType LastInteractingTool { get; protected set; }
        /// <summary>
        /// Searches the children on every read; nothing is cached.
        /// </summary>
        protected Renderer Render => GetComponentInChildren<Renderer>();

        /// <summary>
        /// Raised with true when a character starts using the bench, false when it stops.
        /// </summary>
        public event Action<bool> OnStartUseToolBench;

        public event Action<CharacterController> InteractEvent;
        
        public abstract bool IsUsable();

        protected virtual bool CheckIfIsInteractible(CharacterController characterTrigger) => false;

        /// <summary>
        /// The base version refuses every character; overriding benches decide per character.
        /// </summary>
        public virtual bool IsUsable(CharacterController character) => false;

        public virtual void OnCarAssigned(Car car)
        {
            Car = car;
        }

        /// <summary>
        /// The character is stored before the start hook runs, so overrides and InteractEvent
        /// handlers can read Character; the usage event fires with true before InteractEvent.
        /// </summary>
        public void StartUsingTool(CharacterController character)
        {
            _character = character;
            OnCharacterStartTool();
            OnStartUseToolBench?.Invoke(true);
            InteractEvent?.Invoke(character);
        }

        /// <summary>
        /// The stop hook gets null as the previous bench, and _character is cleared only after the
        /// hook and the false usage event, so both still see the departing character.
        /// </summary>
        public void StopUsingTool()
        {
            OnCharacterStopTool(null);
            OnStartUseToolBench?.Invoke(false);
            _character = null;
        }

        public void SetHighlights(bool value)
        {
            foreach (GameObject highlight in _highlights)
                highlight.SetActive(value);
        }

        public void SetTriggerVisibility(bool visible) => _trigger.enabled = visible;

        /// <summary>
        /// Disabling the trigger collider stops further enter and exit callbacks for this bench.
        /// </summary>
        public void LeaveUsableSlot() => SetTriggerVisibility(false);

        public virtual void ApplyParts(List<CarPart> parts)
        {
        }

        protected virtual IEnumerator OnCharacterTakeTool()
        {
            yield break;
        }

        protected virtual void OnCharacterReturnTool(bool withToolBenchTrigger) { }

        public virtual Vector3 GetCarPosition() => Vector3.zero;

        public void OnCarUpdated(bool isFinished)
        {

            if (Character != null)
            {
                // Finishing a car while it is in use tells the character and drops
                // interactibility, so the offer check below is skipped for this call.
                if (isFinished && Character != null)
                {
                    Character.OnCarFinished();
                    IsInteractible = false;
                }
            }

            // Offer or withdraw the bench only while interactible and the main character's tool
            // state matches; range is judged by the bench's trigger.
            if (IsInteractible && !IsCharacterToolStateDifferent(Game.Instance.MainCharacter))
            {
                // IsTriggering only changes for the main character, so it says whether that
                // character is currently inside.
                if (IsTriggering)
                {
                    Game.Instance.MainCharacter.OnNewToolInteraction(this);
                    OnCharacterToolAvailable();
                }
                else
                {
                    Game.Instance.MainCharacter.OnToolInteractionCanceled(this);
                    OnCharacterToolUnavailable();
                }
            }
        }

        protected virtual void OnCharacterToolAvailable() { }
        protected virtual void OnCharacterToolUnavailable() { }

        protected virtual void OnCharacterTriggerEnter()
        {
            // A character already holding a tool cannot make the bench interactible.
            if (!Game.Instance.MainCharacter.HasATool)
                IsInteractible = true;
        }
        protected virtual bool IsCharacterToolStateDifferent(CharacterController character) => false;
        protected virtual void OnCharacterStartTool() { }
        protected virtual void OnCharacterStopTool(ToolBench lastToolBench) { }

        /// <summary>
        /// Unlike StopUsingTool, this runs no hook and raises no event.
        /// </summary>
        protected void RemoveCharacter()
        {
            Car = null;
            _character = null;
        }

        protected virtual void Awake()
        {
            IsInteractible = false;
            _visualToolInitialLocalPosition = transform.localPosition;
            _visualToolInitialRotation = transform.rotation;
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            // Looking up the parent lets any child collider of the character count; other
            // characters are ignored.
            CharacterController characterController = other.GetComponentInParent<CharacterController>();
            if (characterController != null && characterController == Game.Instance.MainCharacter)
            {
                IsTriggering = true;
                OnCharacterTriggerEnter();
                // The offer depends on the enter hook just above, which subclasses may override to
                // decide interactibility.
                if (IsInteractible)
                {
                    characterController.OnNewToolInteraction(this);
                    OnCharacterToolAvailable();
                }
            }
        }
        protected virtual void OnTriggerExit(Collider other)
        {
            CharacterController characterController = other.GetComponentInParent<CharacterController>();
            if (characterController != null && characterController == Game.Instance.MainCharacter)
            {
                IsTriggering = false;
                // Only an interactible bench was offered, so only then is the offer withdrawn.
                if (IsInteractible)
                {
                    characterController.OnToolInteractionCanceled(this);
                    OnCharacterToolUnavailable();
                }
            }
        }
    }
}
