using DalbeNix.Utility;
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
        /// <summary>
        /// Fuel type this bench dispenses; set in the inspector and exposed read-only through
        /// FuelType.
        /// </summary>
        [Header("Fuel")]
        [Space]
        [SerializeField]
        private CarData.EFuelType _fuelType;

        public CarData.EFuelType FuelType => _fuelType;

        /// <summary>
        /// Null while no car is assigned, so callers can test for a car without touching _car
        /// themselves.
        /// </summary>
        public override Transform CarTarget => _car != null ? _car.FuelInlet : null;

        #region Methods

        /// <summary>
        /// Unlike CarTarget, this does not guard against a missing car and throws when _car is
        /// null.
        /// </summary>
        public override Vector3 GetCarPosition()
        {
            return _car.FuelInlet.position;
        }

        /// <summary>
        /// Checks the client's character; the overload below applies the same rule to any given
        /// character.
        /// </summary>
        public override bool IsUsable()
        {
            CharacterController character = CarTransportManager.Instance.GetClientCharacterController();

            // A fuel tool with a display duration of zero counts as unusable, so the nozzle must
            // have a real scale animation.
            return IsCarMiniGamePlaying &&
                    character.TakableToolHandler.HandledTool != null &&
                    character.TakableToolHandler.HandledToolType == ToolType &&
                    character.ToolHandler.Current != null &&
                    character.ToolHandler.Current is FuelTool &&
                    ((FuelTool)character.ToolHandler.Current).FuelDisplayDuration > 0;
        }

        public override bool IsUsable(CharacterController character)
        {
            return IsCarMiniGamePlaying &&
                    character.TakableToolHandler.HandledTool != null &&
                    character.TakableToolHandler.HandledToolType == ToolType &&
                    character.ToolHandler.Current != null &&
                    character.ToolHandler.Current is FuelTool &&
                    ((FuelTool)character.ToolHandler.Current).FuelDisplayDuration > 0;
        }

        /// <summary>
        /// True when the character's visible fuel-tool state disagrees with
        /// _shouldShowToolOnCharacter, meaning the display needs refreshing.
        /// </summary>
        protected override bool IsCharacterToolStateDifferent(CharacterController character)
        {
            return IsCarMiniGamePlaying && !((character.TakableToolHandler.HandledToolType == ToolType &&
                    character.ToolHandler.Current != null &&
                    character.ToolHandler.Current is FuelTool) ==
                _shouldShowToolOnCharacter);
        }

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
