/*
 * Plays single levels of location 1 through GameRun and checks what Look reports as drawn. Each
 * visible element is a line whose last two words are its x and y, so most assertions match a
 * prefix and, where placement matters, the coordinates as well. Levels open through the menu taps
 * or straight through Main.GoToPage. Time moves only inside Wait calls, so every position a test
 * expects depends on how long it has waited. Tests that need repeatable enemy moves seed Random
 * with InitState before the level opens.
 */
using System;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>Where the player stands, in screen points.</summary>
	static Vector2 Player(GameRun run) { return run.Where("animation Character"); }

	/// <summary>
	/// Opens the level through the menus rather than OpenLevel, so the level page's first button is
	/// covered too.
	/// </summary>
	[Fact]
	public void LevelOneOpensWithHudMapPlayerAndHelp()
	{
		GameRun run = new GameRun();
		run.Tap("PlayButton");
		run.Tap("Location1");
		run.Tap("LevelButton0");
		Assert.True(run.Shows("button PowerupButton "));
		Assert.True(run.Shows("sprite PowerupBar "));
		// Only the number of labels reading 1 and 0 is checked, not which counter each one belongs
		// to.
		Assert.Equal(3, run.Count("label \"1\" "));
		Assert.True(run.Shows("label \"0\" "));
		Assert.Equal(3, run.Count("sprite StatStar "));
		Assert.True(run.Shows("button PauseButton "));
		Assert.False(run.Shows("button StoreButton "));
		// The level title is not up straight after opening; it appears only after the 1.5 second
		// wait below.
		Assert.False(run.Shows("label \"1-1\""));
		Assert.True(run.Shows("sprite 19 "));
		// (64, 80) is this level's start point, which later tests expect again after a reset or
		// restart.
		Assert.Equal(new Vector2(64f, 80f), Player(run));
		Assert.Equal(5, run.Count("sprite Common_06_Cheese "));
		run.driver.Wait(1.5f);
		Assert.True(run.Shows("label \"Level\""));
		Assert.True(run.Shows("label \"1-1\""));
		Assert.True(run.Shows("label \"Swipe to move.\\nGrab all the cheese!\""));
		Assert.True(run.Shows("label \"Touch to continue\""));
		// After another 1.5 seconds the title is gone, and a tap at the board's middle closes the
		// help dialog.
		run.driver.Wait(1.5f);
		Assert.False(run.Shows("label \"1-1\""));
		run.driver.Tap(160f, 300f);
		run.driver.Wait(0.5f);
		Assert.False(run.Shows("sprite Common_28_HelpDialog"));
	}

	/// <summary>
	/// Seed 3 fixes the enemy's moves. A left swipe at the start leaves the player in place. Up and
	/// then down shows that a reverse swipe turns the player mid-move, and it comes to rest at y
	/// 89.5. A right swipe then carries it to x 256.
	/// </summary>
	[Fact]
	public void SwipesMoveThePlayerUntilAWallAndAReverseSwipeTurnsItBack()
	{
		GameRun run = new GameRun();
		UnityEngine.Random.InitState(3);
		run.OpenLevel(2);
		// Taken before any move and compared at the end, to show that the enemy walked meanwhile.
		Vector2 cat = run.Where("animation Enemy1");
		run.Swipe(-100f, 0f);
		run.driver.Wait(1f);
		Assert.Equal(new Vector2(64f, 80f), Player(run));
		run.Swipe(0f, 100f);
		run.driver.Wait(0.5f);
		// Only a lower bound: half a second into the upward move the player is already past 89.5.
		Assert.True(Player(run).y > 89.5f);
		run.Swipe(0f, -100f);
		run.driver.Wait(1.5f);
		Assert.Equal(new Vector2(64f, 89.5f), Player(run));
		run.Swipe(100f, 0f);
		run.driver.Wait(4f);
		Assert.Equal(new Vector2(256f, 89.5f), Player(run));
		Assert.NotEqual(cat, run.Where("animation Enemy1"));
	}

	/// <summary>
	/// With seed 5, the enemy is sampled every quarter second for 40 samples, ten seconds in all.
	/// Every sample must lie outside the pillar's box, and at least one must show a left or right
	/// animation.
	/// </summary>
	[Fact]
	public void CatsTurnOnlyWhereTheWallsLetThem()
	{
		GameRun run = new GameRun();
		UnityEngine.Random.InitState(5);
		run.OpenLevel(2);
		bool turned = false;
		for (int i = 0; i < 40; i++)
		{
			run.driver.Wait(0.25f);
			Vector2 cat = run.Where("animation Enemy1");
			// The pillar fills columns 2 and 3 of rows 3 and 4: no cat ever stands inside it.
			Assert.False(cat.x > 100f && cat.x < 220f && cat.y > 180f && cat.y < 300f, cat.ToString());
			// Once any sample has seen a sideways animation, |= keeps turned true for the rest of
			// the loop.
			turned |= run.Shows("animation Enemy1Left") || run.Shows("animation Enemy1Right");
		}
		Assert.True(turned);
	}

	/// <summary>
	/// CoinDoubler is set in memory before the level opens. The level takes two swipes, each after
	/// a tap that closes a dialog, and it must save 10 coins and 3 stars for the level, the
	/// location and the total.
	/// </summary>
	[Fact]
	public void PickingUpTheLastCheeseWinsAndSavesDoubledCoinsAndStars()
	{
		GameRun run = new GameRun();
		PlayerPrefs.SetInt("CoinDoubler", 1);
		run.OpenLevel(1);
		run.driver.Wait(2.5f);
		run.driver.Tap(160f, 300f);
		run.Swipe(100f, 0f);
		run.driver.Wait(4.5f);
		// The label at (59.8, 460) is the counter that the free coin test watches count up; here
		// it reads 3 midway.
		Assert.True(run.Shows("label \"3\" 59.8 460"));
		run.driver.Tap(160f, 300f);
		run.Swipe(0f, 100f);
		run.driver.Wait(5f);
		Assert.True(run.Shows("label \"Level Completed!\""));
		Assert.Equal(3, run.Look().FindAll(l => l.StartsWith("sprite LargeStar ") && l.EndsWith(" 360.5")).Count);
		Assert.True(run.Shows("label \"10\" "));
		Assert.Equal(10, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(3, PlayerPrefs.GetInt("Level1_1Stars"));
		Assert.Equal(3, PlayerPrefs.GetInt("TotalStars"));
		Assert.Equal(3, PlayerPrefs.GetInt("Location1Stars"));
		run.Tap("LevelsButton");
		// Level 1's first slot now shows LevelButton3, and the open LevelButton0 moves to the
		// second slot at x 106.8.
		Assert.True(run.Shows("button LevelButton3 53.6 377"));
		Assert.True(run.Shows("button LevelButton0 106.8 377"));
		Assert.True(run.Shows("label \"3/90\""));
	}

	/// <summary>
	/// Level 30 is marked won with 3 stars beforehand, so finishing it again keeps TotalStars at 3
	/// while it still pays 3 coins.
	/// </summary>
	[Fact]
	public void NextOpensTheNextLevelAndFromTheLastReturnsToTheLevelPage()
	{
		GameRun run = new GameRun();
		PlayerPrefs.SetInt("Level1_30Stars", 3);
		PlayerPrefs.SetInt("TotalStars", 3);
		run.OpenLevel(30);
		run.Swipe(100f, 0f);
		run.driver.Wait(4f);
		Assert.True(run.Shows("label \"Level Completed!\""));
		Assert.Equal(3, PlayerPrefs.GetInt("TotalStars"));
		Assert.Equal(3, PlayerPrefs.GetInt("Coins"));
		// Restart rebuilds the level: all three cheeses are back and the player is at its start
		// point.
		run.Tap("RestartButton");
		Assert.Equal(3, run.Count("sprite Common_06_Cheese "));
		Assert.Equal(new Vector2(64f, 80f), Player(run));
		run.Swipe(100f, 0f);
		run.driver.Wait(4f);
		run.Tap("NextButton");
		Assert.True(run.Shows("label \"The Bank\""));
		// Opened directly, so the test waits 2.5 seconds itself for the title and help before the
		// tap.
		Main.instance.GoToPage(PageType.GamePage, 1, 1);
		run.driver.Wait(2.5f);
		run.driver.Tap(160f, 300f);
		run.Swipe(100f, 0f);
		run.driver.Wait(4.5f);
		run.driver.Tap(160f, 300f);
		run.Swipe(0f, 100f);
		run.driver.Wait(5f);
		run.Tap("NextButton");
		// After Next, 1.5 seconds lets the 1-2 title appear, as 1-1 did in the first test.
		run.driver.Wait(1.5f);
		Assert.True(run.Shows("label \"1-2\""));
	}

	/// <summary>
	/// The loop waits up to 300 frames of a sixtieth of a second and stops as soon as the alarm
	/// shows. While the player is caught, the page stands away from (0, 0). Spending the angry
	/// powerup then ends with the reset, and one star is gone. Eight more seconds bring two more
	/// catches and a failed level.
	/// </summary>
	[Fact]
	public void ACatchSetsOffTheAlarmTakesALifeAndTheThirdFailsTheLevel()
	{
		GameRun run = new GameRun();
		run.OpenLevel(3);
		for (int frame = 0; frame < 300 && !run.Shows("sprite AlarmBlue "); frame++)
			run.driver.Wait(1f / 60f);
		Assert.True(run.Shows("sprite AlarmBlue "));
		Assert.Contains("Sound: PlayerCaught", run.Output);
		Assert.NotEqual(new Vector2(0f, 0f), new Vector2(Main.instance.CurrentPage.x, Main.instance.CurrentPage.y));
		// A powerup used while the player is caught ends with the reset.
		run.Tap("PowerupButton");
		run.Tap("PowerupAngry");
		Assert.Equal(0, PlayerPrefs.GetInt("AngryPowerups"));
		Assert.False(run.Shows("sprite AlarmBlue "));
		Assert.Equal(2, run.Count("sprite StatStar "));
		// The missing star is the one drawn at x 180.4.
		Assert.False(run.Shows("sprite StatStar 180.4"));
		Assert.Equal(new Vector2(0f, 0f), new Vector2(Main.instance.CurrentPage.x, Main.instance.CurrentPage.y));
		Assert.Equal(new Vector2(64f, 80f), Player(run));
		Assert.True(run.Where("animation Enemy1").y > 250f);
		run.driver.Wait(8f);
		Assert.Equal(0, run.Count("sprite StatStar "));
		Assert.True(run.Shows("label \"Level Failed!\""));
		Assert.True(run.Shows("button LevelsButton "));
		Assert.True(run.Shows("button RestartButton "));
		Assert.True(run.Shows("button FreeCoinButton "));
	}

	/// <summary>
	/// On level 5, seven seconds after the upward swipe the player faces down at x 256, out of the
	/// other door. Six more seconds leave it at (256, 89.5).
	/// </summary>
	[Fact]
	public void WalkingIntoADoorBringsThePlayerOutOfItsPair()
	{
		GameRun run = new GameRun();
		run.OpenLevel(5);
		run.Swipe(0f, 100f);
		run.driver.Wait(7f);
		Assert.True(run.Shows("animation Character1Down"));
		Assert.Equal(256f, Player(run).x);
		run.driver.Wait(6f);
		Assert.Equal(new Vector2(256f, 89.5f), Player(run));
	}

	/// <summary>
	/// On level 6 the upward swipe crosses a red switch: GateOpen plays, the switch turns off and
	/// the red gate lowers. Five more seconds take the player to (256, 409.5) with one cheese left.
	/// </summary>
	[Fact]
	public void SteppingOnASwitchLowersTheGatesOfItsColour()
	{
		GameRun run = new GameRun();
		run.OpenLevel(6);
		Assert.True(run.Shows("sprite Common_19_GateRedHorizontalUp "));
		run.Swipe(0f, 100f);
		run.driver.Wait(1.5f);
		Assert.Contains("Sound: GateOpen", run.Output);
		Assert.True(run.Shows("sprite Common_26_SwitchRoundRedOff "));
		Assert.True(run.Shows("sprite Common_18_GateRedHorizontalDown "));
		run.driver.Wait(5f);
		Assert.Equal(new Vector2(256f, 409.5f), Player(run));
		Assert.Equal(1, run.Count("sprite Common_06_Cheese "));
	}

	/// <summary>
	/// The first PowerupButton tap moves the bar to x 100, and the second moves it back to x -100.
	/// The third opens it again, and the single saved angry powerup is spent: an enemy dies and no
	/// catch happens. Trying again with none left pauses the game with All out!.
	/// </summary>
	[Fact]
	public void PowerupBarUsesASavedPowerupAndAsksForMoreWhenNoneAreLeft()
	{
		GameRun run = new GameRun();
		run.OpenLevel(3);
		run.Tap("PowerupButton");
		Assert.True(run.Shows("sprite PowerupBar 100 460"));
		run.Tap("PowerupButton");
		Assert.True(run.Shows("sprite PowerupBar -100 460"));
		run.Tap("PowerupButton");
		run.Tap("PowerupAngry");
		Assert.Equal(0, PlayerPrefs.GetInt("AngryPowerups"));
		Assert.True(run.Shows("label \"0\" -106 452"));
		run.driver.Wait(3f);
		Assert.Contains("Sound: EnemyDying", run.Output);
		Assert.DoesNotContain("Sound: PlayerCaught", run.Output);
		run.driver.Wait(6f);
		Assert.False(run.Shows("animation Enemy1"));
		run.Tap("PowerupButton");
		run.Tap("PowerupAngry");
		Assert.True(run.Shows("label \"All out!\""));
		Assert.True(run.Shows("label \"Paused\""));
		// Index 1 picks the second blank button listed, which opens the store here.
		run.Tap("BlankRectangleButton", 1);
		Assert.True(run.Shows("button StoreButton1 "));
	}

	/// <summary>
	/// Board pickups work too: on level 4 the angry pickup kills an enemy and the saved count still
	/// reads 1 afterwards. On level 10 a shrink pickup kills without a catch.
	/// </summary>
	[Fact]
	public void PickedUpPowerupsLetThePlayerKillCats()
	{
		GameRun run = new GameRun();
		run.OpenLevel(4);
		run.Swipe(100f, 0f);
		run.driver.Wait(2.5f);
		Assert.False(run.Shows("sprite Common_07_AngryPowerup"));
		Assert.Contains("Sound: EnemyDying", run.Output);
		Assert.Equal(1, PlayerPrefs.GetInt("AngryPowerups"));
		// Emptying the writer's buffer empties Output, so level 4's sounds cannot satisfy the
		// level 10 checks.
		run.output.GetStringBuilder().Clear();
		run.OpenLevel(10);
		run.Swipe(0f, -100f);
		run.driver.Wait(3f);
		Assert.False(run.Shows("sprite Common_09_ShrinkPowerup"));
		Assert.Contains("Sound: EnemyDying", run.Output);
		Assert.DoesNotContain("Sound: PlayerCaught", run.Output);
	}

	/// <summary>
	/// The pause dialog shows six buttons and prints an interstitial. The player stays frozen for a
	/// second, and turning sound off saves 0. Play resumes the upward move, so y grows past the
	/// frozen position.
	/// </summary>
	[Fact]
	public void PauseStopsTheGameAndPlayResumesIt()
	{
		GameRun run = new GameRun();
		run.OpenLevel(2);
		run.Swipe(0f, 100f);
		run.driver.Wait(0.5f);
		run.Tap("PauseButton");
		Assert.True(run.Shows("label \"Paused\""));
		foreach (string button in new[] { "SoundOnButton", "NoAdsButton", "StoreButton", "LevelsButton", "RestartButton", "SmallPlayButton" })
			Assert.True(run.Shows("button " + button + " "), button);
		Assert.Contains("Ad: interstitial at Game dialog", run.Output);
		Vector2 stopped = Player(run);
		run.driver.Wait(1f);
		Assert.Equal(stopped, Player(run));
		run.Tap("SoundOnButton");
		Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
		Assert.True(run.Shows("button SoundOffButton "));
		run.Tap("SmallPlayButton");
		Assert.False(run.Shows("label \"Paused\""));
		Assert.True(Player(run).y > stopped.y);
	}

	[Fact]
	public void GoingToTheBackgroundPausesWithoutAnAd()
	{
		GameRun run = new GameRun();
		run.OpenLevel(2);
		run.driver.Pause();
		run.driver.Wait(0.1f);
		Assert.True(run.Shows("label \"Paused\""));
		Assert.DoesNotContain("Ad: interstitial at Game dialog", run.Output);
	}

	/// <summary>
	/// Level 3 with 5 coins fails within 14 seconds. The video dialog's first blank button cancels
	/// it and the second plays the video. The new total of 25 is saved at once, while the label
	/// counts up to 20 and the free coin button disappears.
	/// </summary>
	[Fact]
	public void TheFreeCoinVideoAddsTwentyCoinsCountedOneByOne()
	{
		GameRun run = new GameRun();
		PlayerPrefs.SetInt("Coins", 5);
		run.OpenLevel(3);
		run.driver.Wait(14f);
		Assert.True(run.Shows("label \"Level Failed!\""));
		run.Tap("FreeCoinButton");
		Assert.True(run.Shows("label \"Watch a small video?\""));
		run.Tap("BlankRectangleButton", 0);
		Assert.False(run.Shows("label \"Watch a small video?\""));
		run.Tap("FreeCoinButton");
		// Tapped through the driver rather than Tap, so the checks below run without Tap's
		// half-second wait and can catch the count part-way.
		Vector2 yes = run.Where("button BlankRectangleButton ", 1);
		run.driver.Tap(yes.x, yes.y);
		Assert.Contains("Ad: video advert shown", run.Output);
		Assert.Equal(25, PlayerPrefs.GetInt("Coins"));
		run.driver.Wait(0.3f);
		// Takes the label drawn at the counter's spot and parses the text between its first pair
		// of quotes.
		int shown = int.Parse(run.Look().Find(l => l.StartsWith("label ") && l.EndsWith(" 59.8 460")).Split('"')[1]);
		Assert.InRange(shown, 1, 19);
		run.driver.Wait(1.5f);
		Assert.True(run.Shows("label \"20\" 59.8 460"));
		Assert.False(run.Shows("button FreeCoinButton "));
	}
}
