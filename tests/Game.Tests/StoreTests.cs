using UnityEngine;
using Xunit;

// The store and in-app purchase.
public class StoreTests : PartTest
{
	[Fact]
	public void StoreSellsAHatOnceThenTheCharacterWearsIt()
	{
		Start();
		// Cap is clicked twice, but it is charged once: 100 becomes 50, and then the character
		// wears it.
		Click("MoneyBar", "ClothesButton", "Cap", "Cap");
		Assert.Equal(50, Money);
		Assert.Contains("wears Cap", Player.Show());
		Player.Key(KeyCode.Escape);
		Player.Wait(0.5f);
		Assert.Contains("store closed", Player.Show());
	}

	[Fact]
	public void BoughtWeaponLosesItsPriceIsSavedAndEquipped()
	{
		Start();
		Click("MoneyBar");
		Assert.Contains("Hammer.Caption=\"Buy Hammer\"", Player.Show());
		Assert.Contains("Hammer.Price=\"100$\"", Player.Show());
		// The Hammer costs all 100 coins; the Knife click and the second Hammer click cost
		// nothing, leaving 0.
		Click("Hammer", "Knife", "Hammer");
		string show = Player.Show();
		Assert.Contains("Hammer.Caption=\"Hammer\"", show);
		Assert.DoesNotContain("Hammer.Price", show);
		Assert.Contains("weapon Hammer", show);
		Assert.Equal(0, Money);
		// Once bought, the pref keyed by the weapon's own name holds 1.
		Assert.Equal(1, PlayerPrefs.GetInt("Hammer"));
	}

	[Fact]
	public void TooLittleMoneyOpensTheMoneyPopupWithItsSharedOkButton()
	{
		Start();
		Click("MoneyBar", "Bomb");
		Assert.Equal("PopupWindow PWT_MONEY", Popup());
		Assert.Equal(100, Money);
		Assert.Contains("Bomb.Caption=\"Buy Bomb\"", Player.Show());
		// The money popup shares its OK button, but the quit prompt's Yes button must not show.
		Assert.DoesNotContain("QuitYesButton", Player.Clickable());
		Click("OkButton");
		Assert.Equal("none", Popup());
		Assert.Contains("weapon none", Player.Show());
	}

	[Fact]
	public void HeartsAreBoughtWithMoneyUntilItRunsOut()
	{
		Start();
		// One heart costs the 100 coins: 2 hearts become 3 and money drops to 0.
		Click("MoneyBar", "HeartsButton", "BuyHearts1Button");
		Assert.Equal(3, HeartButton.Instance.HeartCount);
		Assert.Equal(0, Money);
		Click("BuyHearts1Button");
		Assert.Equal(3, HeartButton.Instance.HeartCount);
		Assert.Equal("PopupWindow PWT_MONEY", Popup());
	}

	[Fact]
	public void ATouchOutsideClosesTheStoreAndBringsBackTheShopIcon()
	{
		Start();
		Click("MoneyBar");
		Assert.False(MoneyBar.Instance.shopButton.activeSelf);
		Player.Tap(700f, 500f);
		Player.Wait(0.5f);
		Assert.Contains("store closed", Player.Show());
		Assert.True(MoneyBar.Instance.shopButton.activeSelf);
	}

	[Fact]
	public void UnpaidPurchaseClosesTheBuyWindowAndGrantsNothing()
	{
		Start();
		Click("MoneyBar", "MoneyButton", "BuyMoneyButton");
		Assert.Equal("PopupWindowBuyMoney", Popup());
		// The buy-money window replaces the store.
		Assert.Contains("store closed", Player.Show());
		// With testPurchasesSucceed false the purchase fails, so neither the coins nor the ads
		// change.
		Click("NoAdsButton");
		Assert.Equal("none", Popup());
		Assert.Equal(100, Money);
		Assert.True(SaveController.Instance.IsEnableAds);
	}

	[Fact]
	public void PaidMoneyPackAddsMoneyAndKeepsTheAds()
	{
		Start();
		// Reset in finally so that later tests see failing purchases again.
		P31.IAP.testPurchasesSucceed = true;
		try
		{
			Click("MoneyBar", "MoneyButton", "BuyMoneyButton", "MoneyPackBigButton");
			// 100 starting coins plus 5000 from the big pack.
			Assert.Equal(5100, Money);
			Assert.True(SaveController.Instance.IsEnableAds);
		}
		finally
		{
			P31.IAP.testPurchasesSucceed = false;
		}
	}
}
