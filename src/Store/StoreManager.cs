/*
 * Wraps Unity IAP for the app. On awake it registers consumable products from the shop,
 * special-offer and lootbox configs, then initializes purchasing. Purchase waits for
 * initialization before starting a buy. Each purchase receipt is unpacked and checked through
 * AntiCheat.VerifyReceipt, and the result reaches callers through OnPurchaseComplete or
 * onPurchaseFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using DevToDev;
using Newtonsoft.Json;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Store
{
    public class StoreManager : SingletonMonoBehaviour<StoreManager>, IStoreListener
    {
        public IStoreController StoreController;

        #region AppLicenseKey

        /// <summary>
        /// Key passed to receipt verification, chosen by Constants.IsProVersion.
        /// </summary>
        private string _appLicKey
        {
            get
            {
                if (Constants.IsProVersion)
                {
                    return "PRO_APP_LICENSE_KEY_PLACEHOLDER";
                }

                return
                    "APP_LICENSE_KEY_PLACEHOLDER";
            }
        }

        #endregion

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// No-op defaults let these delegates be invoked without null checks. onPurchaseFailed
        /// receives the product id.
        /// </summary>
        public Action OnPurchaseComplete = () => { };
        public Action<string> onPurchaseFailed = a => { };

        protected override void OnAwake()
        {
            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            foreach (var shopResource in Definitions.GetAll<ShopResource>())
            {
                // IDs are lowercased before the check and the add, so an id already registered, or
                // one differing only in case, becomes a single product. Shop resources are added
                // only when they are enabled or a special offer.
                if (!builder.products.ToList().Exists(x => x.id == shopResource.InappID.ToLower()))
                {
                    if (shopResource.Enabled || shopResource.IsSpecialOffer)
                        builder.AddProduct(shopResource.InappID.ToLower(), ProductType.Consumable);
                }
            }

            foreach (var offer in Definitions.GetAll<SpecialOfferConfig>())
            {
                if (!builder.products.ToList().Exists(x => x.id == offer.InappID.ToLower()))
                    builder.AddProduct(offer.InappID.ToLower(), ProductType.Consumable);
            }
            
            foreach (var lootboxConfig in Definitions.GetAll<LootboxConfig>())
            {
                if (!builder.products.ToList().Exists(x => x.id == lootboxConfig.InappID.ToLower()))
                    builder.AddProduct(lootboxConfig.InappID.ToLower(), ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Destroy(this) removes only this component, not its GameObject. Any pending
        /// WaitForInitialize coroutine stops with it.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError(error);
            Destroy(this);
        }

        /// <summary>
        /// The receipt is parsed as a string map, and its Payload entry is parsed again to get json
        /// and signature. A missing key or bad JSON throws, and the catch reports the product id as
        /// failed. Every path returns Complete, so callers learn the outcome only through the two
        /// delegates.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("Processing purchase" + e + Environment.NewLine + e.purchasedProduct.receipt);

            try
            {
                var jsonObj = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.purchasedProduct.receipt);

                var payload = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonObj["Payload"]);

                AntiCheat.VerifyReceipt(payload["json"], payload["signature"], _appLicKey,
                    s => { AfterVerify(s, e); });
            }
            catch (Exception ex)
            {
                onPurchaseFailed(e.purchasedProduct.definition.id);
                Debug.LogError(ex);
                return PurchaseProcessingResult.Complete;
            }


            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Only ReceiptValid counts as success. Every other status reports the product id as
        /// failed.
        /// </summary>
        private void AfterVerify(ReceiptVerificationStatus status, PurchaseEventArgs evnts)
        {
            if (status == ReceiptVerificationStatus.ReceiptValid)
            {
                OnPurchaseComplete();
            }
            else
            {
                onPurchaseFailed(evnts.purchasedProduct.definition.id);
            }
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            onPurchaseFailed(i.definition.id);
            Debug.Log("Puchase failed " + i + " " + p);
        }

        /// <summary>
        /// Safe to call before initialization finishes: WaitForInitialize polls once per second
        /// until OnInitialized sets IsInitialized, then starts the purchase.
        /// </summary>
        public void Purchase(string id)
        {
            StartCoroutine(WaitForInitialize(id));
        }

        private IEnumerator WaitForInitialize(string id)
        {
            while (!IsInitialized)
            {
                Debug.Log("Wait for init");
                yield return new WaitForSeconds(1);
            }

            StoreController.InitiatePurchase(id);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            StoreController = controller;
            IsInitialized = true;
        }
    }
}
