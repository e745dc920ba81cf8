using DalbeNix.Utility;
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

        /// <summary>
        /// Usable only while the character holds this bench's tool type and the current tool is a
        /// PaintGunTool.
        /// </summary>
        public override bool IsUsable()
        {
            CharacterController character = CarTransportManager.Instance.GetClientCharacterController();

            return IsCarMiniGamePlaying &&
                    character.TakableToolHandler.HandledTool != null &&
                    character.TakableToolHandler.HandledToolType == ToolType &&
                    character.ToolHandler.Current != null &&
                    character.ToolHandler.Current is PaintGunTool;
        }

        public override bool IsUsable(CharacterController character)
        {
            return IsCarMiniGamePlaying &&
                    character.TakableToolHandler.HandledTool != null &&
                    character.TakableToolHandler.HandledToolType == ToolType &&
                    character.ToolHandler.Current != null &&
                    character.ToolHandler.Current is PaintGunTool;
        }

        protected override void OnCharacterStartTool()
        {
        }

        /// <summary>
        /// A null lastToolBench means the character left without reaching another bench, so this
        /// bench drops its highlight.
        /// </summary>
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
