/*
 * Builds the title screen. Start places the play, info, sound, character and social buttons, drops
 * the logo in with a bouncing tween and shows a banner ad. Button handlers switch pages through
 * Main, open social pages, or toggle sound, which is kept as SoundEnabled in PlayerPrefs. Enabled
 * turns all seven stored buttons on or off together; they are created only in Start, so before
 * that they are null.
 */
using UnityEngine;

public class MainPage : Page
{
	/// <summary>
	/// Both sound buttons share one spot and exactly one is visible at a time; releasing it flips
	/// to the other.
	/// </summary>
	private FButton _soundOnButton;
	private FButton _soundOffButton;
    private FButton _playButton;
	private FButton _twitterButton;
	private FButton _facebookButton;
	private FButton _infoButton;
	private FButton _characterButton;

	public MainPage()
	{
		ListenForUpdate(HandleUpdate);
		ListenForResize(HandleResize);
	}

	public override void Start()
	{
        // Makes the container order its children by their sortZ values.
        shouldSortByZ = true;

        _playButton = new FButton("PlayButton");
		AddChild(_playButton);
		_playButton.x = Futile.screen.halfWidth;
		_playButton.y = Futile.screen.halfHeight;

		_playButton.SignalRelease += HandlePlayButtonSignalRelease;

		FSprite gameLogo = new FSprite("Gamelogo");
		AddChild(gameLogo);

		gameLogo.x = Futile.screen.halfWidth;
		gameLogo.y = Futile.screen.halfHeight + Futile.screen.halfHeight / 2.0f;

		// The resting spot is saved before the logo moves above the top edge. It is placed at 1.1
		// times the screen height plus its half height, so its bottom edge starts out of view.
		Vector2 desPos = new Vector2(gameLogo.x, gameLogo.y);
		gameLogo.y = Futile.screen.height * 1.1f + (gameLogo.textureRect.height / 2.0f);

		// The first tween targets the current y, so it acts as a 0.25 s hold off screen. The logo
		// then drops in and bounces 10%, 5% and 2.5% above its resting y over 1.12 s in all; for
		// example, a resting y of 480 gives peaks of 528, 504 and 492.
		TweenChain chain = new TweenChain();
		chain.append(new Tween(gameLogo, 0.25f, new TweenConfig().floatProp("y", gameLogo.y)));
		chain.append(new Tween(gameLogo, 0.25f, new TweenConfig().floatProp("y", desPos.y)));
		chain.append(new Tween(gameLogo, 0.12f, new TweenConfig().floatProp("y", desPos.y + (desPos.y * 0.1f))));
		chain.append(new Tween(gameLogo, 0.1f, new TweenConfig().floatProp("y", desPos.y)));
		chain.append(new Tween(gameLogo, 0.1f, new TweenConfig().floatProp("y", desPos.y + (desPos.y * 0.05f))));
		chain.append(new Tween(gameLogo, 0.1f, new TweenConfig().floatProp("y", desPos.y)));
		chain.append(new Tween(gameLogo, 0.1f, new TweenConfig().floatProp("y", desPos.y + (desPos.y * 0.025f))));
		chain.append(new Tween(gameLogo, 0.05f, new TweenConfig().floatProp("y", desPos.y)));
		chain.append(new Tween(gameLogo, 0.05f, new TweenConfig().floatProp("y", desPos.y)));
		chain.play();

		_infoButton = new FButton("InfoButton");
		AddChild(_infoButton);
		_infoButton.x = _infoButton.sprite.width / 2.0f + (Futile.screen.halfWidth * 0.02f);
		_infoButton.y = _infoButton.sprite.height / 2.0f + (Futile.screen.halfHeight * 0.02f);
		_infoButton.SignalRelease += HandleInfoButtonSignalRelease;


		_soundOnButton = new FButton("SoundOnButton");		
		_soundOnButton.x = _infoButton.x + _soundOnButton.sprite.width + (Futile.screen.halfWidth * 0.02f);
		_soundOnButton.y = _infoButton.y;
		_soundOnButton.SignalRelease += Handle_soundOnButtonSignalRelease;
		AddChild(_soundOnButton);

		_soundOffButton = new FButton("SoundOffButton");		
		_soundOffButton.x = _soundOnButton.x;
		_soundOffButton.y = _soundOnButton.y;
		_soundOffButton.SignalRelease += Handle_soundOffButtonSignalRelease;
		AddChild(_soundOffButton);

		// A value of 1 shows the on button; any other value, including 0 from a missing key, shows
		// the off button.
		if (PlayerPrefs.GetInt("SoundEnabled") == 1)
		{
			_soundOffButton.isVisible = false;
		}
		else
		{
			_soundOnButton.isVisible = false;
		}


		_characterButton = new FButton("CharacterButton");
		AddChild(_characterButton);
		_characterButton.x = _soundOnButton.x + _characterButton.sprite.width + (Futile.screen.halfWidth * 0.02f);
		_characterButton.y = _infoButton.y;
		_characterButton.SignalRelease += HandleCharacterButtonSignalRelease;

		_twitterButton = new FButton("TwitterButton");
		AddChild(_twitterButton);
		_twitterButton.x = Futile.screen.width - _twitterButton.sprite.width / 2.0f - (Futile.screen.halfWidth * 0.02f);
		_twitterButton.y = _twitterButton.sprite.height / 2.0f + (Futile.screen.halfHeight * 0.02f);
		_twitterButton.SignalRelease += HandleTwitterButtonSignalRelease;

		_facebookButton = new FButton("FacebookButton");
		AddChild(_facebookButton);
		_facebookButton.x = _twitterButton.x - _facebookButton.sprite.width - (Futile.screen.halfWidth * 0.02f);
		_facebookButton.y = _twitterButton.y;
		_facebookButton.SignalRelease += HandleFacebookButtonSignalRelease;


		FSprite followUs = new FSprite("FollowUs");
		AddChild(followUs);
		// Aligns the label's left edge with the Facebook button's left edge and stacks the label
		// above the button with a margin.
		followUs.x = _facebookButton.x - _facebookButton.sprite.width / 2.0f + (followUs.width / 2.0f);
		followUs.y = _facebookButton.y + _facebookButton.sprite.height / 2.0f + followUs.height / 2.0f + (Futile.screen.halfWidth * 0.02f);

		FSprite followUsArrow = new FSprite("FollowUsArrow");
		AddChild(followUsArrow);
		// The arrow's right edge touches the Facebook button's left edge, and its top edge sits at
		// the height of the label's center.
		followUsArrow.x = _facebookButton.x - _facebookButton.sprite.width / 2.0f - followUsArrow.width / 2.0f;
		followUsArrow.y = followUs.y - followUsArrow.height / 2.0f;

		// Show main banner ad
		Main.instance.ShowAd("Main menu");
	}

	void HandleQuitButtonSignalRelease (FButton button)
	{
		Application.Quit();
	}

	/// <summary>
	/// Releasing the visible on button turns sound off: it swaps visibility, stops the music and
	/// saves 0. Save writes the prefs immediately instead of waiting for quit.
	/// </summary>
	void Handle_soundOnButtonSignalRelease (FButton button)
	{
		_soundOnButton.isVisible = false;
		_soundOffButton.isVisible = true;

		FSoundManager.StopMusic();

		PlayerPrefs.SetInt("SoundEnabled", 0);
		PlayerPrefs.Save();
	}

	void Handle_soundOffButtonSignalRelease (FButton button)
	{
		_soundOnButton.isVisible = true;
		_soundOffButton.isVisible = false;
		
		// Music playback starts here at 0.5 volume when sound is switched on.
		FSoundManager.PlayMusic("ThemeMusic", 0.5f);

		PlayerPrefs.SetInt("SoundEnabled", 1);
		PlayerPrefs.Save();
	}

	void HandleInfoButtonSignalRelease (FButton button)
	{
		Main.instance.GoToPage(PageType.InfoPage);
	}

	void HandleCharacterButtonSignalRelease (FButton button)
	{
		Main.instance.GoToPage(PageType.CharacterPage);
	}

	void HandleFacebookButtonSignalRelease (FButton button)
	{
		Application.OpenURL("http://www.facebook.com/weltania");
	}

	void HandleTwitterButtonSignalRelease (FButton button)
	{
		Application.OpenURL("http://twitter.com/weltania");
	}

	protected void HandleResize(bool wasOrientationChange)
	{

	}

	void HandlePlayButtonSignalRelease(FButton button)
	{
		Main.instance.GoToPage(PageType.LocationPage);
	}

	protected void HandleUpdate()
	{
	}

	public override void OnEnter()
	{

	}

	/// <summary>
	/// EnableButton ignores null, so this can run before Start has created the buttons.
	/// </summary>
	public override void Enabled(bool enabled)
	{
		EnableButton(_playButton, enabled);
		EnableButton(_soundOnButton, enabled);
		EnableButton(_soundOffButton, enabled);
		EnableButton(_twitterButton, enabled);
		EnableButton(_facebookButton, enabled);
		EnableButton(_infoButton, enabled);
		EnableButton(_characterButton, enabled);
	}
}
