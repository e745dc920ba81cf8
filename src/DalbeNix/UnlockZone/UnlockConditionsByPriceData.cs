/*
 * Defines price-based unlock conditions as a ScriptableObject asset. The zone's CurrentCondition
 * selects a level, and a level is met when the zone account's Withdraw returns true for that
 * level's price and the collecter's vault. Prices come either from a fixed price list per level or
 * from formula prices, and the flow type alone decides which array is read. CheckCurrentCondition
 * first asks IsFinished, then clamps the level with GetIndex and calls Check; the getters at the
 * end read the same arrays.
 */
using System;
using System.Linq;
using DalbeNix.Vault;
using UnityEngine;

namespace DalbeNix.UnlockZone
{
    [CreateAssetMenu(fileName = "UnlockConditionsByPrice",
        menuName = "UnlockZone/UnlockConditions/UnlockConditionsByPrice", order = 0)]
    public class UnlockConditionsByPriceData : UnlockConditionsData
    {
        public enum ConditionsFlowType
        {
            ByLevels,
            ByLevelsWithLoopOnLastCondition,
            ByFormula
        }

        [Serializable]
        public class UnlockPriceConditionArgs : UnlockConditionArgs
        {
            /// <summary>
            /// Check reads the collecter's Vault and the zone's Account and State, and turns
            /// StackPercent into formula arguments.
            /// </summary>
            public ICollecter Collecter;
            public UnlockZone UnlockZone;
            public float StackPercent;
        }

        [SerializeField] private ConditionsFlowType _conditionsFlow = ConditionsFlowType.ByLevels;
        [SerializeField] private LevelPriceConditions[] _conditionsBySimplePrices;
        /// <summary>
        /// Defaults to an empty array, so until it is set the formula flow has zero levels rather
        /// than a null array.
        /// </summary>
        [SerializeField] private Vault.Vault.FormulaPrice[] _conditionsByFormulaPrices = new Vault.Vault.FormulaPrice[0];

        public ConditionsFlowType ConditionsFlow => _conditionsFlow;

        private bool _useByFormula => _conditionsFlow == ConditionsFlowType.ByFormula;

        [Serializable]
        public struct LevelPriceConditions
        {
            public Vault.Vault.SimplePrice[] Prices;
        }

        /// <summary>
        /// Each overload sets the flow and only its own array; the flow type still decides which
        /// array is read, so the type must match the array passed.
        /// </summary>
        public void SetConditions(ConditionsFlowType type, LevelPriceConditions[] prices)
        {
            _conditionsFlow = type;
            _conditionsBySimplePrices = prices;
        }

        public void SetConditions(ConditionsFlowType type, Vault.Vault.FormulaPrice[] formulaPrices)
        {
            _conditionsFlow = type;
            _conditionsByFormulaPrices = formulaPrices;
        }

        public override EReturnCondition TryExecute(UnlockConditionArgs unlockCondition)
        {
            // Only the formula flow restarts its prices, each of them, before the base class runs
            // the check.
            if (_useByFormula)
            {
                for (int i = 0; i < _conditionsByFormulaPrices.Length; i++)
                {
                    _conditionsByFormulaPrices[i].Restart();
                }
            }

            return base.TryExecute(unlockCondition);
        }

        public override EReturnCondition CheckCurrentCondition(UnlockConditionArgs unlockCondition)
        {
            var priceArgs = (UnlockPriceConditionArgs) unlockCondition;

            // Every level is paid once the index passes the end of the list, unless the flow loops on
            // its last condition.
            if (IsFinished(priceArgs.UnlockZone))
            {
                return EReturnCondition.Finished;
            }

            return Check(priceArgs, GetIndex(priceArgs.UnlockZone));
        }

        public override bool IsFinished(UnlockZone unlockZone)
        {
            // The looping flow never finishes; otherwise, with 3 levels, a CurrentCondition of 3
            // or more means finished.
            return _conditionsFlow != ConditionsFlowType.ByLevelsWithLoopOnLastCondition && unlockZone.State.CurrentCondition >= GetConditionsLenght();
        }

        private int GetIndex(UnlockZone unlockZone)
        {
            // Clamps to the last level: with 3 levels and CurrentCondition 5 the index is 2, which
            // is how the looping flow keeps charging its last condition.
            return Mathf.Min(unlockZone.State.CurrentCondition, GetConditionsLenght() - 1);
        }

        private int GetConditionsLenght()
        {
            return _useByFormula ? _conditionsByFormulaPrices.Length : _conditionsBySimplePrices.Length;
        }

        private EReturnCondition Check(UnlockPriceConditionArgs unlockPriceCondition, int index)
        {
            var collecterAccount = unlockPriceCondition.Collecter.Vault;
            var zoneAccount = unlockPriceCondition.UnlockZone.Account;

            EReturnCondition result;
            if (_useByFormula)
            {
                var byFormulaArgs = new Vault.Vault.FormulaPriceArgs()
                {
                    ProgressInPercentage = unlockPriceCondition.StackPercent,
                    Times = unlockPriceCondition.UnlockZone.State.EnterTimes,
                    StackTimes = Mathf.CeilToInt(unlockPriceCondition.StackPercent * 100.0f)
                };
                result = zoneAccount.Withdraw(_conditionsByFormulaPrices[index].GetPriceAndUpdate(byFormulaArgs), collecterAccount) ?
                    EReturnCondition.Executed : EReturnCondition.Failed;
            }
            else
            {
                var simplePrice = _conditionsBySimplePrices[index].Prices;
                result = zoneAccount.Withdraw(simplePrice, collecterAccount) ?
                    EReturnCondition.Executed : EReturnCondition.Failed;
            }

            return result;
        }

        public override Vault.Vault.Price[] GetPrices(UnlockZone unlockZone)
        {
            if (_useByFormula)
            {
                // The formula flow returns one price per formula, each evaluated with
                // ProgressInPercentage 0.5 and Times 0, ignoring the zone's level; the simple flow
                // returns the current level's list.
                return _conditionsByFormulaPrices.Select(p =>
                        new
                        {
                            p,
                            f = p.GetPriceAndUpdate(
                                new Vault.Vault.FormulaPriceArgs { ProgressInPercentage = 0.5f, Times = 0 })
                        })
                    .Select(pair => new Vault.Vault.SimplePrice(pair.f.Currency, pair.f.Amount)).ToArray();
            }

            return _conditionsBySimplePrices[GetIndex(unlockZone)].Prices;
        }

        public float GetAmount(UnlockZone unlockZone, int index)
        {
            // In the formula flow, index picks a formula; in the simple flow, it picks a price
            // within the current level's list.
            return _useByFormula
                ? _conditionsByFormulaPrices[index].GetPriceAndUpdate(
                        new Vault.Vault.FormulaPriceArgs { ProgressInPercentage = 0.5f, Times = 0 }).Amount
                : _conditionsBySimplePrices[GetIndex(unlockZone)].Prices[index].Amount;
        }

        public Currency GetCurrency(UnlockZone unlockZone, int index)
        {
            return _useByFormula
                ? _conditionsByFormulaPrices[index].Currency
                : _conditionsBySimplePrices[GetIndex(unlockZone)].Prices[index].Currency;
        }
    }
}
