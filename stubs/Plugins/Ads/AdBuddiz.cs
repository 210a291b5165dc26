// Stand-in for the AdBuddiz plug-in: no ad is ever cached or shown.
using System;

public static class AdBuddizManager
{
    public static event Action<string> didFailToShowAd;
#pragma warning disable 0067 // no ad is ever cached or shown
    public static event Action didCacheAd;
    public static event Action didShowAd;
    public static event Action didHideAd;
#pragma warning restore 0067

    internal static void OnFailToShowAd(string error)
    {
        if (didFailToShowAd != null)
            didFailToShowAd(error);
    }
}

public static class AdBuddizBinding
{
    public static void init()
    {
    }

    public static void showAd()
    {
        UnityEngine.Debug.Log("AdBuddiz: showAd");
        // Every call reports failure with "no ad" in this stub, unlike AdBuddiz, which shows an
        // ad.
        AdBuddizManager.OnFailToShowAd("no ad");
    }
}
