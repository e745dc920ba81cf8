/*
 * Singleton settings asset that holds the purchase save and the restore options, and exposes
 * events for product fetch, subscription changes and purchases. Initialise makes sure a time-trial
 * session object exists and loads saved data. While HasFetchProducts is false, it also fetches
 * products and restores purchases. On every call it then checks the initial pack and
 * subscriptions. RestoreManual fetches and restores again on demand.
 */
using DalbeNix.Core.DesignPatterns;
using System;
using UnityEngine;
using DalbeNix.MayoManager.Utils;

namespace DalbeNix.MayoManager.IAP
{
    [SingletonScriptableObject]
    public partial class IAPStore : SingletonScriptableObject<IAPStore>
    {
        [SerializeField] private IAPSave save;
        [SerializeField] private bool autoRestoreForAndroid = true;
        [SerializeField] private bool autoRestoreForIOS;

        [SerializeField, Header("Subscription")]
        private bool subscriptionIncludeNoAds = true;

        [SerializeField, Header("Save Presets"),
         Tooltip("Default save to reset it (IAPSettings)")]
        private IAPItemSave[] savePresets;

        [Header("Debug")] public bool emulateStorePurchaseFailure;
        
        public Action OnProductsFetch;
        public Action<bool> OnSubscriptionStateChange;
        public Action<PurchasingObjects> OnPurchaseProduct;

        private const string NoAdsKey = "NoAds";

        public IAPSave Save => save;
        public IAPItemSave[] SavePresets => savePresets;
        public bool IsSubscriptionActive { get; private set; }


        public bool HasFetchProducts => hasFetchProducts;

        public void Initialise()
        {
            // Because of the null check, repeat calls reuse the existing session instead of
            // creating another GameObject.
            if (timeTrialSession == null)
                timeTrialSession = new GameObject("TimeTrialSession").AddComponent<BaseTimeTrialSession>();

            Load();

            // Fetch products only once
            if (!HasFetchProducts)
            {
                FetchProducts();
                RestoreIfNeeded();
                // The flag is set after both calls, so a later Initialise skips fetch and restore
                // but still runs the pack and subscription checks.
                hasFetchProducts = true;
            }

            CheckForInitialisePack();
            CheckForSubscriptions();
        }

        public void RestoreManual()
        {
            FetchProducts();
            RestorePurchases();
        }
    }
}
