/*
 * Shows three location buttons in a centered row, with a back button. Releasing the first location
 * button opens the level page for location 1, and that button carries a label with its saved star
 * total.
 */
using UnityEngine;

public class LocationPage : Page
{
	public LocationPage()
	{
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

		FButton location1Button = new FButton("Location1");
		AddChild(location1Button);

		// The outer buttons sit one sprite width plus a 2% margin to either side of the centered
		// middle button.
		location1Button.x = Futile.screen.halfWidth - location1Button.sprite.width - (Futile.screen.halfWidth * 0.02f);
		location1Button.y = Futile.screen.halfHeight;

		location1Button.SignalRelease += HandleLocation1ButtonSignalRelease;

		// GetInt gives 0 when the key is absent.
		FLabel location1StarsLabel = new FLabel(GameConfig.kFontName, string.Format("{0}/90", PlayerPrefs.GetInt("Location1Stars")));
		// The label is a child of the button, so its position is relative to the button's center.
		// The offset uses the text height from before the 0.65 scale is applied.
		location1StarsLabel.y -= location1StarsLabel.textRect.height * 0.5f + (location1StarsLabel.textRect.height * 0.3f);
		location1StarsLabel.scale = 0.65f;
		location1Button.AddChild(location1StarsLabel);

		FButton location2Button = new FButton("Location2");
		AddChild(location2Button);

		location2Button.x = Futile.screen.halfWidth;
		location2Button.y = Futile.screen.halfHeight;

		FButton location3Button = new FButton("Location3");
		AddChild(location3Button);

		location3Button.x = Futile.screen.halfWidth + location3Button.sprite.width + (Futile.screen.halfWidth * 0.02f);
		location3Button.y = Futile.screen.halfHeight;
	}

	void HandleLocation1ButtonSignalRelease (FButton button)
	{
		Main.instance.GoToPage(PageType.LevelPage, 1);
	}

	void HandleBackButtonSignalRelease (FButton button)
	{
		Main.instance.GoToPage(PageType.MainPage);
	}

	protected void HandleResize(bool wasOrientationChange)
	{

	}

	protected void HandleUpdate()
	{
	}
}
