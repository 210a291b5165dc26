using System;
using UnityEngine;
using Xunit;

// The back key and popups, and sound.
public class PopupTests : PartTest
{
	/// <summary>
	/// Waits 0.4 s after the key, as Click does, so that closing tweens finish.
	/// </summary>
	private void Back()
	{
		Player.Key(KeyCode.Escape);
		Player.Wait(0.4f);
	}

	[Fact]
	public void BackKeyClosesPopupThenStoreThenAsksAndQuitEndsTheProgram()
	{
		bool isQuit = false;
		Action onQuit = () => isQuit = true;
		Engine.QuitRequested += onQuit;
		try
		{
			Start();
			// With 100 coins the Bomb opens the money popup over the store.
			Click("MoneyBar", "Bomb");
			Back();
			Assert.Equal("none", Popup());
			Assert.Contains("store open", Player.Show());
			Back();
			Assert.Contains("store closed", Player.Show());
			// With ads on, the first press only runs the "end" interstitial check.
			Back();
			Assert.Equal("none", Popup());
			Back();
			Assert.Equal("PopupWindow PWT_QUIT", Popup());
			Assert.False(isQuit);
			Click("QuitYesButton");
			Assert.True(isQuit);
		}
		finally
		{
			// Unhooked even when an assertion fails, so the handler does not outlive the test.
			Engine.QuitRequested -= onQuit;
		}
	}

	[Fact]
	public void BackKeyClosesTheMiniGameWindowAndTheBuyMoneyWindow()
	{
		Start();
		Click("MiniGamesButton", "RagdollGameButton");
		Assert.Equal("PopupWindowMiniGame ragdoll_start", Popup());
		Back();
		Assert.Equal("none", Popup());
		Click("MoneyBar", "MoneyButton", "BuyMoneyButton");
		Assert.Equal("PopupWindowBuyMoney", Popup());
		Back();
		Assert.Equal("none", Popup());
		Assert.Contains("store closed", Player.Show());
	}

	[Fact]
	public void BackKeyDoesNothingDuringTheTutorial()
	{
		// First run, so the tutorial is on screen and both presses fall inside it.
		Start(true);
		Back();
		Back();
		Assert.Equal("none", Popup());
	}

	[Fact]
	public void SoundButtonSilencesTheCharacterAndTurnsItBackOn()
	{
		Start();
		Click("SoundButton", "MoneyBar", "Knife");
		Player.Tap(700f, 500f);
		Player.Wait(1.5f);
		Character character = CharacterChangeController.Instance.CurrentCharacter;
		// Strength below 100 shows the tap hit the character, so the sound-off check follows a
		// real hit.
		Assert.True(character.currStrength < 100f);
		Assert.False(character.GetComponent<CharacterAudio>().source.isPlaying);
		Assert.Equal("sound_off", Scene.Ui["SoundButton"].GetComponent<UISprite>().spriteName);
		Click("SoundButton");
		Assert.Equal("sound_on", Scene.Ui["SoundButton"].GetComponent<UISprite>().spriteName);
		Player.Tap(700f, 500f);
		Player.Wait(1f);
		// After the button is clicked again, the next hit must play the character's sound.
		Assert.True(CharacterChangeController.Instance.CurrentCharacter.GetComponent<CharacterAudio>().source.isPlaying);
	}
}
