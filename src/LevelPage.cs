/*
 * Shows one location's level grid. Start lays out thirty numbered buttons in six rows of five and
 * picks each sprite from stars saved in PlayerPrefs. It also sets _nextLevel, which the click
 * handler then reads to decide whether a level may open.
 */
using UnityEngine;

public class LevelPage : Page
{
	private int _location = 1;
	private int _nextLevel = 1;

	public LevelPage(int location)
	{
		_location = location;

		ListenForUpdate(HandleUpdate);
		ListenForResize(HandleResize);
	}

	public override void Start()
	{
		FButton backButton = new FButton("BackButton");
		AddChild(backButton);

		backButton.x = (backButton.sprite.width / 2.0f) + (Futile.screen.halfWidth * 0.02f);
		backButton.y = (backButton.sprite.height / 2.0f) + (Futile.screen.halfHeight * 0.02f);

		backButton.SignalRelease += HandleBackButtonSignalRelease;

		FButton tempButton = new FButton("LevelButton0");

		// With w as the sprite width and g as the margin, the column offsets from center are
		// -2w-2g, -w-g, 0, w+g and 2w+2g, which centers the five columns.
		float startingX = Futile.screen.halfWidth + (-tempButton.sprite.width * 2.0f - (Futile.screen.halfWidth * 0.02f * 2.0f));
		// The top row sits 2.5h+2.5g above center; six rows stepping down by h+g end 2.5h+2.5g
		// below it, which centers the grid vertically.
		float startingY = Futile.screen.halfHeight + (Futile.screen.halfHeight * 0.02f / 2.0f) + ((tempButton.sprite.height / 2.0f) + (tempButton.sprite.height * 2.0f)) + (Futile.screen.halfHeight * 0.02f * 2.0f);
		
		float posX = startingX;

		string levelName = _location == 1 ? GameConfig.kLocation1Name : GameConfig.kLocation2Name;
		FLabel locationLabel = new FLabel(GameConfig.kFontName, levelName);
		locationLabel.x = Futile.screen.halfWidth;
		locationLabel.y = startingY + tempButton.sprite.height;
		AddChild(locationLabel);

		int index = 1;

		for (int i = 0; i < 6; i++)
		{
			posX = startingX;

			for (int j = 0; j < 5; j++)
			{
				string buttonName = "LevelButtonLocked";

				string starsKey = string.Format("Level{0}_{1}Stars", _location, index);

				// _nextLevel advances during the walk, so only level 1 or the level right after a
				// saved one unlocks. For example, saves of 3 and 1 stars for levels 1 and 2 give
				// LevelButton3, LevelButton1 and LevelButton0, and every later level is locked.
				if (index == _nextLevel && !PlayerPrefs.HasKey(starsKey))
				{
					buttonName = "LevelButton0";
				}
				else if (PlayerPrefs.HasKey(starsKey))
				{
					buttonName = "LevelButton";
					int starsForLevel = PlayerPrefs.GetInt(starsKey);
					buttonName = string.Format("{0}{1}", buttonName, starsForLevel);

					_nextLevel = index + 1;
				}

				FButton levelButton = new FButton(buttonName);
				AddChild(levelButton);

				levelButton.x = posX;
				levelButton.y = startingY;

				levelButton.data = index;

				levelButton.SignalRelease += HandleLevelButtonSignalRelease;

				if (buttonName != "LevelButtonLocked")
				{
					FLabel levelLabel = new FLabel(GameConfig.kFontName, string.Format("{0}", index));
					levelLabel.x = levelButton.x;
					levelLabel.y = levelButton.y + (levelButton.sprite.textureRect.height * 0.12f);

					AddChild(levelLabel);
				}

				index = index + 1;

				posX = posX + levelButton.sprite.width + (Futile.screen.halfWidth * 0.02f);
			}

			startingY = startingY - (tempButton.sprite.height + (Futile.screen.halfHeight * 0.02f));
		}
	}

	void HandleLevelButtonSignalRelease(FButton button)
	{
		int index = (int)button.data;
		string starsKey = string.Format("Level{0}_{1}Stars", _location, index);

		// This is the grid's rule reduced to one test: the level is saved, or it equals the final
		// _nextLevel. Locked buttons still fire but open nothing.
		if ((index == _nextLevel && !PlayerPrefs.HasKey(starsKey)) || PlayerPrefs.HasKey(starsKey))
		{
			Main.instance.GoToPage(PageType.GamePage, _location, button.data);
		}
	}

	void HandleBackButtonSignalRelease (FButton button)
	{
		Main.instance.GoToPage(PageType.LocationPage);
	}

	protected void HandleResize(bool wasOrientationChange)
	{

	}

	protected void HandleUpdate()
	{
	}
}
