using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class IapManager : SingletonMB<IapManager>, IStoreListener
{
    #region Structures
    public delegate void PurchaseCompleteCallback(bool result, string id, string error);
    public delegate void StoreInitCallback(ProductCollection products);

    [Serializable]
    struct UnityReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }
    [Serializable]
    struct GooglePlayPayload
    {
        public string json;
        public string signature;
    }
    #endregion

    #region Events
    public event StoreInitCallback onStoreInitialized;
    public event PurchaseCompleteCallback onProductRestored;
    #endregion

    #region Fields
    [SerializeField]
    private ProductDefinition[] m_Products;
    [SerializeField]
    private GemPack[] m_Packs;
    Dictionary<string, GemPack> m_MappedPacks = new Dictionary<string, GemPack>();
    public CultureInfo currencyRegion { get; private set; }

    [SerializeField]
    private StorePopup m_StorePopup;


    private IStoreController	m_StoreController;			// The Unity Purchasing system.
    private IExtensionProvider	m_StoreExtensionProvider;	// The store-specific Purchasing subsystems.

    public ProductCollection products { get; private set; }

    private PurchaseCompleteCallback    m_PurchaseCompleteCallback;
    public  ProductDefinition[]         productDefinitionArray { get { return m_Products; } set { m_Products = value; } }
    private string                      m_PurchasingProduct;

    internal static SimulationMode simulationMode = SimulationMode.AssetsVerified;
    #endregion

    private void Awake()
    {
        currencyRegion = new CultureInfo("en-US");
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            Initialize();
        }

        // Setup menu's product string
        m_StorePopup.SetPacks(m_Packs);

        foreach (var pack in m_Packs)
        {
            m_MappedPacks.Add(pack.id.ToLower(), pack);
        }
    }

    private void Initialize()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(
                    StandardPurchasingModule.Instance());

        // Add products
        if (m_Products == null || m_Products.Length == 0)
        {
            return;
        }

        products = null;
        foreach (var product in m_Products)
        {
            builder.AddProduct(product.id, product.type);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public bool Buy(string productId, PurchaseCompleteCallback callback)
    {
        if (m_PurchasingProduct != null)
        {
            Debug.LogError("A purchase is already pending.");
            return false;
        }

        // Otherwise ...
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            // ... look up the Product reference with the general product identifier and check if it is available ...
            if (product != null && product.availableToPurchase)
            {
                m_PurchaseCompleteCallback = callback;
                m_PurchasingProduct = productId;
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect an asynchronous response.
                m_StoreController.InitiatePurchase(product);
                return true;
            }

            // Otherwise ...
            Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            if (callback != null)
            {
                string message = ("BuyProductID: FAIL. Not purchasing product, either is not found or is " +
                                                  "not available for purchase");
                callback(false, productId, message);
            }
            return false;
        }
        // Otherwise ...

        {
            Debug.LogError("BuyProductID FAIL. Not initialized.");
            if (callback != null)
            {
                callback(false, productId, "BuyProductID FAIL. Not initialized.");
            }

            return false;
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases.
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.LogError("RestorePurchases FAIL. Not initialized.");
            return;
        }

        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (!result && onProductRestored != null)
                {
                    onProductRestored(false, string.Empty, string.Empty);
                }
            });
        }
    }

    public void ShowPopup()
    {
        m_StorePopup.Show();
    }

    public GemPack GetPack(string id)
    {
        return m_MappedPacks[id.ToLower()];
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        products = m_StoreController.products;

        if (products != null && m_Products.Length > 0)
        {
            ProductDefinition productDefinition = m_Products[0];
            Product product = products.WithID(productDefinition.id);
            if (product != null)
            {
                ParseCurrencyCode(product.metadata.isoCurrencyCode);
            }
        }

        if (onStoreInitialized != null)
        {
            onStoreInitialized(m_StoreController.products);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;

        if (m_PurchasingProduct != null && CompareProductId(id, m_PurchasingProduct))
        {
            UnityReceipt unityReceipt = JsonUtility.FromJson<UnityReceipt>(args.purchasedProduct.receipt);
            string json = null;
            string sign = null;
#           if !UNITY_EDITOR && UNITY_ANDROID
            GooglePlayPayload payload = JsonUtility.FromJson<GooglePlayPayload>(unityReceipt.Payload);
            json = payload.json;
            sign = payload.signature;
#           endif
            SingletonMB<UaManager>.Instance.CompletedPurchase(id, args.purchasedProduct.metadata.isoCurrencyCode, 1, (double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.transactionID, json, sign);
            OnPurchaseComplete(true, id, string.Empty);
        }
        else {
            for (int i = 0; i < m_Products.Length; ++i)
            {
                var product = m_Products[i];
                if (CompareProductId(id, product.id))
                {
                    Debug.LogFormat("ProcessPurchase: PASS. Product: '{0}'", id);

                    if (onProductRestored != null)
                    {
                        onProductRestored(true, id, string.Empty);
                    }

                    return PurchaseProcessingResult.Complete;
                }
            }

            Debug.LogErrorFormat("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id);
            OnPurchaseComplete(false, id, "Unknown product");
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        string reason = failureReason.ToString();
        Debug.LogErrorFormat("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, reason);
        OnPurchaseComplete(false, product.definition.id, reason);
    }

    private void OnPurchaseComplete(bool result, string id, string error)
    {
        if (m_PurchaseCompleteCallback != null)
        {
            m_PurchaseCompleteCallback(result, id, error);
        }
        m_PurchaseCompleteCallback = null;
        m_PurchasingProduct = null;
    }

    void ParseCurrencyCode(string currencyCode)
    {
        currencyRegion = Array.Find(CultureInfo.GetCultures(CultureTypes.SpecificCultures), c => new RegionInfo(c.Name).ISOCurrencySymbol == currencyCode) ?? new CultureInfo("en-US");
    }

    public static bool CompareProductId(string productId, string referenceId)
    {
        return string.Equals(productId, referenceId, StringComparison.OrdinalIgnoreCase);
    }
}
