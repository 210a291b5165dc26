using UnityEngine;
using Xunit;

// Saving.
public class SavingTests : PartTest
{
	// Turns the sound off and spends 500 of 1000 coins on a weapon, a hat, a skin and a heart.
	private void Play()
	{
		StartWith("WasBriefing", 1, "PlayerMoney", 1000);
		Click("SoundButton", "MoneyBar", "Hammer", "ClothesButton", "TopHat", "Suit", "HeartsButton", "BuyHearts1Button");
	}

	private void AssertRestored()
	{
		string show = Player.Show();
		Assert.Contains("money 500 (earned 0)  hearts 3  sound off", show);
		Assert.Contains("weapon Hammer", show);
		Assert.Contains("wears TopHat, skin Suit", show);
		Assert.DoesNotContain("tutorial", show);
		Assert.Equal(1, PlayerPrefs.GetInt("numSession"));
	}

	[Fact]
	public void EverythingComesBackAfterQuitAndStart()
	{
		Play();
		Restart();
		AssertRestored();
		Assert.True(SaveController.Instance.IsEnableAds);
	}

	[Fact]
	public void APausedGameThatIsKilledComesBackToo()
	{
		Play();
		Player.Pause();
		Start();
		AssertRestored();
	}
}
