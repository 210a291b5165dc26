using System;

namespace Velvovex
{
    // No AdMob plug-in is installed: an interstitial is reported as not shown at once.
    public static class AdMobDummy
    {
        public static class AdMobPlugin
        {
            public static void OpenInterstitial(Action<bool> onClose)
            {
                onClose(false);
            }
        }
    }
}
