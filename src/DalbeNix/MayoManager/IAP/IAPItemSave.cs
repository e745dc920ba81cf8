/*
 * Serializable purchase record for one product, holding a purchase counter and a subscription
 * flag; the item counts as unlocked when the counter is positive or the flag is set.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DalbeNix.MayoManager.IAP
{
    [System.Serializable]
    public class IAPItemSave
    {
        [SerializeField] private PurchasingObjects purchasingObj;
        [SerializeField, Tooltip("Link to static item from settings")] private string itemNameLink;
        [SerializeField, Tooltip("Purchase count for consumable items")] private int purchasedCount;
        [SerializeField] private bool isConsumable;
        [SerializeField, Tooltip("ItemName is Key in IAPUnlockable because default item can be from other purchase")]
        private bool isUnlockBySub;

        public PurchasingObjects PurchasingObj => purchasingObj;
        public string ItemNameLink => itemNameLink;
        public bool IsConsumable => isConsumable;
        public bool IsUnlockBySub => isUnlockBySub;

        public bool IsPurchased
        {
            get
            {
                // Any positive count reads as purchased, so three Purchase calls followed by two
                // UnPurchase calls leave 1, which is still purchased.
                var isPurchased = purchasedCount > 0;
                return isPurchased;
            }
        }

        public void Purchase()
        {
            purchasedCount++;
        }

        public void UnPurchase()
        {
            purchasedCount--;
        }

        public bool IsUnlocked()
        {
            // The subscription flag overrides the counter, so an item with zero purchases is still
            // unlocked when isUnlockBySub is set.
            var isUnlocked = IsPurchased || isUnlockBySub;
            return isUnlocked;
        }
    }
}
