/*
 * Drives the game through GameRun taps and waits, then checks the screen with Shows and Count
 * pattern strings, the saved PlayerPrefs values and the text in run.Output. Each test builds its
 * own GameRun, and some set coin or flag prefs before tapping. Billing reports "not bought" until
 * Unibiller.SetPaysForTest(true), after which coin packs and store items are delivered and saved.
 * The store, coin store, character page, level start and tweet banner are covered.
 */
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void StorePageShowsTheDoublerPowerupsRestoreGetCoinAndNoAds()
	{
		GameRun run = new GameRun();
		run.Tap("StoreButton");
		Assert.True(run.Shows("label \"Coin Doubler\""));
		Assert.True(run.Shows("label \"Doubles the coins you collect\""));
		// The doubler status reads N/A until CoinDoubler is set, and then it becomes Active.
		Assert.True(run.Shows("label \"N/A\""));
		foreach (string title in new[] { "Angry Robber", "Invisible Robber", "Tiny Guards", "Restore Purchase" })
			Assert.True(run.Shows("label \"" + title + "\""), title);
		// Each of the three powerups starts with a count of 1 and a price of 400.
		Assert.Equal(3, run.Count("label \"You have: 1\""));
		Assert.Equal(3, run.Count("label \"400\""));
		Assert.True(run.Shows("button GetCoinButton "));
		Assert.True(run.Shows("button NoAdsButton "));
		run.Tap("BackButton");
		// The prefs are written directly, and reopening the store shows whether the page picks up
		// the new flags.
		PlayerPrefs.SetInt("CoinDoubler", 1);
		PlayerPrefs.SetInt("NoAds", 1);
		run.Tap("StoreButton");
		Assert.True(run.Shows("label \"Active\""));
		Assert.False(run.Shows("button NoAdsButton "));
	}

	[Fact]
	public void BuyingAPowerupSpendsCoinsOrAsksForTheCoinPack()
	{
		GameRun run = new GameRun();
		PlayerPrefs.SetInt("Coins", 500);
		run.Tap("StoreButton");
		// 500 coins minus the 400 price leaves 100, and the Angry count goes from 1 to 2.
		run.Tap("StoreButton2", 0);
		Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(2, PlayerPrefs.GetInt("AngryPowerups"));
		Assert.True(run.Shows("label \"You have: 2\""));
		Assert.True(run.Shows("label \"100\" "));
		run.Tap("StoreButton2", 2);
		Assert.True(run.Shows("label \"Not enough money!\""));
		// Tiny Guards costs 400 against 100 coins, so the shortfall is 300.
		Assert.True(run.Shows("label \"You need 300 more dollars to\\ncomplete your purchase.\\nBuy 1200"));
		run.Tap("BlankRectangleButton", 1);
		Assert.Contains("Billing: com.weltania.bigheist.coin1 not bought", run.Output);
		Assert.False(run.Shows("label \"Not enough money!\""));
		Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
		run.Tap("StoreButton2", 2);
		// Index 0 closes the dialog without a purchase, so the Shrink count stays at 1.
		run.Tap("BlankRectangleButton", 0);
		Assert.False(run.Shows("label \"Not enough money!\""));
		Assert.Equal(1, PlayerPrefs.GetInt("ShrinkPowerups"));
	}

	[Fact]
	public void DoublerNoAdsAndRestoreAskTheStoreAndAPayingStoreDelivers()
	{
		GameRun run = new GameRun();
		run.Tap("StoreButton");
		run.Tap("StoreButton1");
		run.Tap("NoAdsButton");
		run.Tap("StoreButton3");
		Assert.Contains("Billing: com.weltania.bigheist.coindoubler not bought", run.Output);
		Assert.Contains("Billing: com.weltania.bigheist.noads not bought", run.Output);
		Assert.Contains("Billing: nothing to restore", run.Output);
		Assert.Equal(0, PlayerPrefs.GetInt("CoinDoubler"));

		Unibiller.SetPaysForTest(true);
		PlayerPrefs.SetInt("Coins", 100);
		run.Tap("StoreButton1");
		Assert.True(run.Shows("label \"Active\""));
		Assert.Equal(1, PlayerPrefs.GetInt("CoinDoubler"));
		run.Tap("NoAdsButton");
		Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
		Assert.False(run.Shows("button NoAdsButton "));
		run.Tap("StoreButton2", 1);
		// 100 coins plus the 1200 pack gives 1300, minus the 400 price leaves 900.
		run.Tap("BlankRectangleButton", 1);
		Assert.Equal(900, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(2, PlayerPrefs.GetInt("InvisiblePowerups"));
		Assert.True(run.Shows("label \"900\" "));
		run.Tap("BackButton");
		// Clearing the log means only output from the restart is checked for an interstitial.
		run.output.GetStringBuilder().Clear();
		run.Restart();
		Assert.DoesNotContain("Ad: interstitial", run.Output);
	}

	[Fact]
	public void CoinStoreListsThePacksAndAPayingStoreCreditsThem()
	{
		GameRun run = new GameRun();
		run.Tap("StoreButton");
		run.Tap("GetCoinButton");
		foreach (string title in new[] { "Pile of Coins", "Bag of Coins", "Chest of Coins", "Vault of Coins", "Coin Doubler" })
			Assert.True(run.Shows("label \"" + title + "\""), title);
		run.Tap("StoreButton1", 0);
		Assert.Contains("Billing: com.weltania.bigheist.coin1 not bought", run.Output);
		Unibiller.SetPaysForTest(true);
		int coins = 0;
		// The running totals are 1200, 5200, 17200 and 67200.
		int[] packs = { 1200, 4000, 12000, 50000 };
		for (int i = 0; i < 4; i++)
		{
			run.Tap("StoreButton1", i);
			coins += packs[i];
			Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
			Assert.True(run.Shows("label \"" + coins + "\" "));
		}
		run.Tap("BackButton");
		Assert.True(run.Shows("label \"Angry Robber\""));
	}

	[Fact]
	public void CharacterPageSelectsUnlocksAndTheNextLevelPlaysTheChosenCharacter()
	{
		GameRun run = new GameRun();
		run.Tap("CharacterButton");
		Assert.True(run.Shows("sprite SelectedButton 57.6"));
		Assert.True(run.Shows("sprite MollyPurchaseButton"));
		PlayerPrefs.SetInt("Coins", 1300);
		// The second character costs 1200, so 1300 leaves 100, and the selected marker moves from
		// x 57.6 to 160.
		run.Tap("Outline", 1);
		Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(2, PlayerPrefs.GetInt("Character"));
		Assert.True(run.Shows("sprite SelectedButton 160"));
		Assert.True(run.Shows("sprite SelectButton 57.6"));
		Assert.True(run.Shows("label \"100\" "));
		run.Tap("Outline", 0);
		Assert.Equal(1, PlayerPrefs.GetInt("Character"));

		PlayerPrefs.SetInt("Coins", 1000);
		run.Tap("Outline", 2);
		// A shortfall of 1400 against 1000 coins implies a price of 2400.
		Assert.True(run.Shows("label \"You need 1400 more dollars to"));
		Unibiller.SetPaysForTest(true);
		run.Tap("BlankRectangleButton", 1);
		// 1000 plus the 4000 pack minus 2400 gives 2600, and the character is unlocked and
		// selected.
		Assert.Contains("Billing: com.weltania.bigheist.coin2 bought", run.Output);
		Assert.Equal(2600, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(3, PlayerPrefs.GetInt("Character"));
		Assert.Equal(1, PlayerPrefs.GetInt("Character3Unlocked"));
		run.Tap("BackButton");
		Assert.True(run.Shows("button PlayButton "));
		run.OpenLevel(1);
		Assert.True(run.Shows("animation Character3Down1"));
	}

	[Fact]
	public void ATweetFromTheGamePageIsPostedAndAnnounced()
	{
		GameRun run = new GameRun();
		run.OpenLevel(2);
		Main.instance.TweetMessage("I beat level 1-2!");
		Assert.Contains("Tweet: I beat level 1-2!", run.Output);
		// The banner appears after 1 second and is gone after 3 seconds in total.
		run.driver.Wait(1f);
		Assert.True(run.Shows("label \"Your score has been tweeted!\" 160 240"));
		run.driver.Wait(2f);
		Assert.False(run.Shows("label \"Your score has been tweeted!\""));
	}
}
