/*
 * A fuel station bench that points the character's rope tool at the assigned car's fuel tank and
 * exposes its configured fuel type. Both IsUsable overloads apply the same test, one to the
 * singleton CharacterController.I and one to a given character: a car mini game is playing, the
 * character is at a bench, it holds this bench's tool type, and it carries a FuelTool whose
 * display duration is above zero.
 */
using Lofelt.NiceVibrations;
using System.Collections;
using UnityEngine;

namespace CAR.Tools
{
    /// <summary>
    ///     Handles Fuel Tool
    /// </summary>
    public class FuelToolBench : TakableRopeToolBench
    {
        [Header("Fuel")]
        [Space]
        [SerializeField]
        private CarData.EFuelType _fuelType;

        public CarData.EFuelType FuelType => _fuelType;

        /// <summary>
        /// Null while no car is assigned, so callers can test for a car without touching Car
        /// themselves.
        /// </summary>
        public override Transform CarTarget => Car != null ? Car.FuelTank : null;

        #region Methods

        /// <summary>
        /// Unlike CarTarget, this does not guard against a missing car and throws when Car is
        /// null.
        /// </summary>
        public override Vector3 GetCarPosition()
        {
            return Car.FuelTank.position;
        }

        public override bool IsUsable()
        {
            CharacterController character = CharacterController.I;

            // A FuelTool with a zero or negative display duration counts as unusable, so that
            // Inspector value gates fuelling as well as timing the gun's scale tween.
            return IsCarMiniGamePlaying &&
                    character.CurrentToolBench != null &&
                    character.ToolType == ToolType &&
                    character.CurrentState.Tool != null &&
                    character.CurrentState.Tool is FuelTool &&
                    ((FuelTool)character.CurrentState.Tool).FuelDisplayDuration > 0;
        }

        public override bool IsUsable(CharacterController character)
        {
            return IsCarMiniGamePlaying &&
                    character.CurrentToolBench != null &&
                    character.ToolType == ToolType &&
                    character.CurrentState.Tool != null &&
                    character.CurrentState.Tool is FuelTool &&
                    ((FuelTool)character.CurrentState.Tool).FuelDisplayDuration > 0;
        }

        protected override bool IsCharacterToolStateDifferent(CharacterController character)
        {
            // Compares "holds a FuelTool of this bench's type" with _shouldShowToolOnCharacter and
            // returns true on a mismatch. For example, holding the tool while the flag is false
            // gives true == false, which is negated to true. This is false whenever no mini game
            // is playing.
            return IsCarMiniGamePlaying && !((character.ToolType == ToolType &&
                    character.CurrentState.Tool != null &&
                    character.CurrentState.Tool is FuelTool) ==
                _shouldShowToolOnCharacter);
        }

        /// <summary>
        /// Adds nothing to the base coroutine; it only waits for it to finish.
        /// </summary>
        protected override IEnumerator OnCharacterTakeTool()
        {
            yield return base.OnCharacterTakeTool();
        }
        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();
        }
        #endregion
    }
}
