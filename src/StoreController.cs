/*
 * Connects the product catalogue to Unity IAP and keeps a local record of purchases. Start
 * registers every ContentManager product as non-consumable, loads the saved record and begins
 * initialization, after which Unity IAP calls OnInitialized, ProcessPurchase and the failure
 * handlers. A purchase unlocks the product and its related products, updates analytics and the UI,
 * and is added to the static StoreData. StoreData is written with BinaryFormatter on quit and read
 * back through a binder that admits only the store data types. The restoringPurchases flag
 * separates restored transactions from new ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using System.Linq;

// Deriving the Store class from IStoreListener enables it to receive messages from Unity Purchasing.
public class StoreController : MonoBehaviour, IStoreListener
{
    private IStoreController m_Controller;                          // Reference to the Purchasing system.
    private IAppleExtensions m_AppleExtensions;                     // Reference to Apple's specific Purchasing extension.
    private ISamsungAppsExtensions m_SamsungExtensions;             // Reference to Samsung's specific Purchasing extension.

    private bool m_IsGooglePlayStoreSelected;                       // Whether this device has GooglePlay as default store
    /// <summary>
    /// Set when a purchase starts and cleared by ProcessPurchase or OnPurchaseFailed. While it is
    /// set after initialization, BuyNonConsumable ignores new requests.
    /// </summary>
    private bool m_PurchaseInProgress = false;

    private UnityEngine.UI.Selectable m_InteractableSelectable;

    private bool m_IsSamsungAppsStoreSelected;          // Utility to detect whether or not Samsung store will be used
    public UIController uiController = null;
    /// <summary>
    /// True while incoming transactions are treated as restores: during Google Play initialization
    /// and after RestorePurchases. Restores skip analytics and the success dialog.
    /// </summary>
    private bool restoringPurchases = false;

    public void Start()
    {
        // Falls back to a UIController on the same GameObject when none has been assigned.
        if (uiController == null)
        {
            uiController = GetComponent<UIController>();
        }
        StandardPurchasingModule module = StandardPurchasingModule.Instance();

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        m_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && module.androidStore == AndroidStore.GooglePlay;
        // Each catalogue item gets one store-independent id plus its Google Play and App Store
        // ids.
        foreach (ProductItem item in ContentManager.GetProducts())
        {
            builder.AddProduct(item.GetId(), ProductType.NonConsumable, new IDs() {
                { item.GetGooglePlayId(), GooglePlay.Name },
                { item.GetAppleStoreId(), AppleAppStore.Name },
            });
        }

        // On Google Play, owned products come back through ProcessPurchase during initialization.
        // Flagging them as restores keeps them out of analytics.
        if (m_IsGooglePlayStoreSelected) {
            restoringPurchases = true;
        }

        // Loaded before Initialize because ProcessPurchase writes to data and can run during
        // initialization.
        LoadStoreData();

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
        // "Store successfully initialised"
        // Overall Purchasing system, configured with products for this application.
        m_Controller = controller;
        // Apple specific system, used to recover previous purchases.
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions> ();
        // Samsung specific system, used to recover previous purchases.
        m_SamsungExtensions = extensions.GetExtension<ISamsungAppsExtensions>();

        m_AppleExtensions.RegisterPurchaseDeferredListener (OnDeferred);

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            uiController.SyncProducts();
        }
    }

    /// <summary>
    /// The product id must be known to ContentManager. Returning Complete tells Unity IAP the
    /// purchase is finished, so it is not delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // A product has been purchased.
        Debug.Log ("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log ("Receipt: " + e.purchasedProduct.receipt);
        m_PurchaseInProgress = false;

        Product iPhone = e.purchasedProduct;
        ProductItem item = ContentManager.GetProduct(e.purchasedProduct.definition.id);
        item.Purchase(true);

        // Related items are also purchased
        List<ProductItem> relatedItems = item.GetRelatedProducts();
        foreach (ProductItem relatedItems_item in relatedItems) {
            relatedItems_item.Purchase(true);
        }

        uiController.DisableBundle();

        // Only new purchases reach analytics and the dialog. The store's localized price is passed
        // as both price values.
        if (!restoringPurchases) {
            AnalyticsController.LogPurchase(iPhone.transactionID, iPhone.receipt,
                Convert.ToDouble(iPhone.metadata.localizedPrice), Convert.ToDouble(iPhone.metadata.localizedPrice), 
                0, 0, iPhone.metadata.isoCurrencyCode, item.GetName("en"), item.GetProductType().ToString(), true);
            AnalyticsController.LogEvent("Store", "Purchase", item.GetName("en"), 1, string.Empty);

            Singleton<UIModalController>.Instance.DisplayInfoPanel(
                item.GetName(uiController.GetLocale()),
                LanguageManager.GetValue("storeModalPurchaseSuccess"),
                uiController.ReloadUI
            );
        }
        
        data.purchaser = true;
        // The id is appended even when already listed, so a restored product can appear more than
        // once.
        data.purchasedProducts.Add(e.purchasedProduct.definition.id);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed (Product item, PurchaseFailureReason reason) {
        Debug.Log ("Purchase failed: " + item.definition.id);
        Debug.Log (reason);

        ProductItem product = ContentManager.GetProduct(item.definition.id);
        AnalyticsController.LogEvent("Store", reason.ToString(), product.GetName("en"), 1, string.Empty);
        if (item != null) {
            // Uses the catalogue price rather than store metadata. A missing transaction id is
            // sent as "transaction_id" and a missing receipt as an empty string.
            AnalyticsController.LogPurchase(
                (item.transactionID == null) ? "transaction_id" : item.transactionID, 
                (!item.hasReceipt) ? string.Empty : item.receipt,
                Convert.ToDouble(product.GetPrice()), 
                Convert.ToDouble(product.GetPrice()), 
                0, 0, 
                item.metadata.isoCurrencyCode, 
                product.GetName("en"), 
                product.GetProductType().ToString(), 
                false);
        }
        
        m_PurchaseInProgress = false;
    }

    /// <summary>
    /// Only logs. m_Controller stays null, so buy and restore calls show the not-initialized
    /// dialog.
    /// </summary>
    public void OnInitializeFailed (InitializationFailureReason error) {
        // store server is not available or in-app billing is disabled
        Debug.Log ("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log ("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log ("No products available for purchase!");
                break;
        }
    }
        
    /// <summary>
    /// Ends the restore phase. Either outcome shows a dialog that reloads the UI when it closes.
    /// </summary>
    void OnTransactionsRestored (bool success) {
        Debug.Log("Transactions restored: " + success);
        restoringPurchases = false;
        if (success) {
            Singleton<UIModalController>.Instance.DisplayInfoPanel(
                LanguageManager.GetValue("storeRestoreButton"),
                LanguageManager.GetValue("storeModalRestorePurchasesSuccess"),
                uiController.ReloadUI
            );
        } else {
            Singleton<UIModalController>.Instance.DisplayInfoPanel(
                LanguageManager.GetValue("storeRestoreButton"),
                LanguageManager.GetValue("storeModalRestorePurchasesError"),
                uiController.ReloadUI
            );
        }
    }

    void OnDeferred (Product item) {
        Debug.Log ("Purchase deferred: " + item.definition.id);
    }
        
    /// <summary>
    /// On Google Play a user-started purchase ends the initialization restore phase, so its
    /// ProcessPurchase counts as a new purchase.
    /// </summary>
    public void BuyNonConsumable (string productId) {
        if (m_Controller != null && m_PurchaseInProgress) {
            return;
        }
        if (m_IsGooglePlayStoreSelected) {
            restoringPurchases = false;
        }
        if (!IsInitialized()) {
            Singleton<UIModalController>.Instance.DisplayInfoPanel(
                LanguageManager.GetValue("errorTitle"), 
                LanguageManager.GetValue("storeModalNotInitialized")
            );
            return;
        }

        Product product = m_Controller.products.WithID(productId);
        ProductItem item = ContentManager.GetProduct(product.definition.id);
        if (item != null) {
            // Checkout is logged with the catalogue price and a fixed EUR currency.
            AnalyticsController.LogCheckout(item.GetPrice(), "EUR", item.GetName("en"), item.GetProductType().ToString(), 1);
        }

        m_PurchaseInProgress = true;
        m_Controller.InitiatePurchase(product);
    }
    
    bool IsInitialized() {
        return m_Controller != null;
    }

    /// <summary>
    /// True only after initialization and when the store reports a receipt for an available
    /// product. Before initialization it is false whatever data holds.
    /// </summary>
    public bool IsProductPurchased (string productId) {
        if (IsInitialized ()) {
            Product product = m_Controller.products.WithID (productId);
            return product != null && product.availableToPurchase && product.hasReceipt;
        } 
        return false;
    }

    /// <summary>
    /// Reads the saved record rather than the store, so it can answer before initialization.
    /// </summary>
    public bool HasPurchases() {
        return (data != null) && (data.purchaser);
    }
    
    /// <summary>
    /// Uses Samsung's restore when that store is selected, and otherwise Apple's, which needs
    /// initialization. Results arrive in OnTransactionsRestored.
    /// </summary>
    public void RestorePurchases() {
        restoringPurchases = true;
        if (m_IsSamsungAppsStoreSelected) {
            m_SamsungExtensions.RestoreTransactions(OnTransactionsRestored);
        }else {
            Debug.Log("RestorePurchases");
            if (IsInitialized ()) {
                m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
            } else {
                Singleton<UIModalController>.Instance.DisplayInfoPanel(
                    LanguageManager.GetValue("errorTitle"), 
                    LanguageManager.GetValue("storeModalNotInitialized")
                );
                return;
            }
        }
    }

    public void ForceRestorePurchases() {
        RestorePurchases();
    }
        
    public void SetUIController (UIController ctrl) {
        uiController = ctrl;
    }

    /// <summary>
    /// Saved record: purchaser marks that a purchase was processed, lastChecked is current-culture
    /// DateTime text, and purchasedProducts lists the ids in arrival order.
    /// </summary>
    [Serializable]
    class StoreData {
        public bool purchaser;
        public string lastChecked;
        public List<string> purchasedProducts;

        public override string ToString() {
            string toString = base.ToString();
            toString += "[purchaser]: " + purchaser.ToString() + "\n";
            toString += "[lastChecked]: " + lastChecked + "\n";
            toString += "[purchasedProducts]: {";
            foreach(string productId in purchasedProducts) {
                toString += productId + ", ";
            }
            toString += "}\n";
            return toString;
        }
    }

    // Only lets the store data types through when reading the saved file.
    sealed class StoreDataBinder : SerializationBinder {
        /// <summary>
        /// List&lt;string&gt; keeps its items in a string array, so both types must be allowed for
        /// a StoreData to deserialize.
        /// </summary>
        static readonly Type[] allowedTypes = { typeof(StoreData), typeof(List<string>), typeof(string[]) };

        /// <summary>
        /// Resolves the assembly-qualified name and throws for any type not in the list.
        /// LoadStoreData catches that exception.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null && Array.IndexOf(allowedTypes, type) >= 0) {
                return type;
            }
            throw new SerializationException("Unexpected type in store data: " + typeName);
        }
    }

    /// <summary>
    /// ProcessPurchase only changes the record in memory, and writing happens here.
    /// </summary>
    private void OnApplicationQuit() {
        SaveStoreData();
    }

    private const string STORE_DATA_FILE = "/storeData-2.0.2.dat";
    /// <summary>
    /// Static, so every StoreController shares one record. It stays null until LoadStoreData runs.
    /// </summary>
    static StoreData data = null;

    /// <summary>
    /// File.Create truncates any existing file first. A SerializationException is logged and
    /// rethrown after the file is closed.
    /// </summary>
    public void SaveStoreData(){
        BinaryFormatter bf = new BinaryFormatter ();
        FileStream file = File.Create (Application.persistentDataPath + STORE_DATA_FILE);
        if (data != null) {
            try {
                bf.Serialize (file, data);
            } catch (SerializationException e) {
                Console.WriteLine ("Failed to serialize. Reason: " + e.Message);
                throw;
            } finally {
                file.Close ();
            }
        }
    }

    /// <summary>
    /// Starts with a fresh StoreData, so data is never null afterwards, and the binder limits what
    /// the file may contain.
    /// </summary>
    public void LoadStoreData() {
        data = new StoreData ();
        if (File.Exists(Application.persistentDataPath + STORE_DATA_FILE))
        {            
            BinaryFormatter bf = new BinaryFormatter ();
            bf.Binder = new StoreDataBinder ();
            FileStream file = File.Open (Application.persistentDataPath + STORE_DATA_FILE, FileMode.Open);
            try
            {
                data = (StoreData)bf.Deserialize (file);
                if (data == null) {
                    LoadDefaultStoreData();
                }
            } catch (Exception e) {
                Debug.Log("Failed to deserialize. Reason: " + e.Message);
                LoadDefaultStoreData();
                throw;
            } finally {
                file.Close ();
            }
        } else {
            LoadDefaultStoreData();
        }
    }

    /// <summary>
    /// Empty record: not a purchaser, no products, and lastChecked set to the current time.
    /// </summary>
    public void LoadDefaultStoreData() {
        data = new StoreData();
        data.purchaser = false;
        data.lastChecked = System.DateTime.Now.ToString();
        data.purchasedProducts = new List<string>();
    }
}
