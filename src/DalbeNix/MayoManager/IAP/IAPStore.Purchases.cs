using DalbeNix.MayoManager.Utils;
using DalbeNix.Menus;
using Menus;
using UnityEngine;

namespace DalbeNix.MayoManager.IAP
{
    public partial class IAPStore
    {
        private bool hasFetchProducts;
        private BaseTimeTrialSession timeTrialSession;

        private void Load()
        {
            save.Load();
        }

        /// <summary>
        /// Products come from the store once it is reached, the loading menu showing until then;
        /// each purchase it confirms is then recorded in the save.
        /// </summary>
        private void FetchProducts()
        {
            Ketchapp.MayoSDK.IAP.OnPurchaseSuccess.RemoveListener(RestorePurchases);
            Ketchapp.MayoSDK.IAP.OnPurchaseSuccess.AddListener(RestorePurchases);
            Ketchapp.MayoSDK.IAP.OnInitialized.RemoveListener(OnProductsFetched);
            Ketchapp.MayoSDK.IAP.OnInitialized.AddListener(OnProductsFetched);
            if (Ketchapp.MayoSDK.IAP.Initialized)
                OnProductsFetched();
            else if (MenuManager.Exists)
                MenuManager.Instance.Show<IAPLoadingMenu>();
        }

        private void OnProductsFetched()
        {
            Ketchapp.MayoSDK.IAP.OnInitialized.RemoveListener(OnProductsFetched);
            if (IAPLoadingMenu.Instance != null && IAPLoadingMenu.Instance.IsShownOrAlmost)
                IAPLoadingMenu.Instance.Hide();
            OnProductsFetch?.Invoke();
        }

        private void RestoreIfNeeded()
        {
            if (Application.platform == RuntimePlatform.Android ? autoRestoreForAndroid : Application.platform == RuntimePlatform.IPhonePlayer && autoRestoreForIOS)
                RestorePurchases();
        }

        /// <summary>
        /// Records each product the store reports owned that the save doesn't hold yet, and saves.
        /// </summary>
        private void RestorePurchases()
        {
            foreach (var item in save.Items)
            {
                if (item.IsPurchased || !Ketchapp.MayoSDK.IAP.IsUnlocked(item.PurchasingObj.ToString()))
                    continue;
                item.Purchase();
                OnPurchaseProduct?.Invoke(item.PurchasingObj);
            }

            save.Save();
        }

        /// <summary>
        /// Adds to the save a copy of the preset of each product it doesn't hold yet.
        /// </summary>
        private void CheckForInitialisePack()
        {
            foreach (var preset in savePresets)
                if (save.GetItem(preset.PurchasingObj) == null)
                    save.Items.Add(JsonUtility.FromJson<IAPItemSave>(JsonUtility.ToJson(preset)));
        }

        private void CheckForSubscriptions()
        {
            var isActive = save.Items.Exists(x => x.IsUnlockBySub);
            if (isActive == IsSubscriptionActive)
                return;

            IsSubscriptionActive = isActive;
            OnSubscriptionStateChange?.Invoke(isActive);
        }
    }
}
