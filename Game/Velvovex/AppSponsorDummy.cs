using System;

namespace Velvovex
{
    // No AppSponsor plug-in is installed: an interstitial is reported as not shown at once.
    public static class AppSponsorDummy
    {
        public static class AppSponsorPlugin
        {
            public static void OpenInterstitial(Action<bool> onClose)
            {
                onClose(false);
            }
        }
    }
}
