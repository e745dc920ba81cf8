using System;
using UnityEngine;

namespace CAR.Tools
{
    public class BinBench : ToolBench
    {
        [SerializeField]
        private float _detectionRadius;

        public Action<CarData.ERepairType> OnPartThrown;

        protected override void Awake()
        {
            base.Awake();
        }

        public override bool IsUsable()
        {
            // Blocked while the game state has the Pause flag, besides the base checks.
            return !GameManager.instance.gameState.HasFlag(EGameState.Pause) == true && base.IsUsable();
        }

        public override bool IsUsable(CharacterController character)
        {
            return base.IsUsable(character);
        }

        protected override bool CheckIfIsInteractible(CharacterController characterTrigger)
        {
            return IsUsable(characterTrigger);
        }

        protected override void OnCharacterStopTool(ToolBench lastToolBench)
        {
            base.OnCharacterStopTool(lastToolBench);
        }

        protected override void OnTriggerEnter(Collider other)
        {
            // Stops the character's current tool before entering, returning to the last bench when
            // the bag is full and otherwise to the last sell bench.
            OnCharacterStopTool(currentTriggeredCharacter.bagIsFull ? lastBenchUsed : lastSellBench);
            base.OnTriggerEnter(other);
        }

        protected override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);
        }
    }
}
