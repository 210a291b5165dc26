using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Steps the part tests share: starting on saved prefs or offline, clicking through screens, watching the ad networks.
public abstract class PartTest : GameTest
{
	protected readonly List<string> Ads = new List<string>();

	protected int Money
	{
		get { return MoneyBar.Instance.money; }
	}

	// A later run on saved data that holds the given prefs.
	protected void StartWith(params object[] prefs)
	{
		SavePrefs(prefs);
		Start();
	}

	// A later run with no internet from the first frame on.
	protected void StartOffline()
	{
		SavePrefs("WasBriefing", 1);
		Scene = SceneBuilder.Load(DataPath);
		Engine.InternetReachable = false;
		Player = new Player(Scene);
		Engine.Frame();
	}

	// Clicks each named UI object in turn, giving tweens and delayed closes time to finish.
	protected void Click(params string[] names)
	{
		foreach (string name in names)
		{
			Assert.True(Player.Click(name), name + " is not on the screen: " + string.Join(" ", Player.Clickable()));
			Player.Wait(0.4f);
		}
	}

	protected string Popup()
	{
		string show = Player.Show();
		int at = show.IndexOf("popup ") + 6;
		return show.Substring(at, show.IndexOf('\n', at) - at);
	}

	protected string Banners()
	{
		List<string> names = new List<string>();
		foreach (GameObject anchor in Scene.BannerAnchors)
		{
			if (anchor.activeSelf)
				names.Add(anchor.name.Replace("BannerAnchor", string.Empty));
		}
		return string.Join(" ", names);
	}

	// Records every interstitial the ad network stand-ins are asked for.
	protected void WatchAds()
	{
		ChartboostManager.didFailToLoadInterstitialEvent += location => Ads.Add("Chartboost");
		AdBuddizManager.didFailToShowAd += error => Ads.Add("AdBuddiz");
	}

	// Opens the ragdoll mini-game from the panel and plays until the result window counts up.
	protected void PlayToResult()
	{
		Click("MiniGamesButton", "RagdollGameButton", "PlayButton");
		for (int i = 0; i < 200 && Scene.PopupWindowMiniGame.currentWindowName != "ragdoll_result"; i++)
			Player.Wait(1f);
		Assert.Equal("ragdoll_result", Scene.PopupWindowMiniGame.currentWindowName);
		Player.Wait(6f);
	}
}
