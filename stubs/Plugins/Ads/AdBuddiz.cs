// Stand-in for the AdBuddiz plug-in: an ad is cached at init but never shown.
using System;

public static class AdBuddizManager
{
    public static event Action<string> didFailToShowAd;
    public static event Action didCacheAd;
#pragma warning disable 0067 // no ad is ever shown
    public static event Action didShowAd;
    public static event Action didHideAd;
#pragma warning restore 0067

    internal static void OnCacheAd()
    {
        if (didCacheAd != null)
            didCacheAd();
    }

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
        AdBuddizManager.OnCacheAd();
    }

    public static void showAd()
    {
        UnityEngine.Debug.Log("AdBuddiz: showAd");
        AdBuddizManager.OnFailToShowAd("no ad");
    }
}
