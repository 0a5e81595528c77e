/*
 * Runs the app from one MonoBehaviour. Start stores the static instance, writes default
 * PlayerPrefs, starts the billing and ad SDKs and sets up Futile. It then tiles the background,
 * builds a HUD of store button, coin and star counters and a more button, and opens the main page.
 * GoToPage either replaces the current page or pushes a new page over it, and PopPage removes the
 * top page and shows the one below. Both set HUD visibility for the page on top and then call its
 * OnEnter. Main also handles the Android back key, ad-ended events and Twitter posting.
 */
using UnityEngine;
using System.Collections.Generic;

public class Main : MonoBehaviour
{
	/// <summary>
	/// Pages in the order they were added; PopPage returns to the last entry after removing
	/// _currentPage.
	/// </summary>
	List<Page> _pages = new List<Page>();
	/// <summary>
	/// Set in Start, so it is null until Start has run.
	/// </summary>
	public static Main instance;
	Page _currentPage;
	public Page CurrentPage{
		get{ return _currentPage; }
	}
	
	FSprite _star;
	FLabel _starsLabel;
	
	FSprite _coin;
	FLabel _coinLabel;
	
	FButton _storeButton;
	
	Dialog _dialog;
	FButton _moreButton;

	
	public float width;
	public float height;
	public float halfWidth;
	public float halfHeight;
	
	
	/// <summary>
	/// Holds the message across the Twitter login, which finishes later in TwitterLoginSucceeded.
	/// </summary>
	string _tweetMessage = string.Empty;
	
	void OnEnable()
	{
		// listen for all login events
		TwitterManager.loginSucceededEvent += TwitterLoginSucceeded;
		Vungle.onAdEndedEvent += onVungleAdEndEvent;
	}
	void OnDisable()
	{
		// remove all event handlers
		TwitterManager.loginSucceededEvent -= TwitterLoginSucceeded;
		Vungle.onAdEndedEvent -= onVungleAdEndEvent;
	}
	
	/// <summary>
	/// Disabling shrinks the hit rectangle to zero so touches miss the button, and enabling
	/// restores it from the sprite's texture rect. Nothing changes for a null button or one that is
	/// already in the wanted state.
	/// </summary>
	void EnableButton(FButton button, bool enabled)
	{
		if(button != null){
			if(enabled && !button.isEnabled){
				button.hitRect = button.sprite.textureRect;
				button.isEnabled = enabled;
			}
			else if(!enabled && button.isEnabled){
				button.hitRect = new Rect(0, 0, 0, 0);
				button.isEnabled = enabled;
			}
		}
	}
	
	/// <summary>
	/// Runs on every GUI event. While NoAds is not 1, it keeps the current page and both HUD
	/// buttons enabled; with NoAds set to 1, nothing is changed here.
	/// </summary>
	void OnGUI()
	{
		if(PlayerPrefs.GetInt("NoAds") != 1){
			bool enabled = true;
			if(_currentPage != null){
				_currentPage.Enabled(enabled);
			}
			EnableButton(_moreButton, enabled);
			EnableButton(_storeButton, enabled);
		}
	}
	
	public void Update()
	{
		// Unity reports the Android back key as Escape.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
			PromptQuit();
	}
	
	/// <summary>
	/// Writes a default only for missing keys, so saved progress is kept, and each default is saved
	/// at once.
	/// </summary>
	void SetupPlayerPrefs()
	{
		if (!PlayerPrefs.HasKey("SoundEnabled"))
		{
			PlayerPrefs.SetInt("SoundEnabled", 1);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("Character"))
		{
			PlayerPrefs.SetInt("Character", 1);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("TotalStars"))
		{
			PlayerPrefs.SetInt("TotalStars", 0);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("Location1Stars"))
		{
			PlayerPrefs.SetInt("Location1Stars", 0);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("Coins"))
		{
			PlayerPrefs.SetInt("Coins", 0);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("CoinDoubler"))
		{
			PlayerPrefs.SetInt("CoinDoubler", 0);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("AngryPowerups"))
		{
			PlayerPrefs.SetInt("AngryPowerups", 1);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("InvisiblePowerups"))
		{
			PlayerPrefs.SetInt("InvisiblePowerups", 1);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("ShrinkPowerups"))
		{
			PlayerPrefs.SetInt("ShrinkPowerups", 1);
			PlayerPrefs.Save();
		}
		if (!PlayerPrefs.HasKey("NoAds"))
		{
			PlayerPrefs.SetInt("NoAds", 0);
			PlayerPrefs.Save();
		}
	}
	
	void Start()
	{		
		// Assigned first so pages created later in Start can reach Main.instance.
		instance = this;
		SetupPlayerPrefs();

		Chartboost.init(GameConfig.kChartboostGooglePlayAppId, GameConfig.kChartboostGooglePlaySignature, GameConfig.kChartboostAppStoreAppId, GameConfig.kChartboostAppStoreSignature, true);
		
		// The ready handler is attached before Initialise so its callback is not missed.
		Unibiller.onBillerReady += onInitialised;
		Unibiller.Initialise();

		Vungle.init(GameConfig.kVungleAndroidAppId, GameConfig.kVungleIOSAppId);
		
		FutileParams fParams;
		
		if(GameConfig.kIsPortrait)
			fParams = new FutileParams(false, false, true, false);
		else 
			fParams = new FutileParams(true, true, false, false);
		
		// Futile picks a level from the screen size, and the level's suffix selects the atlas and
		// font assets loaded below.
		fParams.AddResolutionLevel(480.0f, 1.0f, 1.0f, "_scale1");
		fParams.AddResolutionLevel(960.0f, 2.0f, 2.0f, "_scale2");
		fParams.AddResolutionLevel(1024.0f, 2.0f, 2.0f, "_scale2");
		fParams.AddResolutionLevel(1280.0f, 2.0f, 2.0f, "_scale2");
		
		fParams.AddResolutionLevel(2048.0f, 4.0f, 4.0f, "_scale4");

		fParams.origin = new Vector2(0f,0f);

		Futile.instance.Init(fParams);
		Futile.atlasManager.LoadAtlas("Atlases/UI");
		Futile.atlasManager.LoadAtlas("Atlases/General");
		Futile.atlasManager.LoadAtlas("Atlases/UIFonts");
		
		
		float baseline = Futile.resourceSuffix == "_scale4" ? -4.0f : -8.0f;
		Futile.atlasManager.LoadFont(GameConfig.kFontName, GameConfig.kFontName + Futile.resourceSuffix, "Atlases/" + GameConfig.kFontName + Futile.resourceSuffix, 1.0f, baseline);
		
		// With Z sorting on, the tiles' sortZ of -2 keeps them behind items left at the default.
		Futile.stage.shouldSortByZ = true;
			
		width = Futile.screen.width;
		height = Futile.screen.height;
		halfWidth = Futile.screen.halfWidth;
		halfHeight = Futile.screen.halfHeight;
		
		// Covers the screen with tiles row by row, starting from the origin. The first tile of a
		// row moves in by half its width and the first row up by half its height, so tile edges
		// start at 0. A row ends once the next tile's left edge would pass the screen width. Rows
		// stop once y exceeds the height plus half a tile. For example, a 480x320 screen with
		// 100x100 tiles gives columns at 50 to 450 and rows at 50 to 350, 20 tiles in all.
		float x = 0.0f;
		float startX = x;
		float y = 0.0f;
		
		// Supplies a tile height for the first loop check; the loop creates a new sprite on every
		// pass.
		FSprite tempBackground = new FSprite("BackgroundTile");
		
		while(y <= instance.height + tempBackground.height/2.0f)
		{
			if(tempBackground != null)
				tempBackground = new FSprite("BackgroundTile");
			tempBackground.sortZ = -2.0f;
			Futile.stage.AddChild(tempBackground);
			
			if(x == startX)
			{
				x += tempBackground.width/2.0f;
				if(y == 0.0f)
					y = tempBackground.height/2.0f;
			}
			
			tempBackground.x = x;
			tempBackground.y = y;
			x += tempBackground.width;
			
			if(x - tempBackground.width/2.0f > Futile.screen.width)
			{
				x = startX;
				y += tempBackground.height;
			}
		}
		
		_storeButton = new FButton("StoreButton");
		Futile.stage.AddChild(_storeButton);
		
		_storeButton.x = _storeButton.sprite.textureRect.width/2.0f;
		_storeButton.y = Futile.screen.height - (_storeButton.sprite.textureRect.height/2.0f);
		
		_storeButton.SignalRelease += Handle_storeButtonSignalRelease;
		
		_coin = new FSprite("StatCoin");
		Futile.stage.AddChild(_coin);
		// Coin and star sit right of the store button with a 2% margin, and ShowHideStoreButton
		// later slides them by the button width.
		_coin.x = _storeButton.sprite.width + _coin.width/2.0f + Futile.screen.width*0.02f;
		_coin.y = Futile.screen.height*0.963f + _coin.height/2.0f;
		
		_coinLabel = new FLabel(GameConfig.kFontName, string.Format("{0}", PlayerPrefs.GetInt("Coins")));
		_coinLabel.alignment = FLabelAlignment.Left;
		Futile.stage.AddChild(_coinLabel);
		_coinLabel.x = _coin.x + _coin.width/2.0f + Futile.screen.halfWidth*0.02f;
		_coinLabel.y = _coin.y;
		_coinLabel.scale = 0.9f;
		
		_star = new FSprite("StatStar");
		Futile.stage.AddChild(_star);
		_star.x = _storeButton.sprite.width + _star.width/2.0f + Futile.screen.width*0.02f;
		_star.y = Futile.screen.height*0.93f + _star.height/2.0f;
		
		_starsLabel = new FLabel(GameConfig.kFontName, string.Format("{0}/180", PlayerPrefs.GetInt("TotalStars")));
		Futile.stage.AddChild(_starsLabel);
		_starsLabel.alignment = FLabelAlignment.Left;
		_starsLabel.x = _star.x + _star.width/2.0f + Futile.screen.halfWidth*0.02f;
		_starsLabel.y = _star.y;
		_starsLabel.scale = 0.9f;
		
		_moreButton = new FButton("MoreButton");
		Futile.stage.AddChild(_moreButton);
		_moreButton.x = Futile.screen.width*0.991f - _moreButton.sprite.width/2.0f;
		_moreButton.y = Futile.screen.height*0.994f;
		_moreButton.SignalRelease += Handle_moreButtonSignalRelease;

		if(PlayerPrefs.GetInt("SoundEnabled") == 1)
			FSoundManager.PlayMusic("ThemeMusic", 0.5f);
		
		GoToPage(PageType.MainPage);
	}

	void onInitialised (UnibillState result)
	{
		
	}

	void Handle_storeButtonSignalRelease (FButton button)
	{
		GoToPage(PageType.StorePage);
	}		
	
	void Handle_moreButtonSignalRelease (FButton button)
	{
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample+Studio");
	}
	
	/// <summary>
	/// Reads both counts from PlayerPrefs, so callers must write new values there first.
	/// </summary>
	public void UpdateStats()
	{
		_coinLabel.text = string.Format("{0}", PlayerPrefs.GetInt("Coins"));
		_starsLabel.text = string.Format("{0}/{1}", PlayerPrefs.GetInt("TotalStars"), GameConfig.kTotalStars);
	}
	
	/// <summary>
	/// Does nothing unless there is a current page and at least two pages. The page below is shown
	/// again without calling its Start, but its OnEnter is called.
	/// </summary>
	public void PopPage()
	{
		if(_currentPage != null && _pages.Count > 1)
		{
			Futile.stage.RemoveChild(_currentPage);
			_pages.Remove(_currentPage);
			_currentPage = _pages[_pages.Count - 1];
			_currentPage.isVisible = true;
			
			//Should we show the current stats
			bool showStats = true;
			if(_currentPage is GamePage)
				showStats = false;
			bool showStore = true;
			// Stats are hidden only over a GamePage, and the store button is hidden over a
			// GamePage and over both store pages.
			if(_currentPage is GamePage || _currentPage is StorePage || _currentPage is CoinStorePage)
				showStore = false;
				
			_coin.isVisible = showStats;
			_coinLabel.isVisible = showStats;
			_star.isVisible = showStats;
			_starsLabel.isVisible = showStats;
			UpdateStats();
			
			ShowHideStoreButton(showStore);
			
			_moreButton.isVisible = showStats;
			
			_currentPage.OnEnter();
		}
	}
	
	/// <summary>
	/// data must be a boxed int for LevelPage and GamePage, and data2 must be one for GamePage too;
	/// other pages ignore both. Store, character and coin store pages are pushed over the current
	/// page, which is hidden but kept. Every other type removes the current page first. An unknown
	/// type leaves the current page in place but still refreshes the HUD and calls its OnEnter
	/// again.
	/// </summary>
	public void GoToPage (PageType pageType,  object data = null, object data2 = null)
	{
		Page page = null;
		
		bool showStats = true;
		bool shouldRemove = true;
		bool showMoreButtonAndStore = true;
		
		if(pageType == PageType.MainPage)
			page = new MainPage();
		else if(pageType == PageType.LocationPage)
			page = new LocationPage();
		else if(pageType == PageType.LevelPage)
			page = new LevelPage((int) data);
		else if(pageType == PageType.GamePage)
		{
			page = new GamePage((int) data, (int) data2);
			showStats = false;
			showMoreButtonAndStore = false;
		}
		else if(pageType == PageType.InfoPage)
			page = new InfoPage();
		else if(pageType == PageType.StorePage)
		{
			page = new StorePage();
			shouldRemove = false;
			showMoreButtonAndStore = false;
		}
		else if(pageType == PageType.CharacterPage)
		{
			page = new CharacterPage();
			shouldRemove = false;
		}
		else if(pageType == PageType.CoinStorePage)
		{
			page = new CoinStorePage();
			shouldRemove = false;
			showMoreButtonAndStore = false;
		}
		
		if(shouldRemove && page != null)
		{
			if(_currentPage != null)
			{
				Futile.stage.RemoveChild(_currentPage);
				_pages.Remove(_currentPage);
			}
		}
		else if(!shouldRemove && page != null)
			_currentPage.isVisible = false;
		
		if(page != null)
		{
			_currentPage = page;
			_pages.Add(_currentPage);
			Futile.stage.AddChild(_currentPage);
			// Start runs once the page is on the stage, and before OnEnter.
			_currentPage.Start();
		}
		
		//Should we show the current stats
		_coin.isVisible = showStats;
		_coinLabel.isVisible = showStats;
		_star.isVisible = showStats;
		_starsLabel.isVisible = showStats;
		UpdateStats();
		
		// For GamePage both flags are false, so the store button is hidden, as PopPage does.
		ShowHideStoreButton(showMoreButtonAndStore);
		
		_moreButton.isVisible = showStats;
		_currentPage.OnEnter();
	}
	
	public void ShowAd(string location)
	{
		if(PlayerPrefs.GetInt("NoAds") != 1)
			Chartboost.showInterstitial(location);
	}
	
	/// <summary>
	/// Tween completion callback, so the button is hidden only after it has slid off.
	/// </summary>
	void HideStoreButton(AbstractTween tween)
	{
		_storeButton.isVisible = false;
	}	
	
	/// <summary>
	/// Acts only when visibility changes. Hiding slides the store button and the four counters left
	/// by the button width over 0.2 s. Showing makes the button visible first and then slides all
	/// five right by the same amount.
	/// </summary>
	public void ShowHideStoreButton(bool visible)
	{
		if(_storeButton.isVisible != visible){
			if(!visible){
				Go.to(_storeButton,0.2f, new TweenConfig().floatProp("x", _storeButton.x - _storeButton.sprite.width, false).onComplete(HideStoreButton));
				Go.to(_coin,0.2f, new TweenConfig().floatProp("x", _coin.x - _storeButton.sprite.width, false));
				Go.to(_coinLabel,0.2f, new TweenConfig().floatProp("x", _coinLabel.x - _storeButton.sprite.width, false));
				Go.to(_star,0.2f, new TweenConfig().floatProp("x", _star.x - _storeButton.sprite.width, false));
				Go.to(_starsLabel,0.2f, new TweenConfig().floatProp("x", _starsLabel.x - _storeButton.sprite.width, false));
			}
			else {
				_storeButton.isVisible = true;
				Go.to(_storeButton,0.2f, new TweenConfig().floatProp("x", _storeButton.x + _storeButton.sprite.width, false));
				Go.to(_coin,0.2f, new TweenConfig().floatProp("x", _coin.x + _storeButton.sprite.width, false));
				Go.to(_coinLabel,0.2f, new TweenConfig().floatProp("x", _coinLabel.x + _storeButton.sprite.width, false));
				Go.to(_star,0.2f, new TweenConfig().floatProp("x", _star.x + _storeButton.sprite.width, false));
				Go.to(_starsLabel,0.2f, new TweenConfig().floatProp("x", _starsLabel.x + _storeButton.sprite.width, false));
			}
		}
	}
	
	
	/// <summary>
	/// Pauses the current page only when the app goes to the background; resuming does nothing
	/// here.
	/// </summary>
	void OnApplicationPause( bool pauseStatus )
	{
		if( pauseStatus == true && _currentPage != null )
			_currentPage.Pause();
	}

	
	/// <summary>
	/// The _dialog check keeps repeated back presses from stacking dialogs. The current page is
	/// paused before the dialog opens.
	/// </summary>
	void PromptQuit()
	{
		if(_dialog != null)
			return;
		if(_currentPage != null)
			_currentPage.Pause();
		_dialog = new Dialog(GameConfig.kAppName, "Do you want to exit?", "Yes", "No");
		Futile.stage.AddChild(_dialog);
		_dialog.onNoButtonClick += HandleQuitNoButtonClick;
		_dialog.onYesButtonClick += HandleQuitYesButtonClick;
	}	

	
	void HandleQuitNoButtonClick ()
	{
		Futile.stage.RemoveChild(_dialog);
		_dialog = null;
	}
	
	void HandleQuitYesButtonClick ()
	{
		Application.Quit();	
	}		
	
	/// <summary>
	/// Shows the login dialog when needed, and the stored message is then posted from
	/// TwitterLoginSucceeded.
	/// </summary>
	public void TweetMessage(string message)
	{
		_tweetMessage = message;
		
		if(!TwitterCombo.isLoggedIn())
			TwitterCombo.showLoginDialog();
		else
			PostTwitterUpdate();
	}
	
	
	#region Event listeners
	
	void TwitterLoginSucceeded( string username )
	{
		PostTwitterUpdate();
	}
	
	#endregion
	
	/// <summary>
	/// After posting, a GamePage on top is notified; other pages are not.
	/// </summary>
	void PostTwitterUpdate()
	{
		TwitterCombo.postStatusUpdate(_tweetMessage);
		
		if(_currentPage is GamePage)
			((GamePage)_currentPage).SuccessfulTweet();
	}

	void OnGameCenterInit(bool success)
	{
	}
	
	/// <summary>
	/// Ad-ended events go only to a current GamePage and are dropped otherwise.
	/// </summary>
	void onVungleAdEndEvent()
	{
		if(_currentPage is GamePage)
			((GamePage)_currentPage).VungleAdEndEvent();
	}
}
