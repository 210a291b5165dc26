/*
 * Drives the ragdoll mini-game through the shared PartTest steps and checks it as a player sees
 * it: the countdown, the rising score, the head following a held finger, falling coins, the result
 * window with its coin payout, high score and hearts, and the pause window. Most tests start on
 * saved data where the tutorial is done. They open the game by clicking through the mini-games
 * panel, then wait on the engine clock or use PlayToResult to reach the counted-up result.
 * Gravity, time scale and head mass are read back to show which mini-game changes are undone on
 * exit and which are kept while playing.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

// The ragdoll mini-game.
public class MiniGameTests : PartTest
{
	/// <summary>
	/// Parses with the current culture, so a label holding anything but an integer fails the test
	/// with a format error.
	/// </summary>
	private int Score(UILabel label)
	{
		return int.Parse(label.text);
	}

	[Fact]
	public void MiniGameTurnsScoreIntoCoinsSavesTheHighScoreAndExitsToKicking()
	{
		Start();
		PlayToResult();
		// Both result labels are read after PlayToResult's extra six seconds, once the count-up is
		// over.
		int score = Score(Scene.RagdollMiniGame.resultScore), coins = Score(Scene.RagdollMiniGame.resultMoney);
		Assert.True(score > 0);
		Assert.Equal(score, Score(Scene.RagdollMiniGame.scoreLabel));
		// A later run starts with 100 coins, so the payout is the only change: 37 coins paid means
		// 137.
		Assert.Equal(100 + coins, Money);
		// The payout minus score/200 (integer division) must be a multiple of ten. A score of 4300
		// gives 21, so 21, 31 or 41 coins pass and 25 fails.
		Assert.Equal(0, (coins - score / 200) % 10);
		Click("ResultExitButton");
		Player.Wait(1f);
		Assert.Contains("game kicking", Player.Show());
		// Gravity is back to -9.81 after exiting, against the -5 that the pause test reads while
		// playing.
		Assert.Equal(-9.81f, Physics.gravity.y);
		Assert.Equal(5f, CharacterChangeController.Instance.CurrentCharacter.GetBodyHead().mass);
		// The high score must survive a quit; it is read back from the start window.
		Restart();
		Click("MiniGamesButton", "RagdollGameButton");
		Assert.Equal(score.ToString(), Scene.RagdollMiniGame.highscoreLabel.text);
	}

	[Fact]
	public void CountdownShowsThreeTwoOneStartThenTheScoreRises()
	{
		Start();
		Click("MiniGamesButton", "RagdollGameButton", "PlayButton");
		List<string> shown = new List<string>();
		// At most 30 quarter-second waits (7.5 s) while the countdown label is shown; each
		// distinct text is kept once, in the order first seen.
		for (int i = 0; i < 30 && Scene.RagdollMiniGame.startCountLabel.gameObject.activeSelf; i++)
		{
			if (!shown.Contains(Scene.RagdollMiniGame.startCountLabel.text))
				shown.Add(Scene.RagdollMiniGame.startCountLabel.text);
			// The score must stay at zero for the whole countdown.
			Assert.Equal("0", Scene.RagdollMiniGame.scoreLabel.text);
			Player.Wait(0.25f);
		}
		Assert.Equal(new string[] { "3", "2", "1", "START!" }, shown);
		Player.Wait(1f);
		Assert.True(Score(Scene.RagdollMiniGame.scoreLabel) > 20);
	}

	[Fact]
	public void TheHeadFollowsTheFinger()
	{
		Start();
		// Seeded after Start so the random sequence during play is the same on each run.
		UnityEngine.Random.InitState(7);
		Click("MiniGamesButton", "RagdollGameButton", "PlayButton");
		Player.Wait(4f);
		// Points above the ground and inside the side walls, which stop the head.
		foreach (Vector2 finger in new Vector2[] { new Vector2(300f, 250f), new Vector2(660f, 500f) })
		{
			Player.Hold(finger.x, finger.y, 1.5f);
			Vector2 head = Camera.main.WorldToScreenPoint(CharacterChangeController.Instance.CurrentCharacter.headBody.transform.position);
			// Allows 60 screen pixels of slack; the message prints where the head ended up.
			Assert.True(Vector2.Distance(head, finger) < 60f, head.x + " " + head.y);
		}
	}

	[Fact]
	public void AfterTheFirstCoinMoneyFallsEveryFifthOfASecond()
	{
		// On a device whose locale writes decimals with a comma.
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		Start();
		UnityEngine.Random.InitState(7);
		Click("MiniGamesButton", "RagdollGameButton", "PlayButton");
		// Waits for the countdown to finish first, so the five seconds count from the start of
		// play.
		while (Scene.RagdollMiniGame.startCountLabel.gameObject.activeSelf)
			Player.Wait(0.1f);
		Player.Wait(5f);
		int falling = 0;
		// Only WeaponFall objects flagged isBuck count as coins, among every falling item present
		// after five seconds.
		foreach (WeaponFall item in (WeaponFall[])Object.FindObjectsOfType(typeof(WeaponFall)))
			falling += item.isBuck ? 1 : 0;
		// The invariant culture is put back so that later tests parse as usual.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.True(falling >= 5, falling + " coins falling");
	}

	[Fact]
	public void ResultIgnoresTheBackKeyAndRestartCostsAHeart()
	{
		Start();
		PlayToResult();
		Player.Key(KeyCode.Escape);
		// The back key leaves the result window up.
		Assert.Equal("PopupWindowMiniGame ragdoll_result", Popup());
		Click("RestartButton");
		// A later run starts with 2 hearts (the store test buys up to 3), so one restart leaves 1.
		Assert.Equal(1, HeartButton.Instance.HeartCount);
		Assert.Equal("none", Popup());
		// Restart goes straight to a new countdown at "3", with no popup.
		Assert.Equal("3", Scene.RagdollMiniGame.startCountLabel.text);
		Assert.Equal(1f, Scene.RagdollMiniGame.heartSlider.sliderValue);
	}

	[Fact]
	public void WithoutHeartsRestartLeadsToTheStoreWhereABoughtHeartReturnsToTheResult()
	{
		StartWith("WasBriefing", 1, "PlayerHearts", 0);
		PlayToResult();
		Click("RestartButton");
		Assert.Equal("PopupWindowMiniGame ragdoll_needhearts", Popup());
		Click("NeedHeartsOkButton");
		Assert.Contains("store open, tab HeartsButton", Player.Show());
		Click("BuyHearts1Button");
		// One heart is bought in the store's hearts tab, which the needhearts OK button opened.
		Assert.Equal(1, HeartButton.Instance.HeartCount);
		Assert.Contains("store closed", Player.Show());
		Assert.Equal("PopupWindowMiniGame ragdoll_result", Popup());
	}

	[Fact]
	public void ExitWindowPausesPlayAndNoResumesIt()
	{
		Start();
		Click("MiniGamesButton", "RagdollGameButton", "PlayButton");
		Player.Wait(5f);
		Click("ExitMiniGameButton");
		Assert.Equal("PopupWindowMiniGame ragdoll_exit", Popup());
		// A time scale of 0 stops play, so a second of engine time must leave the score unchanged.
		Assert.Equal(0f, Time.timeScale);
		string score = Scene.RagdollMiniGame.scoreLabel.text;
		Player.Wait(1f);
		Assert.Equal(score, Scene.RagdollMiniGame.scoreLabel.text);
		Click("ExitNoButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("ragdoll mini-game", Player.Show());
		// Gravity stays at the mini-game's -5 after resuming.
		Assert.Equal(-5f, Physics.gravity.y);
	}
}
