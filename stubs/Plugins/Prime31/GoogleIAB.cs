// Stand-in for the Prime31 in-app billing plug-in (Google Play part): inventory and consumption.
using System;
using System.Collections.Generic;

namespace P31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased
        }

        public string productId;
        public GooglePurchaseState purchaseState;
    }

    public class GoogleSkuInfo
    {
    }

    public static class GoogleIABManager
    {
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

        internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases)
        {
            if (queryInventorySucceededEvent != null)
                queryInventorySucceededEvent(purchases, new List<GoogleSkuInfo>());
        }
    }

    public static class GoogleIAB
    {
        // Answers only while IAP.testPurchasesSucceed is on, listing the asked SKUs bought and not yet consumed.
        public static void queryInventory(string[] skus)
        {
            if (!IAP.testPurchasesSucceed)
                return;
            List<GooglePurchase> purchases = new List<GooglePurchase>();
            foreach (string sku in IAP.m_owned)
            {
                if (Array.IndexOf(skus, sku) >= 0)
                    purchases.Add(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
            }
            GoogleIABManager.OnQueryInventorySucceeded(purchases);
        }

        public static void consumeProduct(string productId)
        {
            IAP.m_owned.Remove(productId);
        }
    }
}
