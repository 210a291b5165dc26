// Stand-in for the Prime31 in-app billing plug-in (cross-platform IAP): nothing is ever paid for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace P31
{
    public class IAPProduct
    {
        public string productId;
        public string price;
    }

    public static class IAP
    {
        // For tests only: when true, purchases succeed and GoogleIAB.queryInventory lists what was bought.
        public static bool testPurchasesSucceed;

        internal static List<string> m_owned = new List<string>();

        public static void init(string androidPublicKey)
        {
        }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            List<IAPProduct> products = new List<IAPProduct>();
            foreach (string sku in androidSkus)
                products.Add(new IAPProduct { productId = sku, price = string.Empty });
            completionHandler(products);
        }

        // The answer comes in the next frame, as the store's would.
        public static void purchaseConsumableProduct(string productId, Action<bool> completionHandler)
        {
            bool succeeded = testPurchasesSucceed;
            if (succeeded)
                m_owned.Add(productId);
            new GameObject("IAP purchase").AddComponent<PurchaseAnswer>().Set(completionHandler, succeeded);
        }

        private class PurchaseAnswer : MonoBehaviour
        {
            private Action<bool> m_handler;
            private bool m_succeeded;

            public void Set(Action<bool> handler, bool succeeded)
            {
                m_handler = handler;
                m_succeeded = succeeded;
            }

            private void Update()
            {
                Destroy(gameObject);
                m_handler(m_succeeded);
            }
        }
    }
}
