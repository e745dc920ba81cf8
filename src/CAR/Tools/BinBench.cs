using System;
using System.Collections.Generic;
using UnityEngine;

namespace CAR.Tools
{
    public class BinBench : ToolBench
    {
        [SerializeField]
        private float _detectionRadius;

        public Action<CarData.ERepairType> OnPartThrown;

        private readonly List<CarPart> _parts = new List<CarPart>();

        public bool HasAvailableParts() => _parts.Count > 0;

        public List<CarPart> GetAvailableParts() => _parts;

        public bool HasAvailablePart(CarData.ERepairType repairType) => _parts.Exists(part => part.RepairType == repairType);

        protected override void Awake()
        {
            base.Awake();
        }

        public override bool IsUsable()
        {
            // Blocked while the game state has the Pause flag, besides the base checks.
            return !GameManager.Instance.gameState.HasFlag(EGameState.Pause) == true && IsUsable(CharacterController.I);
        }

        public override bool IsUsable(CharacterController character)
        {
            return base.IsUsable(character);
        }

        protected override bool CheckIfIsInteractible(CharacterController characterTrigger)
        {
            return IsUsable(characterTrigger);
        }

        /// <summary>
        /// The bin offers no tool to take: it is interactible only when usable.
        /// </summary>
        protected override void OnCharacterTriggerEnter()
        {
            IsInteractible = CheckIfIsInteractible(CharacterController.I);
        }

        protected override void OnCharacterStopTool(ToolBench lastToolBench)
        {
            base.OnCharacterStopTool(lastToolBench);
            // The part in the character's hand goes in the bin, and the character gives its tool back.
            CarPart part = _character.RepairState.HeldPart;
            if (part == null || part.IsInBin)
                return;
            part.ThrowInBin(transform.position, transform.rotation);
            _parts.Add(part);
            OnPartThrown?.Invoke(part.RepairType);
            _character.OnCarFinished();
        }

        protected override void OnTriggerEnter(Collider other)
        {
            // Stops the tool of the character entering (else the player's), returning to its
            // previous bench.
            _character = other.GetComponentInParent<CharacterController>() ?? CharacterController.I;
            OnCharacterStopTool(_character.PreviousToolBench);
            _character = null;
            base.OnTriggerEnter(other);
        }

        protected override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);
        }
    }
}
