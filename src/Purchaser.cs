/*
 * Connects to Unity Purchasing with every id in nonConsumables registered as a non-consumable
 * product, starts purchases, and answers the store callbacks. The store controller and extension
 * provider are static, so one successful initialization serves every instance and later scene
 * loads, and IsInitialized only reports true once OnInitialized has stored both. A finished
 * purchase is checked with CrossPlatformValidator; a valid receipt clears GameManager.a_s and
 * hides game.a_sB, while a failed check shows game.info with game.buttons hidden. The popup
 * reports back through onPopupResult, which shows the buttons again.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener, PopupDialog.Listener
{
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Product ids set in the inspector; the same list is used both to register products and to
    /// recognise them in ProcessPurchase.
    /// </summary>
    public string[] nonConsumables;

    GameManager game;

    // Use this for initialization
    void Start()
    {
        game = GetComponent<GameManager>();
        // Skipped when an earlier instance already received a controller, because the static
        // fields outlive this component.
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // remove adds
        foreach (string nonConsumable in nonConsumables)
        {
            builder.AddProduct(nonConsumable, ProductType.NonConsumable);
        }

        // Initialization is asynchronous: OnInitialized or OnInitializeFailed is called later, and
        // until then IsInitialized stays false.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyNonConsumable(string id)
    {
        BuyProductID(id);
    }

    void BuyProductID(string productId)
    {
        // When purchasing is not ready, this starts initialization and buys nothing; the caller
        // has to request the purchase again afterwards.
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            // ... initialize first
            InitializePurchasing();
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases.
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases
                // are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Ordinal comparison: ids match only when every character is identical, with case kept.
    /// </summary>
    bool stringsEquals(string s1, string s2)
    {
        return string.Equals(s1, s2, StringComparison.Ordinal);
    }

    private bool isNonConsumable(string productId)
    {
        foreach (string id in nonConsumables)
        {
            if (stringsEquals(id, productId))
            {
                return true;
            }
        }
        return false;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {

        // Test whether the purchase is a non-consumable product
        if (isNonConsumable(args.purchasedProduct.definition.id))
        {
            // Stays false unless a receipt for a listed product is found, so a validation
            // exception also ends in the failure popup.
            bool isValidPurchase = false;

            // Built with the tangle data and this app's identifier; Validate throws
            // IAPSecurityException when a receipt does not check out.
            CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                                                   AppleTangle.Data(), Application.identifier);

            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(args.purchasedProduct.receipt);
                // Look for a receipt of a non-consumable product
                foreach (IPurchaseReceipt r in result)
                {
                    // Only Google Play receipts whose product id appears in nonConsumables mark
                    // the purchase valid.
                    if (r is GooglePlayReceipt)
                    {
                        GooglePlayReceipt g = r as GooglePlayReceipt;
                        if (isNonConsumable(g.productID))
                        {
                            isValidPurchase = true;
                        }
                    }
                }

            }
            catch (IAPSecurityException s)
            {
                Debug.Log(s.Message);
            }
            
            if(isValidPurchase)
            {
                // Same outcome as a DuplicateTransaction failure: the flag is cleared and the a_sB
                // object hidden.
                GameManager.a_s = false;
                game.a_sB.SetActive(false);
            }
            else
            {
                showInfo("Receipt validation failed.");
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// A cancelled purchase is silent, a duplicate transaction is treated as already owned, and
    /// every other reason is shown in the popup.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        switch (failureReason)
        {
            case PurchaseFailureReason.UserCancelled:
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                GameManager.a_s = false;
                game.a_sB.SetActive(false);
                break;
            default:
                showInfo(String.Format("PurchaseFailureReason: {0}", failureReason));
                break;
        }
    }

    public void onPopupResult(int data, bool result)
    {
        // Any answer restores the buttons that showInfo hid; the data and result values are not
        // used.
        game.buttons.SetActive(true);
    }

    void showInfo(string s)
    {
        // Hidden until the popup reports back, because this object is passed as the popup's
        // listener.
        game.buttons.SetActive(false);
        PopupDialog info = game.info;
        info.show(this, 0, "Purchase Failed", s);
        // The shift adds up on every call; PopupDialog.resetPosition returns the panel to where it
        // started.
        info.transform.Translate(0f, -75f, 0f);
        info.enableHelp(false);
        StartCoroutine(showPanel(info));
    }

    /// <summary>
    /// Shows the panel for one frame while it is moved 1000 units along each axis, then hides it
    /// and moves it back. After one more frame it is shown again at its real position.
    /// </summary>
    IEnumerator showPanel(PopupDialog popup)
    {
        Transform trf = popup.transform;
        GameObject go = popup.gameObject;
        trf.position += Vector3.one * 1000;
        go.SetActive(true);
        yield return null;
        go.SetActive(false);
        trf.position -= Vector3.one * 1000;
        yield return null;
        go.SetActive(true);
    }
}
