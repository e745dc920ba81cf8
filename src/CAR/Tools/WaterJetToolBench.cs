/*
 * Water-jet bench that accepts only a character whose tool type is WaterJet; the parameterless
 * check applies this to the main character, while interactibility and Awake keep the base
 * behaviour.
 */
namespace CAR.Tools
{
    public class WaterJetToolBench : TakableRopeToolBench
    {
        public override bool IsUsable() => IsUsable(Game.Instance.MainCharacter);

        public override bool IsUsable(CharacterController character)
        {
            return (character.ToolType == CharacterController.EToolType.WaterJet);
        }

        protected override bool CheckIfIsInteractible(CharacterController characterTrigger)
        {
            return base.CheckIfIsInteractible(characterTrigger);
        }

        protected override void Awake()
        {
            base.Awake();
        }
    }
}
