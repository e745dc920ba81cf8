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
            Ended
        }

        public abstract EReturnCondition CheckCurrentCondition(UnlockConditionArgs unlockCondition);

        public abstract EReturnCondition TryExecute(UnlockConditionArgs unlockCondition);
    }
}
