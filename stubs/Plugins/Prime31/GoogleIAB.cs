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
        /// <summary>
        /// Handlers are dropped and never run; Prime31 raises this after inventory queries.
        /// </summary>
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent { add { } remove { } }
    }

    public static class GoogleIAB
    {
        public static void consumeProduct(string productId)
        {
        }
    }
}
