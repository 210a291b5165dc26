/*
 * Drives the game through PartTest's simulated player and checks what the ad layer records:
 * network names in Ads, the banner string, opened URLs and log lines. StartWithScreenAds seeds a
 * cached properties file and starts offline, so AdServer.ShowInterstitial can then be called
 * directly by screen-ad name. Tests that count tap or time interstitials wait 2 s after Start
 * before WatchAds, past the 1.5 s by which the first test sees the startup ad.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using AdServer = Velvovex.AdServer;

// Ads, the hot link and cross-promotion, and analytics.
public class AdsTests : PartTest
{
	/// <summary>
	/// Packed is the hot-link URL from the packed properties file, and Served is the one the server
	/// sends, which the cached copy then keeps.
	/// </summary>
	private const string Packed = "https://store.example/apps/default";
	private const string Served = "https://store.example/apps/hotlink";

	// An offline run on a cached copy of the properties holding these screen ads; online again for the calls that follow.
	private void StartWithScreenAds(string screenAds)
	{
		Directory.CreateDirectory(Path.Combine(DataPath, "1d"));
		// The file must exist before StartOffline reads it, and each screen-ad entry has a name,
		// enable, type and an optional info object.
		File.WriteAllText(Path.Combine(DataPath, "1d", "_p"), "{ \"screenads\": [" + screenAds + "] }");
		StartOffline();
		Engine.InternetReachable = true;
		WatchAds();
	}

	private void Tap(int times)
	{
		for (int i = 0; i < times; i++)
			Player.Tap(700f, 500f);
	}

	[Fact]
	public void StartupAdGoesThroughTheNetworksAndBannersFollowStoreAndMiniGame()
	{
		Start();
		WatchAds();
		Player.Wait(0.5f);
		Assert.Empty(Ads);
		Player.Wait(1f);
		// The list is sorted because the check does not care which network was recorded first.
		Ads.Sort();
		Assert.Equal(new string[] { "AdBuddiz", "Chartboost" }, Ads);
		Assert.Equal("ClosedStore", Banners());
		Click("MoneyBar");
		// Opening the store adds ShowedStore to the banner string, a tap removes it again, and
		// starting the ragdoll mini-game adds RagdollGame.
		Assert.Equal("ClosedStore ShowedStore", Banners());
		Tap(1);
		Assert.Equal("ClosedStore", Banners());
		Click("MiniGamesButton", "RagdollGameButton", "PlayButton");
		Assert.Equal("ClosedStore RagdollGame", Banners());
	}

	[Fact]
	public void BannersAreHiddenDuringTheTutorial()
	{
		Start(true);
		Assert.Equal("ClosedStore Hide", Banners());
		Restart();
		Assert.Equal("ClosedStore", Banners());
	}

	[Fact]
	public void PropertiesComeFromThePackedFileThenTheServerThenTheCachedCopy()
	{
		StartOffline();
		Click("HotLinkButton");
		Engine.InternetReachable = true;
		Player.Wait(1f);
		Click("HotLinkButton");
		Engine.Quit();
		StartOffline();
		Click("HotLinkButton");
		// The first offline run uses the packed file, a second online opens the server's URL, and
		// the next offline run opens it again from the cached copy.
		Assert.Equal(new string[] { Packed, Served, Served }, OpenedUrls);
	}

	[Fact]
	public void TheSixteenthTapOpensAnInterstitial()
	{
		Start();
		Player.Wait(2f);
		WatchAds();
		Tap(15);
		Assert.Empty(Ads);
		Tap(1);
		Assert.Single(Ads);
		// The server's fractional weights share the ads between the networks.
		Tap(16 * 19);
		Assert.Equal(20, Ads.Count);
		Assert.Contains("Chartboost", Ads);
		Assert.Contains("AdBuddiz", Ads);
	}

	[Fact]
	public void AnIntervalInterstitialOpensOnceSixtySecondsHavePassed()
	{
		Start();
		Player.Wait(2f);
		WatchAds();
		// At 2 + 57.5 = 59.5 s there is no ad yet, and one more second passes the 60 s interval.
		Player.Wait(57.5f);
		Assert.Empty(Ads);
		Player.Wait(1f);
		Assert.Single(Ads);
	}

	[Fact]
	public void CustomInterstitialShowsOnTheFirstOfEveryThreeCalls()
	{
		StartWithScreenAds("{ \"name\": \"bonus\", \"enable\": 1, \"type\": 1, \"info\": { \"everycall\": 3 } }");
		List<bool> shown = new List<bool>();
		for (int i = 0; i < 7; i++)
			shown.Add(AdServer.ShowInterstitial("bonus", null));
		// With everycall 3 the ad shows on calls 1, 4 and 7, so seven calls give three ads.
		Assert.Equal(new bool[] { true, false, false, true, false, false, true }, shown);
		Assert.Equal(3, Ads.Count);
	}

	[Fact]
	public void ReservedAndDisabledScreenAdsAreNeverShownByName()
	{
		StartWithScreenAds("{ \"name\": \"end\", \"enable\": 1, \"type\": 1 }, { \"name\": \"off\", \"type\": 1 }, { \"name\": \"on\", \"enable\": 1, \"type\": 1 }");
		// "end" is refused even though it is enabled, "off" has no enable field, and "missing" is
		// not in the list.
		Assert.False(AdServer.ShowInterstitial("end", null));
		Assert.False(AdServer.ShowInterstitial("off", null));
		Assert.False(AdServer.ShowInterstitial("missing", null));
		Assert.Empty(Ads);
		Assert.True(AdServer.ShowInterstitial("on", null));
		Assert.Single(Ads);
	}

	[Fact]
	public void QueueTriesChartboostThenAdBuddizWhileOneTriesBothInRandomOrder()
	{
		StartWithScreenAds("{ \"name\": \"queue\", \"enable\": 1, \"type\": 3, \"info\": { \"showtype\": 1 } }, { \"name\": \"one\", \"enable\": 1, \"type\": 3 }");
		for (int i = 0; i < 10; i++)
			AdServer.ShowInterstitial("queue", null);
		// Each showtype 1 call records both networks, Chartboost first, so 10 calls give 20
		// entries that alternate.
		Assert.Equal(20, Ads.Count);
		for (int i = 0; i < 20; i++)
			Assert.Equal(i % 2 == 0 ? "Chartboost" : "AdBuddiz", Ads[i]);
		Ads.Clear();
		int adBuddizFirst = 0;
		for (int i = 0; i < 20; i++)
		{
			AdServer.ShowInterstitial("one", null);
			Assert.Equal(2 * i + 2, Ads.Count);
			Assert.NotEqual(Ads[2 * i], Ads[2 * i + 1]);
			adBuddizFirst += Ads[2 * i] == "AdBuddiz" ? 1 : 0;
		}
		// Each call to "one" records two different networks, and across 20 calls both orders must
		// appear at least once.
		Assert.InRange(adBuddizFirst, 1, 19);
	}

	[Fact]
	public void PaidNoAdsStopsTapAndTimeInterstitialsAndTheQuitCheckForGood()
	{
		Start();
		Player.Wait(2f);
		P31.IAP.testPurchasesSucceed = true;
		try
		{
			Click("MoneyBar", "MoneyButton", "BuyMoneyButton", "NoAdsButton");
		}
		finally
		{
			// The flag is static, so it is reset even if the click chain throws, and later tests
			// do not get purchases that succeed.
			P31.IAP.testPurchasesSucceed = false;
		}
		Assert.Equal(1100, Money);
		WatchAds();
		Tap(20);
		// Twenty taps pass the sixteen-tap count and 61 s pass the 60 s interval, yet no
		// interstitial is recorded.
		Player.Wait(61f);
		Assert.Empty(Ads);
		Player.Key(KeyCode.Escape);
		Assert.Equal("PopupWindow PWT_QUIT", Popup());
		Restart();
		Assert.False(SaveController.Instance.IsEnableAds);
		Assert.Equal("ClosedStore Hide", Banners());
	}

	[Fact]
	public void HotLinkMoreAppsAndASharedScreenshot()
	{
		Start();
		Player.Wait(1f);
		Assert.Contains("hot link icon loaded", Player.Show());
		Click("HotLinkButton");
		Assert.Equal(new string[] { Served }, OpenedUrls);
		bool isMoreApps = false;
		// The handler is subscribed before the click, because the more-apps request shows up
		// through Chartboost's fail-to-load event.
		ChartboostManager.didFailToLoadMoreAppsEvent += () => isMoreApps = true;
		Click("MoreAppsButton");
		Assert.True(isMoreApps);
		Assert.True(Logged("Flurry: Open_AppWall"));
		PlayToResult();
		Click("ScreenshotButton");
		Player.Wait(0.5f);
		Assert.True(File.Exists(Path.Combine(DataPath, "screenshot.png")));
		Assert.Equal("PopupWindowShareScreenshot", Popup());
		Click("ShareButton");
		Player.Wait(1.5f);
		Assert.True(Logged("[FacebookController] PostImage"));
		Assert.True(Logged("not logged in"));
	}

	[Fact]
	public void FlurryLogsStartStoreEarnedMoneyWithTheSessionAndTheEnd()
	{
		Start();
		Restart();
		Player.Wait(2f);
		Assert.True(Logged("Flurry: Start_Application"));
		Click("MoneyBar", "Knife");
		Assert.True(Logged("Flurry: Open_Store"));
		Tap(1);
		Player.Wait(1.5f);
		Assert.True(MoneyBar.Instance.moneyEarned > 0);
		Player.Key(KeyCode.Escape);
		Player.Key(KeyCode.Escape);
		// The money event carries moneyEarned once the two Escape presses are done.
		Assert.True(Logged("Flurry: Money 1=" + MoneyBar.Instance.moneyEarned));
		Engine.Quit();
		Assert.True(Logged("Flurry: EndSession"));
	}
}
