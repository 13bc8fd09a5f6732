/*
 * Sets up Unity IAP with a fixed catalogue of consumable products and routes completed purchases
 * to game reactions. Start runs InitializePurchasing only while no store controller exists. That
 * method fills both amount tables, registers every key plus the wheel id with the builder, and
 * starts the asynchronous UnityPurchasing initialization with this object as listener.
 * OnInitialized later stores the controller and extension provider. Both references are static, so
 * they are shared by every Purchaser. BuyItem, GetLocalizedPrice and RestorePurchases only act
 * once both are set. ProcessPurchase maps a product id to the premium event or a currency reward
 * window.
 */
using System;
using System.Collections.Generic;
using Sniper.Controllers;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Sniper.Misc
{
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Raised from ProcessPurchase when the wheel product is bought; stays silent if nobody
        /// subscribed.
        /// </summary>
        public static event Action PremiumBought;
        /// <summary>
        /// Assigned only inside InitializePurchasing, so it stays null if Start found the store
        /// already initialized.
        /// </summary>
        public static Purchaser Instance
        {
            get;
            private set;
        }

        private void Start()
        {
            if (_storeController == null)
            {
                InitializePurchasing();
            }
        }

        private void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            // Maps product ids to the coin amount granted. The same keys double as the product ids
            // registered with the store.
            _androidCurrencyIds = new Dictionary<string, int>();
            _androidCurrencyIds.Add("cur_1k", 1000);
            _androidCurrencyIds.Add("cur_5k", 5000);
            _androidCurrencyIds.Add("cur_30k", 30000);
            _androidCurrencyIds.Add("cur_120k", 120000);
            _androidCurrencyIds.Add("cur_250k", 250000);

            // Maps product ids to the amount granted in CurrencyType.dollars.
            _androidSuperCurrencyIds = new Dictionary<string, int>();
            _androidSuperCurrencyIds.Add("scur_5", 5);
            _androidSuperCurrencyIds.Add("scur_10", 10);
            _androidSuperCurrencyIds.Add("scur_50", 50);
            _androidSuperCurrencyIds.Add("scur_150", 150);
            _androidSuperCurrencyIds.Add("scur_400", 400);
            _androidSuperCurrencyIds.Add("scur_1k", 1000);

            wheelID = "wheel";

            Instance = this;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var item in _androidCurrencyIds.Keys)
            {
                builder.AddProduct(item, ProductType.Consumable);
            }

            foreach (var item in _androidSuperCurrencyIds.Keys)
            {
                builder.AddProduct(item, ProductType.Consumable);
            }

            builder.AddProduct(wheelID, ProductType.Consumable);
            // Asynchronous: the outcome arrives through OnInitialized or OnInitializeFailed on
            // this instance.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Both references come from OnInitialized together, so this is false until store
        /// initialization succeeds.
        /// </summary>
        private bool IsInitialized()
        {
            return _storeController != null && _storeExtensionProvider != null;
        }

        /// <summary>
        /// Returns an empty string before initialization so callers can still show a label.
        /// </summary>
        public string GetLocalizedPrice(string itemID)
        {
            if (IsInitialized())
            {
                return _storeController.products.WithID(itemID).metadata.localizedPriceString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Logs an error instead of throwing when the store is not ready, the id is empty, or the
        /// product cannot be bought. A started purchase finishes later in ProcessPurchase or
        /// OnPurchaseFailed.
        /// </summary>
        public void BuyItem(string itemID)
        {
            if (IsInitialized())
            {
                if (!string.IsNullOrEmpty(itemID))
                {
                    var product = _storeController.products.WithID(itemID);
                    if (product != null && product.availableToPurchase)
                    {
                        _storeController.InitiatePurchase(product);
                    }
                    else
                    {
                        Debug.LogError("BuyProduct failed: not found or not available.");
                    }
                }
                else
                {
                    Debug.LogError("No such product with id: " + itemID);
                }
            }
            else
            {
                Debug.LogError("BuyProduct failed. Not initalized.");
            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.LogError("Restore failed: store not initialized.");
                return;
            }

            // Only Apple platforms get the restore call. The callback just logs, because restored
            // items are delivered through ProcessPurchase.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions(result =>
                {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.LogWarning("Restore is not supported on this platform: " + Application.platform);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;
            Debug.Log("Purchaser initialized.");
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("Could not init purchaser: " + error);
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.LogError("Purchase failed, product: " + i.definition.storeSpecificId + ", reason: " + p);
        }

        /// <summary>
        /// Checks the wheel id first, then coins, then dollars. Buying "cur_5k" opens the
        /// ItemRecieved window with coins, 5000 and the "in_app" source tag. Unknown ids are only
        /// logged.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var id = e.purchasedProduct.definition.id;
            if (id == wheelID)
            {
                if (PremiumBought != null)
                {
                    PremiumBought();
                }
            }
            else if (_androidCurrencyIds.ContainsKey(id))
            {
                MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved,MenuManager.WindowShowMode.OnTopOfPrevious, new object[] { CurrencyType.coins, _androidCurrencyIds[id], "in_app" });
            }
            else if (_androidSuperCurrencyIds.ContainsKey(id))
            {
                MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, new object[] { CurrencyType.dollars, _androidSuperCurrencyIds[id], "in_app" });
            }
            else
            {
                Debug.LogError("Product " + id + " not found");
            }

            // Complete is returned for every id, unknown ones included, so Unity IAP treats each
            // transaction as finished and does not deliver it again.
            return PurchaseProcessingResult.Complete;
        }

        private static IStoreController _storeController;
        private static IExtensionProvider _storeExtensionProvider;
        private Dictionary<string, int> _androidCurrencyIds;
        private Dictionary<string, int> _androidSuperCurrencyIds;
        private string wheelID;
    }
}
