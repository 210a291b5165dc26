// Stand-in for the Chartboost plug-in: no ad is ever shown; show calls report that nothing was shown.
using System;
using UnityEngine;

public static class Chartboost
{
    public static void CacheMoreApps()
    {
    }

    public static void ShowMoreApps()
    {
        Debug.Log("Chartboost: showMoreApps");
        ChartboostManager.OnFailToLoadMoreApps();
    }

    public static void ShowInterstitial(string location)
    {
        Debug.Log("Chartboost: showInterstitial " + location);
        ChartboostManager.OnFailToLoadInterstitial(location);
    }
}

// The plug-in's manager object in the scene: Chartboost starts with it and reports
// onInitCompleteEvent in its first Update, after every Start of the scene has run.
public class ChartboostManager : MonoBehaviour
{
    public static event Action onInitCompleteEvent;
    public static event Action didFailToLoadMoreAppsEvent;
    public static event Action<string> didFailToLoadInterstitialEvent;

    internal static void OnFailToLoadMoreApps()
    {
        if (didFailToLoadMoreAppsEvent != null)
            didFailToLoadMoreAppsEvent();
    }

    internal static void OnFailToLoadInterstitial(string location)
    {
        if (didFailToLoadInterstitialEvent != null)
            didFailToLoadInterstitialEvent(location);
    }

    private void Update()
    {
        enabled = false;
        if (onInitCompleteEvent != null)
            onInitCompleteEvent();
    }
}
