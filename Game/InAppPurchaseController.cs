using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System;
using UnityEngine;
using P31;

/// <summary>
/// Bridges the game to the store plugin: it requests product data for m_skus, reports a consumable
/// purchase through a stored callback, and replays owned purchases to the matching buttons.
/// </summary>
public class InAppPurchaseController : Singleton<InAppPurchaseController> {
    
    public string[] m_skus;
    
    public GuiPopupWindow popupWindow;
	public GuiInAppButton[] m_inAppButtons;

    bool m_isBillingSupported;

    void Start()
    {
        string publicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
        IAP.init(publicKey);

       // RequestProducts runs half a second after init and is invoked by name, so renaming it
       // breaks this call without a compile error.
       Invoke("RequestProducts", 0.5f);


        GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;


    }

    //Request information about the products from the app store
    void RequestProducts()
    {
        // The same SKU array fills both product lists, so every id in m_skus must exist under the
        // same name in each store.
        IAP.requestProductData(m_skus, m_skus, OnRequestCompleted);
    }

    void OnApplicationQuit()
    {
    }

    bool m_isPurchasing;
    System.Action<string, bool> m_purchaseCallback;
    string m_processingProductId;

    public bool PurchaseProduct(int index, System.Action<string, bool> purchaseCallback)
    {
        Debug.Log("[InAppPurchaseController] PurchaseProduct: " + index);

        if (!m_isPurchasing)
        {
            string productId = string.Empty;
            // index must be within m_skus, or this throws before any purchase starts.
            productId = m_skus[index];
            Debug.Log("[InAppPurchaseController] PurchaseProduct: " + productId);
            IAP.purchaseConsumableProduct(productId, OnPurchasedConsumableProduct);

            // OnPurchasedConsumableProduct reports this callback and product id, then clears the
            // callback so it fires once.
            m_purchaseCallback = purchaseCallback;
            m_processingProductId = productId;

            return true;
        }

        return false;
    }

    //Called when the products information has been received from the store
    void OnRequestCompleted(List<IAPProduct> products)
    {
        //We can use this callback to show lists of products or set up information in the game by looking at
        //the data in 'products'.
        Debug.Log("[InAppPurchaseController] OnRequestCompleted count:" + products);
    }

    //Called when the purchase of the consumable product has completed, returns whether it succeeded or not
    void OnPurchasedConsumableProduct(bool succeeded)
    {
        Debug.Log("[InAppPurchaseController] OnPurchasedConsumableProduct: " + succeeded);

        if (m_purchaseCallback != null)
        {
            m_purchaseCallback(m_processingProductId, succeeded);
            m_purchaseCallback = null;
        }

        m_isPurchasing = false;
    }

    void OnQueryInventorySucceededEvent(List<GooglePurchase> purchaes, List<GoogleSkuInfo> skus)
    {
        Debug.Log("[InAppPurchaseController] OnQueryInventorySucceededEvent");

        foreach (GooglePurchase purchase in purchaes)
        {
            if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                foreach (GuiInAppButton _InAppButton in m_inAppButtons)
                {
                    // Buttons map to SKUs through m_productIndex, which must be a valid index into
                    // m_skus; only the first matching button is credited.
                    if (m_skus[_InAppButton.m_productIndex] == purchase.productId)
                    {
                        _InAppButton.Purchase();
                        break;
                    }
                }
            }
            // Every listed purchase is consumed whatever its state, not only the Purchased ones
            // credited above.
            GoogleIAB.consumeProduct(purchase.productId);
        }
    }
}
