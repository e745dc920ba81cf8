/*
 * Drives a Unity button that buys one in-app product, whose store id is the name of the chosen
 * PurchasingObjects value. While enabled it listens to the SDK's initialization and
 * purchase-success events and re-runs Refresh. Refresh hides or disables the button once the
 * product is owned, and otherwise shows the localized price when the product is in the store's
 * list. A click starts the purchase; its callback runs ApplyPurchase only on success and raises
 * OnConfirmPurchase either way.
 */
using System;
using System.Collections;
using Ketchapp.MayoSDK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.MayoManager.IAP
{
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        [Header("Purchase")]
        [SerializeField]
        protected PurchasingObjects purchaseObject = PurchasingObjects.RemoveAds;
        [Header("UI")]
        [SerializeField]
        protected GameObject alreadyPurchasedMask;

        [SerializeField]
        protected TMP_Text priceText;

        private Button m_button;
        protected Button button
        {
            // Lazily cached; RequireComponent ensures a Button exists on the same object.
            get { return m_button ?? (m_button = GetComponent<Button>()); }
        }

        /// <summary>
        /// Raised after every purchase attempt, whether it succeeded or failed.
        /// </summary>
        public Action OnConfirmPurchase;

        private void Awake()
        {
            // Refreshes early when the store is already initialized; OnEnable refreshes again and
            // the listeners cover later initialization.
            if (Ketchapp.MayoSDK.IAP.Initialized)
                Refresh();
        }


        protected virtual void OnEnable()
        {
            // Listeners are added here and removed in OnDisable, so repeated enable cycles don't
            // stack duplicate handlers.
            Ketchapp.MayoSDK.IAP.OnInitialized.AddListener(Refresh);
            Ketchapp.MayoSDK.IAP.OnPurchaseSuccess.AddListener(Refresh);

            button.onClick.AddListener(Clicked);

            Refresh();
        }


        protected virtual void OnDisable()
        {
            Ketchapp.MayoSDK.IAP.OnInitialized.RemoveListener(Refresh);
            Ketchapp.MayoSDK.IAP.OnPurchaseSuccess.RemoveListener(Refresh);

            button.onClick.RemoveListener(Clicked);
        }

        private void FetchProductData()
        {
        }

        protected virtual void Clicked()
        {
            Debug.Log("IAP Button Clicked");
            Ketchapp.MayoSDK.IAP.BuyProductById(purchaseObject.ToString(), (result) =>
            {
                if (result) OnPurchaseSuccess();
                else OnPurchaseFailed();
            });
        }
       
        public void Refresh()
        {
            if (Ketchapp.MayoSDK.IAP.IsUnlocked((purchaseObject.ToString())))
            {
                if (purchaseObject == PurchasingObjects.NoAds)
                {
                    // Deactivating runs OnDisable, which removes the listeners, so a hidden NoAds
                    // button no longer refreshes itself.
                    gameObject.SetActive(false);
                    return;
                }
                else
                {
                    SetAvailability(false);
                    return;
                }
                
            }else if (purchaseObject == PurchasingObjects.NoAds)
            {
                // Reached only when Refresh runs on an inactive object, e.g. when called from
                // outside since it is public; this re-shows a NoAds button that is not owned.
                gameObject.SetActive(true);
            }

            var item = Ketchapp.MayoSDK.IAP.AvailableProducts.Find(x => x.productId == purchaseObject.ToString());

            // A product missing from the store list, such as before initialization, leaves the
            // button non-interactive.
            if (item == null)
            {
                SetAvailability(false);
                return;
            }

                if (priceText != null)
                {
                    priceText.enabled = true;
                    priceText.text =   item.LocalizedPrice;
                }

            if (alreadyPurchasedMask != null)
                alreadyPurchasedMask.SetActive(false);

            if (priceText != null)
                priceText.enabled = true;

            SetAvailability(true);
        }

        /// <summary>
        /// Polls the product list after each one-second realtime wait, calling onSuccess as soon as
        /// the product appears or onFail once the time counter reaches timeout.
        /// </summary>
        private IEnumerator TryToConnect(float timeout, Action onSuccess, Action onFail)
        {
            var time = 0f;

            while (time < timeout)
            {
                time += Time.deltaTime;
                
                yield return new WaitForSecondsRealtime(1);

                var item = Ketchapp.MayoSDK.IAP.AvailableProducts.Find(x => x.productId == purchaseObject.ToString());

                if (item != null)
                {
                    onSuccess();
                    yield break;
                }

            }

            onFail();
        }
        
        private void OnConnectionFailed()
        {
            Debug.Log("Connection to product failed for unknown reasons.");
        }

        private void OnPurchaseFailed()
        {
            OnConfirmPurchase?.Invoke();

        }

        private void OnPurchaseSuccess()
        {
            ApplyPurchase();
            OnConfirmPurchase?.Invoke();
        }

        private IEnumerator FakePurchaseSuccess()
        {
            yield return new WaitForSecondsRealtime(1);
        }
        
        /// <summary>
        /// Hook for subclasses to grant the product; runs only on success and before
        /// OnConfirmPurchase.
        /// </summary>
        protected virtual void ApplyPurchase() { }
        
        protected void SetAvailability(bool available)
        {
            button.interactable = available;
        }
    }
}
