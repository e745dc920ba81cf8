/*
 * A bench for the paint gun. It is usable only during a car mini game, while the character is at a
 * bench, holds this bench's tool type and carries a PaintGunTool; the test is the same for the
 * singleton and for a given character. Interactibility is recomputed from that test each time a
 * character enters the trigger. Stopping the tool turns highlights off when lastToolBench is null.
 */
using Lofelt.NiceVibrations;
using UnityEngine;

namespace CAR.Tools
{
    /// <summary>
    ///     Paint gun tool
    /// </summary>
    public class PaintGunToolBench : TakableToolBench
    {
        #region Methods

        public override bool IsUsable()
        {
            CharacterController character = CharacterController.I;

            return IsCarMiniGamePlaying &&
                    character.CurrentToolBench != null &&
                    character.ToolType == ToolType &&
                    character.CurrentState.Tool != null &&
                    character.CurrentState.Tool is PaintGunTool;
        }

        public override bool IsUsable(CharacterController character)
        {
            return IsCarMiniGamePlaying &&
                    character.CurrentToolBench != null &&
                    character.ToolType == ToolType &&
                    character.CurrentState.Tool != null &&
                    character.CurrentState.Tool is PaintGunTool;
        }

        /// <summary>
        /// The gun is taken with the bucket's paint in hand.
        /// </summary>
        protected override void OnCharacterTriggerEnter()
        {
            // Tests CharacterController.I, since this override receives no character.
            IsInteractible = IsUsable();
        }

        protected override void OnCharacterStartTool()
        {
        }

        protected override void OnCharacterStopTool(ToolBench lastToolBench)
        {
            if(lastToolBench == null)
                SetHighlights(false);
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
