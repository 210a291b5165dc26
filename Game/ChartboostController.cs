/*
 * Bridges the game to its ad SDKs. The IsEnabled flag drives the ad server's periodic
 * interstitials. Start hooks up the AdBuddiz events, whose handlers are empty, initializes
 * AdBuddiz, and waits for Chartboost init so that it can cache More Apps. UpdateQuit is the
 * quit-time check that decides whether a shown interstitial consumes the quit.
 */
using UnityEngine;

public class ChartboostController : Singleton<ChartboostController>
{
	public bool IsEnabled
	{
		get
		{
			return m_isEnabled;
		}
		set
		{
			// Writing the flag also sets the plain, tap and time periodic interstitial modes
			// together, so one assignment turns all three on or off.
			m_isEnabled = value;

            Velvovex.AdServer.EnableShowPeriodicInterstitial = m_isEnabled;
            Velvovex.AdServer.EnableShowTapPeriodicInterstitial = m_isEnabled;
            Velvovex.AdServer.EnableShowTimePeriodicInterstitial = m_isEnabled;
		}
	}
	
    [HideInInspector]
    public bool isShowenWhenQuit;

    private bool m_isEnabled;
    private bool m_isShowDelay;
    private int m_tapCount;
    private float showTime;
    private bool m_isShowedAdBuddiz;
    private bool m_isShowedAdBuddizWhenStart;
    private UICamera m_uiCamera;
	
    // Use this for initialization
    private void Start()
    {
        AdBuddizManager.didFailToShowAd += DidAdBuddizFailToShowAd;
        AdBuddizManager.didCacheAd += DidCacheAd;
        AdBuddizManager.didShowAd += DidAdBuddizShowAd;
        AdBuddizManager.didHideAd += DidAdBuddizHideAd;
        // Handlers are attached before init() so that callbacks raised during initialization reach
        // them.
        AdBuddizBinding.init();

        ChartboostManager.onInitCompleteEvent += OnInitChartboostCompleteEvent;
    }

    private void DidAdBuddizFailToShowAd(string AdBuddizError)
    {
    }
    
    private void DidCacheAd()
    {
    }

    private void DidAdBuddizShowAd()
    {
    }

    private void DidAdBuddizHideAd()
    {
    }

    private void OnInitChartboostCompleteEvent()
    {
        Chartboost.CacheMoreApps();
    }

    public bool UpdateQuit()
    {
        // Returns true only when ads are enabled and OnCloseInterstitial reports true. Otherwise
        // an enabled controller requests the "end" interstitial, and any other path returns false.
        if (m_isEnabled)
        {
            if (Velvovex.AdServer.OnCloseInterstitial())
            {
                return true;
            }
            Velvovex.AdServer.ShowInterstitial("end", null);
        }
        return false;
    }

    public void ShowMoreAppsWhenRequestUser()
    {
        // Requests a fresh cache right before showing, in addition to the cache made when
        // Chartboost init completes.
        Chartboost.CacheMoreApps();
        Chartboost.ShowMoreApps();
    }
}
