/*
 * Wraps Unity IAP for two products: a one-off ad-removal item and a subscription. Init registers
 * both and starts store initialization, and the store then calls back OnInitialized,
 * ProcessPurchase, OnPurchaseFailed or OnInitializeFailed on this singleton. The controller and
 * extensions handed to OnInitialized are the shared state every query checks, so purchase, price,
 * restore and receipt checks only work after that callback. Ownership is decided by validating
 * stored receipts locally with CrossPlatformValidator, and the subscription flag is recomputed at
 * init, after initialization and after each valid purchase. A loading popup stays up while a
 * purchase or restore is pending, and both initialization outcomes start the ads SDK.
 */
using System;
using System.Collections.Generic;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Events;

namespace GarnoNo
{
    public class PurchaseManager : MonoSingleton<PurchaseManager>, IStoreListener
    {

        /// <summary>
        /// Raised from ProcessPurchase with the product's definition id, and only when the receipt
        /// validated.
        /// </summary>
        public UnityAction<string> OnPurchaseCompleted;
        /// <summary>
        /// Raised at the end of OnInitialized, after controller, extensions and IsSubActive are
        /// set; it is not raised when initialization fails.
        /// </summary>
        public UnityAction OnPurchaseInitialized;
        [SerializeField]
        private PopupLoading loadingPopupTemplate;
        /// <summary>
        /// The live popup instance, or null when none is shown; ShowLoadingPopup and
        /// HideLoadingPopup use it as a guard so at most one popup exists at a time.
        /// </summary>
        private PopupLoading loadingPopup;
        /// <summary>
        /// Null until OnInitialized; CheckIfItemPurchased and CheckIfSubscriptionIsActive test it
        /// and answer false before the store is ready.
        /// </summary>
        private IStoreController controller;
        private IExtensionProvider extensions;
        private bool isSubActive;
        /// <summary>
        /// Ads stay on unless one of three things holds: a validated ad-removal receipt, an active
        /// subscription, or the persisted charged flag. Before initialization the first two read
        /// false, so the result then depends only on the stored flag.
        /// </summary>
        public bool HasAds
        {
            get
            {
                return !CheckIfItemPurchased("removeads") && !IsSubActive && ! HasSubscriptionCharged;
            }
        }


        public bool IsSubActive
        {
            get { return this.isSubActive; }
            private set
            {
                this.isSubActive = value;
            }
        }
        /// <summary>
        /// Stored in PlayerPrefs as 1 or 0 under a fixed key, so once set it survives restarts; the
        /// private setter is only ever called with true, from CheckIfSubscriptionIsActive.
        /// </summary>
        public bool HasSubscriptionCharged
        {
            get {    
                return PlayerPrefs.GetInt("HasSubscriptionChargedKey",0) == 1 ? true : false;
            }

            private set {
                PlayerPrefs.SetInt("HasSubscriptionChargedKey", value ? 1 :0);
            }
        }

        /// <summary>
        /// Registers the same id for Google Play and the Mac App Store for each product, then
        /// starts asynchronous initialization; the results arrive later through the IStoreListener
        /// callbacks.
        /// </summary>
        public override void Init()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct("removeads", ProductType.NonConsumable, new IDs()
            {
                { "removeads", GooglePlay.Name },
                { "removeads", MacAppStore.Name }
            });
            

            builder.AddProduct("com.selritia.slingdriftcar.vip", ProductType.Subscription, new IDs()
            {
                { "com.selritia.slingdriftcar.vip", GooglePlay.Name },
                { "com.selritia.slingdriftcar.vip", MacAppStore.Name }
            });


            UnityPurchasing.Initialize(this, builder);
            // If controller is not yet set this assigns false; OnInitialized recomputes the flag
            // once the store is ready.
            IsSubActive = CheckIfSubscriptionIsActive();
        }

        public void RemoveAds()
        {
            Purchase("removeads");
        }

        public void PurchaseVIP()
        {
            Purchase("com.selritia.slingdriftcar.vip");
        }
        /// <summary>
        /// Requires initialization, otherwise it logs and returns without showing the popup. A
        /// known, purchasable product shows the loading popup before InitiatePurchase, and that
        /// popup is closed later by ProcessPurchase or OnPurchaseFailed. An unknown or unavailable
        /// id only logs.
        /// </summary>
        public void Purchase(string productId)
        {
            if (!IsInitialized())
            {
                Debug.Log("Purchase FAIL. Not initialized.");
                return;
            }


            Product product = controller.products.WithID(productId);
            if (product != null)
            {
                Debug.Log("Definition Id " + product.definition.id);
            }
            if (product!=null && product.availableToPurchase)
            {
                ShowLoadingPopup();
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("Purchase: FAIL. Not purchasing product, either is not found or is not available for purchase");

            }
        }
        

        /// <summary>
        /// Returns the store's localized price string once initialized, and "-" before that.
        /// </summary>
        public string GetItemPriceText(string itemId)
        {
            if (IsInitialized())
            {
                var item = controller.products.WithID(itemId);
                return item.metadata.localizedPriceString;
            }

            return "-";
        }

        /// <summary>
        /// Ownership comes from receipt validation, not from a stored flag, and is false before
        /// initialization.
        /// </summary>
        public bool CheckIfItemPurchased(string itemId)
        {

            if (controller == null)
            {
                return false;
            }

            var item = controller.products.WithID(itemId);
            return HasValidReceipt(item);
        }

        /// <summary>
        /// True only when the product has a receipt, the validator accepts it, and one of the
        /// decoded receipts names this product's store-specific id. A receipt for another product
        /// gives false, and so does a rejected receipt, which raises IAPSecurityException and is
        /// logged.
        /// </summary>
        private bool HasValidReceipt(Product item)
        {
            if (item == null || !item.hasReceipt)
            {
                return false;
            }

            try
            {
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                    AppleTangle.Data(), Application.identifier);
                var result = validator.Validate(item.receipt);
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    if (productReceipt.productID == item.definition.storeSpecificId)
                    {
                        return true;
                    }
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt for " + item.definition.id);
            }

            return false;
        }

        /// <summary>
        /// Walks all products, skipping non-subscriptions, and returns true for the first
        /// subscription that has a validated receipt whose Google purchase data has autoRenewing
        /// equal to "true". Receipts that validate but are not auto-renewing only log their fields,
        /// and the loop continues.
        /// </summary>
        private bool CheckIfSubscriptionIsActive()
        {
            if (controller == null)
            {
                return false;
            }

            foreach (var item in controller.products.all)
            {
                if (item.definition.type != ProductType.Subscription)
                {
                    continue;
                }

                // The Google purchase data is parsed from the receipt of every subscription,
                // before validation; only its autoRenewing and purchaseTime fields affect the
                // result.
                var data = new GooglePurchaseData(item.receipt);
               
                if (HasValidReceipt(item))
                {
                    Debug.Log("autoRenewing: " + data.json.autoRenewing);
                    if (data.json.autoRenewing == "true")
                    {
                        try
                        {
                            DateTime timestamp;
                            DateTime.TryParse(data.json.purchaseTime, out timestamp);
                            // A purchase more than three UTC days old sets the persisted charged
                            // flag; for example, five days ago sets it and two days ago does not.
                            // The flag is only ever moved to true here.
                            if ((DateTime.UtcNow - timestamp).TotalDays > 3)
                            {
                                HasSubscriptionCharged = true;
                                Debug.Log("HasSubscriptionCharged true");                               
                            }
                           
                        } catch (Exception)
                        {

                        }
                     
                        
                        // Reached even when the charged check throws, because that exception is
                        // swallowed just above.
                        return true;
                        
                    }
                    else
                    {
                        Debug.Log(data.json.orderId);
                        Debug.Log(data.json.packageName);
                        Debug.Log(data.json.productId);
                        Debug.Log(data.json.purchaseTime);
                        Debug.Log(data.json.purchaseState);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only on iPhone: it shows the loading popup and asks the Apple extension to restore. The
        /// callback hides the popup whatever the result, and restored items arrive through
        /// ProcessPurchase. On other platforms it only logs and shows no popup.
        /// </summary>
        public void RestorePurchases()
        {

            if (!IsInitialized())
            {
                
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("RestorePurchases started ...");
                ShowLoadingPopup();
               
                var apple = extensions.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) =>
                {
                    if (result)
                    {
                        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                    }
                    HideLoadingPopup();
                });
                return;
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// <summary>
        /// Stores controller and extensions first, because IsSubActive, IsInitialized and later
        /// purchase calls read them. It then recomputes the subscription flag, starts the ads SDK
        /// and finally notifies listeners.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;

            IsSubActive = CheckIfSubscriptionIsActive();
            
            MonoSingleton<AdsManager>.Instance.InitializeSdk();

            if (OnPurchaseInitialized != null)
            {
                OnPurchaseInitialized.Invoke();
            }
        }

        /// <summary>
        /// Ads initialization still runs when the store fails; controller stays null, so purchases
        /// keep failing the IsInitialized check.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            MonoSingleton<AdsManager>.Instance.InitializeSdk();
        }

        /// <summary>
        /// Validates the purchased receipt. On success it refreshes IsSubActive, raises
        /// OnPurchaseCompleted and, for products other than the subscription, reports the Google
        /// payload's json and signature. It hides the popup and returns Complete in every case,
        /// including an invalid receipt, so the store treats the transaction as finished.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var validPurchase = true;

            // Prepare the validator with the secrets we prepared in the Editor
            // obfuscation window.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);

            try
            {
                var result = validator.Validate(e.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException reason)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }

            if (validPurchase)
            {
                // Refreshed before OnPurchaseCompleted so that listeners see the new subscription
                // state.
                IsSubActive = CheckIfSubscriptionIsActive();
                Debug.Log("Starts Here");
                Debug.Log("Id" + e.purchasedProduct.definition.id);
                Debug.Log("Currency " + e.purchasedProduct.metadata.isoCurrencyCode);
                Debug.Log("localizedPrice " + e.purchasedProduct.metadata.localizedPrice);
                Debug.Log("transactionID " + e.purchasedProduct.transactionID);
                Debug.Log("receipt " + (e.purchasedProduct.hasReceipt ? "present" : "missing"));


                if (OnPurchaseCompleted != null)
                {

                    OnPurchaseCompleted.Invoke(e.purchasedProduct.definition.id);
                }
                
                var price = e.purchasedProduct.metadata.localizedPrice;
                var code = e.purchasedProduct.metadata.isoCurrencyCode;

                // For subscriptions, do not track.
                var wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(e.purchasedProduct.receipt);

                // The receipt wrapper's Payload string is decoded a second time, and the
                // transaction is reported only when that inner object holds both json and
                // signature.
                if (wrapper != null && e.purchasedProduct.definition.id != "com.selritia.slingdriftcar.vip")
                {
                    var Payload = (string)wrapper["Payload"];
                    var ProductId = e.purchasedProduct.definition.id;
                    // The localized price is converted from decimal to double for the reporting
                    // call; for example, 4.99m becomes 4.99.
                    double unitPrice = decimal.ToDouble(price);

                    var payload = (Dictionary<string, object>)MiniJson.JsonDecode(Payload);

                    if (payload != null && payload.ContainsKey("json") && payload.ContainsKey("signature"))
                    {
                        var Receipt = (string)payload["json"];  // Google wants the contents of the "json" object.
                        var Signature = (string)payload["signature"];
                        
                        // Reported as a single unit at the store's localized price and currency
                        // code.
                        CompletedAndroidPurchase(ProductId,
                            code,
                            1,
                            unitPrice,
                            Receipt,
                            Signature);
                    }
                }
            }

            HideLoadingPopup();
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Forwards to the singleton's Transaction call with no transaction id, sending the receipt
        /// json and its signature.
        /// </summary>
        private static void CompletedAndroidPurchase(string ProductId,
                string CurrencyCode,
                int Quantity,
                double UnitPrice,
                string Receipt,
                string Signature)
        {

            MonoSingleton<TenjinSDKManager>.Instance.BaseTenjin.Transaction(ProductId,
                                                                      CurrencyCode,
                                                                      Quantity,
                                                                      UnitPrice,
                                                                      null, // TransactionID not needed on android
                                                                      Receipt,
                                                                      Signature);
        }

        /// <summary>
        /// The same call shape, but carrying a transaction id and receipt and no signature.
        /// </summary>
        private static void CompletedIosPurchase(string ProductId,
                                                 string CurrencyCode,
                                                 int Quantity,
                                                 double UnitPrice,
                                                 string TransactionId,
                                                 string Receipt)
        {
            MonoSingleton<TenjinSDKManager>.Instance.BaseTenjin.Transaction(ProductId,
                                                                      CurrencyCode,
                                                                      Quantity,
                                                                      UnitPrice,
                                                                      TransactionId,
                                                                      Receipt,
                                                                      null); // Signature not needed on ios
        }

        /// <summary>
        /// Only closes the loading popup; the failure reason is not reported.
        /// </summary>
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            HideLoadingPopup();
        }


        /// <summary>
        /// Creates the popup from the serialized template and shows it through PopupManager with a
        /// zero argument; a second call while one exists does nothing.
        /// </summary>
        private void ShowLoadingPopup()
        {
            if (loadingPopup!=null)
            {
                return;
            }
            loadingPopup = Instantiate(loadingPopupTemplate);
            MonoSingleton<PopupManager>.Instance.Show(loadingPopup, 0f);
        }

        /// <summary>
        /// Closes and forgets the popup so the next ShowLoadingPopup can create a fresh one. It
        /// does nothing when no popup is shown, which lets ProcessPurchase call it unconditionally,
        /// including for purchases that arrive without Purchase having shown one.
        /// </summary>
        private void HideLoadingPopup()
        {
            if (loadingPopup == null)
            {
                return;
            }
            loadingPopup.Close(0f);
            loadingPopup = null;
        }

        /// <summary>
        /// Both store references must be set, and OnInitialized assigns them together.
        /// </summary>
        public bool IsInitialized()
        {
            return controller != null && extensions != null;
        }
    }
}
