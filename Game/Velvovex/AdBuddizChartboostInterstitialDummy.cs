/*
 * Each helper keeps the caller's callback in a static field, hooks the plug-in's events, then asks
 * the plug-in to show. Whichever hooked event fires first unhooks its handlers, clears the field
 * and only then calls the saved callback, so a later event finds nothing to call. Each helper
 * holds one callback, so a second open before the first reports replaces it.
 */
using System;

namespace Velvovex
{
    // Bridges AdServer to the Chartboost and AdBuddiz plug-ins. Each open call reports back once through onClose:
    // true when a shown ad was closed, false when nothing was shown.
    public static class AdBuddizChartboostInterstitialDummy
    {
        public static bool HasAdBuddiz
        {
            get { return true; }
        }

        public static bool HasChartboost
        {
            get { return true; }
        }

        public static class ChartBoostHelper
        {
            private const string LOCATION = "Default";

            /// <summary>
            /// Set by OpenInterstitial; null while no interstitial is waiting for its report.
            /// </summary>
            static Action<bool> onCloseCallback;
            /// <summary>
            /// Becomes true once the more-apps load-failure event has fired; nothing here sets it
            /// back to false.
            /// </summary>
            static bool moreAppsClosed;

            public static void OpenInterstitial(Action<bool> onClose)
            {
                onCloseCallback = onClose;
                // Only the load-failure event is hooked here, and it reports false.
                ChartboostManager.didFailToLoadInterstitialEvent += OnFailToLoadInterstitial;
                Chartboost.ShowInterstitial(LOCATION);
            }

            /// <summary>
            /// Unhooks both handlers and drops the waiting callback, so a pending open never
            /// reports.
            /// </summary>
            public static void Stop()
            {
                ChartboostManager.didFailToLoadInterstitialEvent -= OnFailToLoadInterstitial;
                ChartboostManager.didFailToLoadMoreAppsEvent -= OnMoreAppsClosed;
                onCloseCallback = null;
            }

            public static bool CanCloseMoreApps()
            {
                return moreAppsClosed;
            }

            public static void OpenMoreApps()
            {
                ChartboostManager.didFailToLoadMoreAppsEvent += OnMoreAppsClosed;
                Chartboost.ShowMoreApps();
            }

            static void OnFailToLoadInterstitial(string location)
            {
                ChartboostManager.didFailToLoadInterstitialEvent -= OnFailToLoadInterstitial;
                // Copied and cleared before the call, so a callback that opens another
                // interstitial keeps its new callback.
                Action<bool> onClose = onCloseCallback;
                onCloseCallback = null;
                if (onClose != null)
                    onClose(false);
            }

            static void OnMoreAppsClosed()
            {
                ChartboostManager.didFailToLoadMoreAppsEvent -= OnMoreAppsClosed;
                moreAppsClosed = true;
            }
        }

        public static class AdBuddizHelper
        {
            static Action<bool> onCloseCallback;

            public static void OpenInterstitial(Action<bool> onClose)
            {
                onCloseCallback = onClose;
                AdBuddizManager.didFailToShowAd += OnFailToShowAd;
                // Both events are hooked and Close unhooks both, so the first of failure or hide
                // decides the result.
                AdBuddizManager.didHideAd += OnHideAd;
                AdBuddizBinding.showAd();
            }

            static void OnFailToShowAd(string error)
            {
                Close(false);
            }

            static void OnHideAd()
            {
                Close(true);
            }

            static void Close(bool shown)
            {
                AdBuddizManager.didFailToShowAd -= OnFailToShowAd;
                AdBuddizManager.didHideAd -= OnHideAd;
                Action<bool> onClose = onCloseCallback;
                onCloseCallback = null;
                if (onClose != null)
                    onClose(shown);
            }
        }
    }
}
