/*
 * Checks the menu pages, each test on a fresh GameRun: what the first start writes to the
 * PlayerPrefs file, what a restart on the same file keeps, and how the main, location, level and
 * store pages link and what they draw. Values set with PlayerPrefs.SetInt before a tap change the
 * next page drawn without a restart, but reach the file only through Save. Printed Music, Ad and
 * Opening URL lines are read from Output.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// The file is read straight after GameRun's constructor, so the defaults must already be saved
	/// within the first 1.5 seconds.
	/// </summary>
	[Fact]
	public void FirstStartSavesDefaultsAndShowsTheMainPage()
	{
		GameRun run = new GameRun();
		string prefs = File.ReadAllText(run.prefsPath);
		foreach (string pair in new[] { "SoundEnabled=1", "Character=1", "TotalStars=0", "Location1Stars=0", "Coins=0", "CoinDoubler=0", "AngryPowerups=1", "InvisiblePowerups=1", "ShrinkPowerups=1", "NoAds=0" })
			Assert.Contains(pair, prefs);
		Assert.True(run.Shows("sprite BackgroundTile"));
		Assert.True(run.Shows("button StoreButton"));
		Assert.True(run.Shows("label \"0\""));
		Assert.True(run.Shows("label \"0/90\""));
		Assert.True(run.Shows("button MoreButton"));
		Assert.True(run.Shows("button PlayButton"));
		Assert.Contains("Music: ThemeMusic", run.Output);
		Assert.Contains("Ad: interstitial at Main menu", run.Output);
	}

	/// <summary>
	/// Restart keeps prefsPath, so the new run reads the file just saved. Output is cleared first,
	/// so the missing interstitial is checked on the second start alone.
	/// </summary>
	[Fact]
	public void LaterStartsKeepWhatWasSaved()
	{
		GameRun run = new GameRun();
		PlayerPrefs.SetInt("Coins", 250);
		PlayerPrefs.SetInt("NoAds", 1);
		PlayerPrefs.SetInt("AngryPowerups", 0);
		PlayerPrefs.Save();
		run.output.GetStringBuilder().Clear();
		run.Restart();
		Assert.True(run.Shows("label \"250\""));
		Assert.Equal(0, PlayerPrefs.GetInt("AngryPowerups"));
		Assert.DoesNotContain("Ad: interstitial", run.Output);
	}

	[Fact]
	public void MainPageButtonsOpenTheirPages()
	{
		GameRun run = new GameRun();
		run.Tap("InfoButton");
		Assert.True(run.Shows("label \"Credits\""));
		run.Tap("BackButton");
		run.Tap("PlayButton");
		Assert.True(run.Shows("button Location1"));
		Assert.False(run.Shows("button PlayButton"));
	}

	/// <summary>
	/// Sound off is saved: after the restart the theme music does not start and the off button
	/// shows. Turning it back on restarts the music and stores 1.
	/// </summary>
	[Fact]
	public void SoundChoiceStopsTheMusicAndIsKeptAfterARestart()
	{
		GameRun run = new GameRun();
		run.Tap("SoundOnButton");
		Assert.Contains("Music stopped", run.Output);
		Assert.True(run.Shows("button SoundOffButton"));
		run.output.GetStringBuilder().Clear();
		run.Restart();
		Assert.DoesNotContain("Music: ThemeMusic", run.Output);
		Assert.True(run.Shows("button SoundOffButton"));
		run.Tap("SoundOffButton");
		Assert.Contains("Music: ThemeMusic", run.Output);
		Assert.Equal(1, PlayerPrefs.GetInt("SoundEnabled"));
	}

	/// <summary>
	/// All three buttons are tapped first; then the test checks that each printed the address it
	/// opens.
	/// </summary>
	[Fact]
	public void SocialButtonsOpenTheirAddresses()
	{
		GameRun run = new GameRun();
		run.Tap("TwitterButton");
		run.Tap("FacebookButton");
		run.Tap("MoreButton");
		Assert.Contains("Opening URL: http://twitter.com/weltania", run.Output);
		Assert.Contains("Opening URL: http://www.facebook.com/weltania", run.Output);
		Assert.Contains("Opening URL: https://play.google.com/store/apps/developer?id=Sample+Studio", run.Output);
	}

	/// <summary>
	/// The 7 stars set for the location show as 7/90. Back then steps one page at a time back to
	/// the main page.
	/// </summary>
	[Fact]
	public void LocationPageShowsStarsAndLeadsBothWays()
	{
		GameRun run = new GameRun();
		PlayerPrefs.SetInt("Location1Stars", 7);
		run.Tap("PlayButton");
		Assert.True(run.Shows("label \"7/90\""));
		run.Tap("Location1");
		Assert.True(run.Shows("label \"The Bank\""));
		run.Tap("BackButton");
		Assert.True(run.Shows("button Location1"));
		run.Tap("BackButton");
		Assert.True(run.Shows("button PlayButton"));
	}

	/// <summary>
	/// Fresh prefs give 30 level buttons with only the first open, at (53.6, 377); the last locked
	/// one sits at (266.4, 103).
	/// </summary>
	[Fact]
	public void LevelPageOpensOnlyLevelOneAndLockedLevelsDoNothing()
	{
		GameRun run = new GameRun();
		run.Tap("PlayButton");
		run.Tap("Location1");
		Assert.Equal(1, run.Count("button LevelButton0"));
		Assert.Equal(29, run.Count("button LevelButtonLocked"));
		Assert.Equal(new Vector2(53.6f, 377f), run.Where("button LevelButton0 "));
		Assert.Equal(new Vector2(266.4f, 103f), run.Where("button LevelButtonLocked ", 28));
		// Index 3 is the fourth locked button. After the tap and Tap's half-second wait, 29 locked
		// buttons still show, so nothing opened.
		run.Tap("LevelButtonLocked", 3);
		Assert.Equal(29, run.Count("button LevelButtonLocked"));
		run.Tap("BackButton");
		Assert.True(run.Shows("button Location1"));
	}

	/// <summary>
	/// Levels 1 and 2 show their saved stars as LevelButton3 and LevelButton1. The open
	/// LevelButton0 moves to the third slot at x 160, which leaves 27 locked.
	/// </summary>
	[Fact]
	public void LevelPageOpensTheLevelAfterTheLastCompletedOne()
	{
		GameRun run = new GameRun();
		PlayerPrefs.SetInt("Level1_1Stars", 3);
		PlayerPrefs.SetInt("Level1_2Stars", 1);
		run.Tap("PlayButton");
		run.Tap("Location1");
		Assert.True(run.Shows("button LevelButton3"));
		Assert.True(run.Shows("button LevelButton1"));
		Assert.Equal(new Vector2(160f, 377f), run.Where("button LevelButton0 "));
		Assert.Equal(27, run.Count("button LevelButtonLocked"));
	}

	/// <summary>
	/// While the store shows, the location buttons and the store button are not drawn. Back
	/// restores them, with the store button at (24, 456) and the coin icon at (61.4, 469.2).
	/// </summary>
	[Fact]
	public void StoreOpensOnTopAndBackReturnsToThePageBelow()
	{
		GameRun run = new GameRun();
		run.Tap("PlayButton");
		run.Tap("StoreButton");
		Assert.True(run.Shows("button StoreButton1"));
		Assert.False(run.Shows("button Location1"));
		Assert.False(run.Shows("button StoreButton "));
		run.Tap("BackButton");
		Assert.True(run.Shows("button Location1"));
		Assert.Equal(new Vector2(24f, 456f), run.Where("button StoreButton "));
		Assert.Equal(new Vector2(61.4f, 469.2f), run.Where("sprite StatCoin "));
	}

	/// <summary>
	/// The first Back asks before quitting. The first blank button dismisses the question without
	/// quitting, and after a third Back the second blank button sets hasQuit.
	/// </summary>
	[Fact]
	public void BackKeyAsksBeforeQuitting()
	{
		GameRun run = new GameRun();
		run.driver.Back();
		Assert.True(run.Shows("label \"Do you want to exit?\""));
		run.driver.Back();
		run.Tap("BlankRectangleButton", 0);
		Assert.False(run.Shows("label \"Do you want to exit?\""));
		Assert.False(run.driver.hasQuit);
		run.driver.Back();
		run.Tap("BlankRectangleButton", 1);
		Assert.True(run.driver.hasQuit);
	}
}
