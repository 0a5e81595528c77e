/*
 * Builds a static credits screen. Start adds a back button in the lower-left corner and a column
 * of centered text labels, and releasing the back button returns to the main page through Main.
 */
using UnityEngine;

public class InfoPage : Page
{
	public InfoPage()
	{
		// Update and resize handlers are registered at construction, before Start adds any
		// children.
		ListenForUpdate(HandleUpdate);
		ListenForResize(HandleResize);
	}

	public override void Start()
	{
		FButton backButton = new FButton("BackButton");
		AddChild(backButton);

		// Centers the button half its size in from the left and bottom edges, plus a margin of 2%
		// of the half screen size on each axis.
		backButton.x = (backButton.sprite.width / 2.0f) + (Futile.screen.halfWidth * 0.02f);
		backButton.y = (backButton.sprite.height / 2.0f) + (Futile.screen.halfHeight * 0.02f);

		backButton.SignalRelease += HandleBackButtonSignalRelease;

	    // Each label is centered horizontally at a fixed fraction of screen height, so the stack
	    // scales with resolution; the fractions fall from 0.87 down the column.
	    FLabel gameDesignLabel = new FLabel(GameConfig.kFontName, "Credits");
        gameDesignLabel.x = Futile.screen.halfWidth;
        gameDesignLabel.y = Futile.screen.height * 0.87f;
        // Unity colors use channels from 0 to 1, so the byte values are divided by 255.
        gameDesignLabel.color = new Color(216.0f / 255.0f, 103.0f / 255.0f, 28.0f / 255.0f, 1.0f);
        AddChild(gameDesignLabel);

        FLabel gameDesignValueLabel = new FLabel(GameConfig.kFontName, "Game Design/Programming");
        gameDesignValueLabel.x = Futile.screen.halfWidth;
        gameDesignValueLabel.y = Futile.screen.height * 0.823f;
        gameDesignValueLabel.color = Color.yellow;
        AddChild(gameDesignValueLabel);

        FLabel gameDesignValueLabel2 = new FLabel(GameConfig.kFontName, "Alex Morgan");
        gameDesignValueLabel2.x = Futile.screen.halfWidth;
        gameDesignValueLabel2.y = Futile.screen.height * 0.777f;
        AddChild(gameDesignValueLabel2);

        FLabel gameDesignValueLabel3 = new FLabel(GameConfig.kFontName, "@WeltaNia");
        gameDesignValueLabel3.x = Futile.screen.halfWidth;
        gameDesignValueLabel3.y = Futile.screen.height * 0.737f;
        AddChild(gameDesignValueLabel3);


        FLabel artLabel = new FLabel(GameConfig.kFontName, "Art");
        artLabel.x = Futile.screen.halfWidth;
        artLabel.y = Futile.screen.height * 0.607f;
        artLabel.color = Color.yellow;
        AddChild(artLabel);

        FLabel artValueLabel = new FLabel(GameConfig.kFontName, "Sam Rivers");
        artValueLabel.x = Futile.screen.halfWidth;
        artValueLabel.y = Futile.screen.height * 0.569f;
        AddChild(artValueLabel);

        FLabel artValueLabel2 = new FLabel(GameConfig.kFontName, "http://artist-portfolio.example");
        artValueLabel2.x = Futile.screen.halfWidth;
        artValueLabel2.y = Futile.screen.height * 0.532f;
        AddChild(artValueLabel2);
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
