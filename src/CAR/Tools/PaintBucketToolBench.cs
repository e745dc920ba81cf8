/*
 * A paint bucket bench that loads the character's paint gun with one colour. On Awake it gives its
 * renderer the material MiscData returns for _paintColor. A character can interact only while no
 * tool bench is current, and the bucket is usable only during a car mini game, while the character
 * holds no tool and the colour is not None. Starting the tool selects its audio, hands the colour
 * to the character's PaintGunState and plays the selection effect.
 */
using DalbeNix.AudioManager;
using Lofelt.NiceVibrations;
using UnityEngine;

namespace CAR.Tools
{
    /// <summary>
    ///     Bucket paint
    /// </summary>
    public class PaintBucketToolBench : ToolBench
    {
        [Header("Paint")]
        [Space]
        [SerializeField]
        private CarData.EPaintType _paintColor;

        [SerializeField] private ParticleSystem _selectedFX;

        public bool IsUsed { get; set; }

        public CarData.EPaintType PaintColor => _paintColor;

        #region Methods

        protected override bool CheckIfIsInteractible(CharacterController characterTrigger)
        {
            // Adds to the base check that the character has no current tool bench.
            return base.CheckIfIsInteractible(characterTrigger) && characterTrigger.CurrentToolBench == null;
        }

        protected override bool IsCharacterToolStateDifferent(CharacterController character)
        {
            // True on a mismatch between holding a tool and _shouldShowToolOnCharacter, and only
            // during a mini game.
            return IsCarMiniGamePlaying && !(character.HasATool == _shouldShowToolOnCharacter);
        }

        public override bool IsUsable()
        {
            CharacterController character = CharacterController.I;

            return IsCarMiniGamePlaying &&
                    character.CurrentState.Tool == null &&
                    !character.HasATool &&
                    _paintColor != CarData.EPaintType.None;
        }

        public override bool IsUsable(CharacterController character)
        {
            return IsCarMiniGamePlaying &&
                character.CurrentState.Tool == null &&
                !character.HasATool &&
                _paintColor != CarData.EPaintType.None;
        }

        protected override void OnCharacterStartTool()
        {
            AudioManager.SetSelectedObject(_audioObject, null);
            _character.PaintGunState.SetColor(_paintColor);
            _selectedFX.Play();
        }

        protected override void OnCharacterStopTool(ToolBench lastToolBench)
        {
            // Highlights are turned off only when lastToolBench is null; otherwise they are left
            // as they are.
            if (lastToolBench == null)
                SetHighlights(false);
        }
        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();

            Material materialPaint = ResourcesTools.Instance.GetMiscData().GetMaterialMainColorPaint(_paintColor);
            Render.material = materialPaint;
        }

        protected void Update()
        {
        }
        #endregion
    }
}
