// Stand-in for the Prime31 in-app billing plug-in (cross-platform IAP): nothing is ever paid for.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace P31
{
    public class IAPProduct
    {
    }

    public static class IAP
    {
        // For tests only: when true, purchases succeed.
        public static bool testPurchasesSucceed;

        public static void init(string androidPublicKey)
        {
        }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            List<IAPProduct> products = new List<IAPProduct>();
            foreach (string sku in androidSkus)
                products.Add(new IAPProduct());
            completionHandler(products);
        }

        // The answer comes in the next frame, as the store's would.
        public static void purchaseConsumableProduct(string productId, Action<bool> completionHandler)
        {
            new GameObject("IAP purchase").AddComponent<PurchaseAnswer>().Set(completionHandler, testPurchasesSucceed);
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
