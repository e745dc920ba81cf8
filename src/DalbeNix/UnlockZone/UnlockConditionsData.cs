namespace DalbeNix.UnlockZone
{
    public abstract partial class UnlockConditionsData : UnityEngine.ScriptableObject
    {
        /// <summary>
        /// Three states instead of bool, so a condition can report Ended separately.
        /// </summary>
        public enum EReturnCondition
        {
            False,
            True,
            Ended,
            Failed = False,
            Executed = True,
            Finished = Ended
        }

        /// <summary>
        /// What a zone hands its conditions on each payment step.
        /// </summary>
        [System.Serializable]
        public class UnlockConditionArgs
        {
        }

        public abstract EReturnCondition CheckCurrentCondition(UnlockConditionArgs unlockCondition);

        public virtual EReturnCondition TryExecute(UnlockConditionArgs unlockCondition) => CheckCurrentCondition(unlockCondition);

        /// <summary>
        /// True once the zone has paid every condition (never for a looping flow).
        /// </summary>
        public abstract bool IsFinished(UnlockZone unlockZone);

        public abstract Vault.Vault.Price[] GetPrices(UnlockZone unlockZone);
    }
}
