/*
 * A bench that hands out the sponge for washing car parts. Both IsUsable overloads require a
 * running car mini game, a current tool bench, this bench's tool type and a held SpongeTool. One
 * checks CharacterController.I and the other checks a given character.
 */
using Lofelt.NiceVibrations;
using UnityEngine;

namespace CAR.Tools
{
    /// <summary>
    ///     Sponge Tool that clean car part
    /// </summary>
    public class SpongeToolBench : TakableToolBench
    {
        #region Methods

        public override bool IsUsable()
        {
            CharacterController character = CharacterController.I;

            return IsCarMiniGamePlaying &&
                    character.CurrentToolBench != null &&
                    character.ToolType == ToolType &&
                    character.CurrentState.Tool != null &&
                    character.CurrentState.Tool is SpongeTool;
        }

        public override bool IsUsable(CharacterController character)
        {
            return IsCarMiniGamePlaying &&
                character.CurrentToolBench != null &&
                character.ToolType == ToolType &&
                character.CurrentState.Tool != null &&
                character.CurrentState.Tool is SpongeTool;
        }

        protected override void OnCharacterStopTool(ToolBench lastToolBench)
        {
            // Highlights go off only when no previous bench is passed; otherwise this override
            // leaves them unchanged.
            if (lastToolBench == null)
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
