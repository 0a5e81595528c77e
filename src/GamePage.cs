/*
 * Runs one level of a tile-maze game. Start reads a tiled map into a grid of Tile objects holding
 * walls, doors and gates, then creates help spots, coins, powerups, switches, the player and the
 * enemies, and builds the HUD. Swipes set the player's direction. MoveCharacter tweens any
 * character toward a tile, and CharacterAnimationFinishedCallback recomputes its tile and calls
 * DoCharacterMovement for the next step, so movement is a chain of tween callbacks rather than a
 * per-frame loop. HandleUpdate collects items every frame, and checks enemy contact and help spots
 * while _gameRunning is true. Clearing every coin, or losing all three lives, pauses play and
 * opens the shared menu overlay, which also handles pausing, the store, and the rewarded-video
 * coin award; results are written to PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GamePage : Page, FSingleTouchableInterface {
	/// <summary>
	/// The constructor sets both grid sizes again from GameConfig.kIsPortrait before allocating
	/// _tiles: 8 rows by 6 columns in portrait, 6 rows by 8 columns in landscape.
	/// </summary>
	private int MAX_ROWS = 8;
	private int MAX_COLUMNS = 6;
    /// <summary>
    /// A swipe counts only when its larger axis is more than 1.5 times its smaller one. For
    /// example, dx 90 and dy 30 give a ratio of 3 and move right, while dx 40 and dy 30 give about
    /// 1.33 and are ignored.
    /// </summary>
    private static float g_motionXYRatioThreshold = 1.5f;
	/// <summary>
	/// Draw order for characters. Gates use one below it (11) so characters draw over them, and a
	/// character passing through a door drops to OBJECTS_Z - 1 (6) until it comes out.
	/// </summary>
	private static int CHARACTER_Z = 12;
	private static int OBJECTS_Z = 7;
	/// <summary>
	/// Seconds for each flight of the award coin sprite; with kFreeVungleCoins at 20, the whole
	/// award animation takes about 1 second.
	/// </summary>
	private static float kCoinAwardTime = 0.05f;
	private static int kFreeVungleCoins = 20;
	
	/// <summary>
	/// Frame duration given to both the ticket and sparkle FAnimation objects.
	/// kTicketAnimationDelay is how long they play, and kTicketAnimationDelay2 is how long they
	/// then stay paused before the cycle repeats.
	/// </summary>
	static int kTicketAnimationDuration = 75;
	static float kTicketAnimationDelay = 0.75f;
	static float kTicketAnimationDelay2 = 3f;
	
	/// <summary>
	/// Selects the buttons and title that DisplayMenuDialog builds. Only Won adds the coin total,
	/// the star fly-in and the Next button; Fail and Won both add the free-coin ticket.
	/// </summary>
	private enum MenuType : int {
		Pause = 0,
		Fail = 1,
		Won = 2,	
	}
	
	// Private members
	private Character _character;
	/// <summary>
	/// Loaded in Start. All tile-to-pixel conversions use its tile size and map height: pixel y
	/// grows upward, while tile row 0 is the top row.
	/// </summary>
	private TFTMXTiledMap _tilemap;
	/// <summary>
	/// Indexed [tileY, tileX]. In landscape the map layers are written transposed into it, so the
	/// same indexing holds in both orientations.
	/// </summary>
	private Tile[,] _tiles;
	private List<Enemy> _enemies = new List<Enemy>();
	private List<Door> _doors = new List<Door>();
	/// <summary>
	/// Coins still on the map. Start counts them, HandleUpdate decrements on contact, and the level
	/// is won when the pickup callback sees it at 0.
	/// </summary>
	private int _coinCount;
	/// <summary>
	/// Coins and powerups that can still be collected. An item is removed from this list the moment
	/// it is touched, before its pickup animation ends.
	/// </summary>
	private List<TileObject> _gameObjects = new List<TileObject>();
	/// <summary>
	/// Touch position saved in HandleSingleTouchBegan; HandleSingleTouchEnded measures the swipe
	/// from it.
	/// </summary>
	private Vector2 _ptTouchBegin;
	private FButton _pauseButton;
	/// <summary>
	/// When false, enemy contact, switch and help checks are skipped. PauseGame, the player's death
	/// and the end of the level clear it.
	/// </summary>
	private bool _gameRunning;
	private List<HelpItem> _helpItems = new List<HelpItem>();
	private int _location;
	private int _level;
	/// <summary>
	/// Set one second after Start by StartHelpCallback; until then HandleUpdate does not look for
	/// help spots.
	/// </summary>
	private bool _startHelp;
	/// <summary>
	/// True from the moment a help dialog is built until its exit slide ends, which keeps
	/// CheckHelpItem from opening a second one.
	/// </summary>
	private bool _helpDisplayed;
	private FContainer _helpDialog;
	private FContainer _menuDialog;
	private FButton _soundOnButton;
	private FButton _soundOffButton;
	private bool _isSoundOn = true;
	private List<Gate> _gates = new List<Gate>();
	private List<Switch> _switches = new List<Switch>();
	/// <summary>
	/// Coins picked up in this run. It is shown in the HUD, doubled by CoinDoubler on a win, and
	/// added to the stored total; the video award's animation also raises it.
	/// </summary>
	private int _coinsCollected;
	private FButton _powerupButton;
	/// <summary>
	/// Whether the powerup bar is slid out. _powerBarIsLowering blocks further toggles until the
	/// 0.3 second slide finishes.
	/// </summary>
	private bool _powerBarIsDown;
	private bool _powerBarIsLowering;
	private FContainer _powerupBar;
	private FLabel _angryPowerUpCount;
	private FLabel _invisiblePowerUpCount;
	private FLabel _shrinkPowerUpCount;
	private FLabel _coinCountLabel;
	/// <summary>
	/// HUD stars for the three lives. DeathDoneCallback removes them from right to left, and the
	/// count left at the win decides the level's star rating.
	/// </summary>
	private FSprite[] _lifeStars = new FSprite[3];
	private int _lives = 3;
	private FButton _noAdsButton;
	/// <summary>
	/// In-memory copies of the stored powerup counts. They are reloaded from PlayerPrefs in OnEnter
	/// and written back each time one is used.
	/// </summary>
	private int _angryPowerUps;
	private int _invisiblePowerUps;
	private int _shrinkPowerUps;
	private Dialog _dialog;
	/// <summary>
	/// True only during the help dialog's entry bounce; taps made then are ignored entirely.
	/// </summary>
	private bool _helpAnimationPlaying;
	private FButton _storeButton;
	private FButton _levelsButton;
	private FButton _restartButton;
	private FButton _playButton;
	private FButton _nextButton;
	private FButton _freeCoinButton;
	/// <summary>
	/// Start point of the award coin; each flight restarts from here. _freeCoinCount holds the
	/// number of flights left.
	/// </summary>
	private Vector2 _coinOrgPos;
	private int _freeCoinCount;
	private FAnimatedSprite _animatedTicketSprite;
	private FAnimatedSprite _animatedSparkleSprite;	
	private FSprite _alarm1;
	private FSprite _alarm2;
	
    /// <summary>
    /// Records the level and subscribes to touch, update and resize. The map and all sprites are
    /// built later in Start, so _tiles exists here but holds no Tile objects until then.
    /// </summary>
    public GamePage(int location, int level) {
        _location = location;
        _level = level;

        EnableSingleTouch();
        ListenForUpdate(HandleUpdate);
        ListenForResize(HandleResize);

		if (GameConfig.kIsPortrait) {
			MAX_ROWS = 8;
			MAX_COLUMNS = 6;
		} else {
			MAX_ROWS = 6;
			MAX_COLUMNS = 8;
		}

		// Allocation only. Start fills every cell with a new Tile before reading the wall layers.
		_tiles = new Tile[MAX_ROWS, MAX_COLUMNS];
    }

    #region FButton delegate functions
    #endregion
    #region FSingleTouchableInterface implementation
    /// <summary>
    /// Returning true claims the touch so its end is delivered as a swipe. No swipe starts while a
    /// menu is open. When no help dialog is shown, a touch on the pause button's texture rectangle
    /// is refused so the button receives it. While help is shown, any touch is claimed so that
    /// ending it can close the dialog.
    /// </summary>
    bool FSingleTouchableInterface.HandleSingleTouchBegan(FTouch touch) {
        if (_menuDialog != null) {
            return false;
        }

        if (_helpDisplayed) {
        } else {
            if (_pauseButton.sprite.textureRect.Contains(_pauseButton.GlobalToLocal(touch.position))) {
                return false;
            }
        }

        _ptTouchBegin = touch.position;
        return true;
    }
    void FSingleTouchableInterface.HandleSingleTouchMoved(FTouch touch) {
    }
    /// <summary>
    /// Closes a shown help dialog, then turns the swipe into a direction for the player. The
    /// direction is applied at once only when the player can turn there now; otherwise it is left
    /// in nextState for DoCharacterMovement to take at the next tile.
    /// </summary>
    void FSingleTouchableInterface.HandleSingleTouchEnded(FTouch touch) {
        // Remove help dialog
        if (_helpDisplayed) {			
            // During the entry bounce the tap is dropped entirely: it neither closes the dialog
            // nor steers.
            if (_helpAnimationPlaying) {
                return;
            }

            RemoveHelpDialog();
        }

        // The touch that closed a help dialog is still treated as a swipe. A plain tap has dx and
        // dy of 0 and yields no direction.
        Vector2 ptTouchEnd = touch.position;

        float dx = ptTouchEnd.x - _ptTouchBegin.x;
        float dy = ptTouchEnd.y - _ptTouchBegin.y;
        float absDx = Math.Abs(dx);
        float absDy = Math.Abs(dy);

        CharacterState newState = CharacterState.CharacterStateNone;

        // When one axis is 0, the float division gives infinity, which passes the threshold, so a
        // purely horizontal or vertical swipe counts. When both are 0, the result is NaN, every
        // comparison fails and newState stays None.
        if (absDx > absDy && absDx / absDy > g_motionXYRatioThreshold) {
            if (dx > 0) {
                newState = CharacterState.CharacterStateWalkingRight;
            } else {
                newState = CharacterState.CharacterStateWalkingLeft;
            }
        } else if (absDy > absDx && absDy / absDx > g_motionXYRatioThreshold) {
            if (dy > 0) {
                newState = CharacterState.CharacterStateWalkingUp;
            } else {
                newState = CharacterState.CharacterStateWalkingDown;
            }
        }

        // Acts on a new direction that differs from the current one, or on any touch before the
        // player has started moving; in that case nextState is set even when it is None.
        if ((newState != CharacterState.CharacterStateNone && _character.state != newState) || _character.hasStarted == false) {
            _character.nextState = newState;
			
			if (!_character.isWalkingThroughDoor) {
				// The enum's int value is used as a direction index from 0 to 3, as the door
				// linking in Start shows: 0 is row tileY-1, 1 is column tileX+1, 2 is row tileY+1,
				// and 3 is column tileX-1. Adding or subtracting 2 gives the reverse direction, so
				// 0 and 2 swap, and 1 and 3 swap.
				CharacterState oppState = (CharacterState)( (int)_character.nextState + 
				                                          		((int)_character.nextState > 1 ? -2 : 2));
	
	            // There is a door on the requested side. The player walks through it only when
	            // standing within 10% of a tile of the current tile's rest point; otherwise, if
	            // the request reverses the current walk, the player turns back at once.
	            Door door = _tiles[_character.tileY, _character.tileX].getDoor((int)_character.nextState);
	            if (door != null) {
	                // A tile's rest point is its horizontal centre and a y that is 0.148 of a tile
	                // above its vertical centre. Example with 64-pixel tiles on an 8-row map: tile
	                // (2,3) gives x 160 and y 512 - 192 - (32 - 9.472) = 297.472, and the window
	                // is 6.4 pixels either side on each axis.
	                float x = _character.tileX * _tilemap.GetTileSizeWidth();
	                x += (_tilemap.GetTileSizeWidth() * 0.5f);
	                float y = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - _character.tileY * _tilemap.GetTileSizeHeight();
	                y -= (_tilemap.GetTileSizeHeight()/2 - _tilemap.GetTileSizeHeight() * 0.148f);
	                if (_character.x >= x - _tilemap.GetTileSizeWidth() * 0.1f && _character.x <= x + _tilemap.GetTileSizeWidth() * 0.1f && 
	                    _character.y >= y - _tilemap.GetTileSizeHeight() * 0.1f && _character.y <= y + _tilemap.GetTileSizeHeight() * 0.1f) {
	                    // WalkThroughDoor returns at once after starting its tween chain, and the
	                    // door passage takes over the movement from here.
	                    WalkThroughDoor(_character, _character.nextState);
	                    return;
	                } else if (_character.state == oppState) {
	                    // Turning back toward the tile just left is always allowed, even with a
	                    // door on that side.
	                    MoveCharacter(_character, _character.nextState);
	                    return;
	                }
	            }
            

	            // Only allow a move if the character is in center of the current tile or they are 
	            // moving and want to go in a direction other then the current one
	            if ((_character.isMoving == false && _tiles[_character.tileY, _character.tileX].isWalkable((int)_character.nextState)) || 
	                (_character.isMoving == true && _character.state == oppState)) {
	                MoveCharacter(_character, _character.nextState);
	            }
			}
        }
    }
    void FSingleTouchableInterface.HandleSingleTouchCanceled(FTouch touch) {
    }

    /// <summary>
    /// Priority this page reports for its single-touch handling relative to other touch handlers.
    /// </summary>
    int FSingleTouchableInterface.touchPriority {
        get { return 100; }
    }

    #endregion

    #region Page implementation
    /// <summary>
    /// Builds the HUD, fades in the level name, loads the map into the tile grid, links doors, and
    /// creates help spots, characters and items. It ends with a one-second timer that enables help.
    /// Enemies start moving inside this method, while the player waits for the first touch.
    /// </summary>
    public override void Start() {
        shouldSortByZ = true;
        _coinsCollected = 0;
        _gameRunning = true;

        // Only a stored 1 turns sound on. A missing key reads as 0, so sound starts off until the
        // player enables it.
        _isSoundOn = PlayerPrefs.GetInt("SoundEnabled") == 1 ? true : false;

        // The powerup button sits in the top-left corner. The bar behind it starts fully left of
        // the screen (its container is shifted by half the bar width and the sprite is centred in
        // it), and Handle_powerupButtonSignalRelease slides it by one full width.
        _powerupButton = new FButton("PowerupButton");
        _powerupButton.x = _powerupButton.sprite.textureRect.width / 2;
        _powerupButton.y = Futile.screen.height - _powerupButton.sprite.textureRect.height / 2;
        _powerupButton.SignalRelease += Handle_powerupButtonSignalRelease;
        _powerupButton.sortZ = 2f;
        AddChild(_powerupButton);

        FSprite bgSprite = new FSprite("PowerupBar");
        _powerupBar = new FContainer();
        _powerupBar.x -= bgSprite.width / 2;
        _powerupBar.y = _powerupButton.y;
        _powerupBar.sortZ = 1f;
        AddChild(_powerupBar);
        _powerupBar.AddChild(bgSprite);

        FButton powerupButton1 = new FButton("PowerupAngry");
        // Buttons and count labels are placed at fractions of the bar's width measured from its
        // left edge. For example, the angry button is at 0.37 and its count at 0.47, with counts
        // vertically centred on the bar.
        powerupButton1.x = bgSprite.width / 2 * -1 + bgSprite.width * 0.37f;
        _powerupBar.AddChild(powerupButton1);
        powerupButton1.SignalRelease += HandlePowerupButton1Clicked;

        // The counts shown here come straight from PlayerPrefs; OnEnter rewrites them from the
        // same keys whenever the page is entered.
        _angryPowerUpCount = new FLabel(GameConfig.kFontName, string.Format("{0}", PlayerPrefs.GetInt("AngryPowerups")));
        _angryPowerUpCount.x = bgSprite.width / 2 * -1 + bgSprite.width * 0.47f;
        _angryPowerUpCount.y = bgSprite.height / 2 * -1 + bgSprite.height * 0.5f - _angryPowerUpCount.textRect.height / 2;
        _angryPowerUpCount.scale = 0.7f;
        _powerupBar.AddChild(_angryPowerUpCount);

        FButton powerupButton2 = new FButton("PowerupInvisible");
        powerupButton2.x = bgSprite.width / 2 * -1 + bgSprite.width * 0.608f;
        _powerupBar.AddChild(powerupButton2);
        powerupButton2.SignalRelease += HandlePowerupButton2Clicked;

        _invisiblePowerUpCount = new FLabel(GameConfig.kFontName, string.Format("{0}", PlayerPrefs.GetInt("InvisiblePowerups")));
        _invisiblePowerUpCount.x = bgSprite.width / 2 * -1 + bgSprite.width * 0.708f;
        _invisiblePowerUpCount.y = bgSprite.height / 2 * -1 + bgSprite.height * 0.5f - _invisiblePowerUpCount.textRect.height / 2;
        _invisiblePowerUpCount.scale = 0.7f;
        _powerupBar.AddChild(_invisiblePowerUpCount);

        FButton powerupButton3 = new FButton("PowerupTiny");
        powerupButton3.x = bgSprite.width / 2 * -1 + bgSprite.width * 0.84f;
        _powerupBar.AddChild(powerupButton3);
        powerupButton3.SignalRelease += HandlePowerupButton3Clicked;

        _shrinkPowerUpCount = new FLabel(GameConfig.kFontName, string.Format("{0}", PlayerPrefs.GetInt("ShrinkPowerups")));
        _shrinkPowerUpCount.x = bgSprite.width / 2 * -1 + bgSprite.width * 0.94f;
        _shrinkPowerUpCount.y = bgSprite.height / 2 * -1 + bgSprite.height * 0.5f - _shrinkPowerUpCount.textRect.height / 2;
        _shrinkPowerUpCount.scale = 0.7f;
        _powerupBar.AddChild(_shrinkPowerUpCount);



        // Add the coin next to the powerup button
        FSprite coinSprite = new FSprite("StatCoin");
        // The coin icon sits 4% of the screen width to the right of the powerup button. The count
        // label starts at the icon's right edge because it is left-aligned.
        coinSprite.x = _powerupButton.x + _powerupButton.sprite.width / 2 + Futile.screen.width * 0.04f;
        coinSprite.y = _powerupButton.y;
        AddChild(coinSprite);

        _coinCountLabel = new FLabel(GameConfig.kFontName, "0");
        _coinCountLabel.alignment = FLabelAlignment.Left;
        _coinCountLabel.x = coinSprite.x + coinSprite.width / 2; 
        _coinCountLabel.y = _powerupBar.y; 
        AddChild(_coinCountLabel);

        _pauseButton = new FButton("PauseButton");
        _pauseButton.x = Futile.screen.width - _pauseButton.sprite.textureRect.width / 2;
        _pauseButton.y = Futile.screen.height - _pauseButton.sprite.textureRect.height / 2;
        _pauseButton.SignalRelease += HandlePauseButtonSignalRelease;
        _pauseButton.sortZ = 1f;
        AddChild(_pauseButton);

        // Three life stars are centred on the screen, spaced by a star width plus 2% of the screen
        // width. Index 2 is the rightmost and is the first one removed.
        _lifeStars[0] = new FSprite("StatStar");
        _lifeStars[0].x = (Futile.screen.halfWidth) - _lifeStars[0].width - Futile.screen.width * 0.02f;
        _lifeStars[0].y = _powerupButton.y;
        AddChild(_lifeStars[0]);

        _lifeStars[1] = new FSprite("StatStar");
        _lifeStars[1].x = (Futile.screen.halfWidth);
        _lifeStars[1].y = _powerupButton.y;
        AddChild(_lifeStars[1]);

        _lifeStars[2] = new FSprite("StatStar");
        _lifeStars[2].x = (Futile.screen.halfWidth) + _lifeStars[2].width + Futile.screen.width * 0.02f;
        _lifeStars[2].y = _powerupButton.y;
        AddChild(_lifeStars[2]);

        // Both level labels start invisible. Each chain holds alpha at 0 for one second, fades in
        // over one second, holds for half a second and fades out over half a second, three seconds
        // in total.
        FLabel levelLabel = new FLabel(GameConfig.kFontName, "Level");
        levelLabel.x = levelLabel.textRect.width / 2 + Futile.screen.width * 0.02f;
        levelLabel.y = levelLabel.textRect.height + Futile.screen.height * 0.01f;
        levelLabel.alpha = 0f;
        levelLabel.sortZ = 10f;
        AddChild(levelLabel);

        FLabel levelNumberLabel = new FLabel(GameConfig.kFontName, string.Format("{0}-{1}", _location, _level));
        levelNumberLabel.x = levelNumberLabel.textRect.width / 2 + Futile.screen.width * 0.02f;
        levelNumberLabel.y = levelNumberLabel.textRect.height / 2;
        levelNumberLabel.alpha = 0f;
        levelNumberLabel.sortZ = 10f;
        AddChild(levelNumberLabel);

        TweenChain tweenChain = new TweenChain();
        tweenChain.append(new Tween(levelLabel, 1, new TweenConfig()
                          .floatProp("alpha", 0f)));
        tweenChain.append(new Tween(levelLabel, 1, new TweenConfig()
                          .floatProp("alpha", 1f)));
        tweenChain.append(new Tween(levelLabel, .5f, new TweenConfig()
                          .floatProp("alpha", 1f)));
        tweenChain.append(new Tween(levelLabel, .5f, new TweenConfig()
                          .floatProp("alpha", 0f)));
        tweenChain.play();

        tweenChain = new TweenChain();
        tweenChain.append(new Tween(levelNumberLabel, 1, new TweenConfig()
                          .floatProp("alpha", 0f)));
        tweenChain.append(new Tween(levelNumberLabel, 1, new TweenConfig()
                          .floatProp("alpha", 1f)));
        tweenChain.append(new Tween(levelNumberLabel, .5f, new TweenConfig()
                          .floatProp("alpha", 1f)));
        tweenChain.append(new Tween(levelNumberLabel, .5f, new TweenConfig()
                          .floatProp("alpha", 0f)));
        tweenChain.play();

        // Map and atlas paths are built from the location and level; for example, location 2,
        // level 5 gives Levels/Location2/Location2Level5.
        string tmxFile = string.Format("Levels/Location{0}/Location{0}Level{1}", _location, _level);
        string atlas = string.Format("Levels/Location{0}/Location{0}", _location);
        Futile.atlasManager.LoadAtlas(atlas);
        _tilemap = new TFTMXTiledMap(tmxFile, GameConfig.kIsPortrait);
        // Centres the map on screen. For example, a map 6 tiles of 128 pixels wide (768) on a
        // 640-pixel screen gets x = -64.
        _tilemap.x = (_tilemap.GetMapSizeWidth() * _tilemap.GetTileSizeWidth() - Futile.screen.width) / 2 * -1;
        _tilemap.y = (_tilemap.GetMapSizeHeight() * _tilemap.GetTileSizeHeight() - Futile.screen.height) / 2 * -1;
        AddChild(_tilemap);

        // Every cell gets a Tile before any layer is read, so cells whose gid is 0 or unlisted
        // keep the Tile's default sides.
        for (int row = 0; row < MAX_ROWS; row++) {
            for (int col = 0; col < MAX_COLUMNS; col++) {
                _tiles[row, col] = new Tile();
            }
        }

        // Walls
        for (int level = 1; level <= 4; level++) {
            TFTMXLayerInfo layerInfo = _tilemap.GetLayerByName(string.Format("Wall{0}", level));
            if (layerInfo != null) {
                for (int row = 0; row < layerInfo.layerSizeHeight; row++) {
                    for (int col = 0; col < layerInfo.layerSizeWidth; col++) {
                        // Each listed gid maps to fixed arguments for setNonWalkableUp. In
                        // landscape the cell is transposed to [col, row] and the four arguments
                        // are given in reverse order, matching the 3 - d swap of direction indices
                        // used for doors. In landscape the layer therefore has to fit within 6
                        // columns and 8 rows.
                        int gid = layerInfo.GetGIDAt(col, row);
                        switch (gid) {
                            case 3:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(false, true, true, true);
							} else {
                                _tiles[col, row].setNonWalkableUp(true, true, true, false);
                            }
                            break;

                            case 4: 
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(true, false, true, true);
                            } else {
                                _tiles[col, row].setNonWalkableUp(true, true, false, true);
                            }
                            break;

                            case 5: 
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(true, true, false, true);
                            } else {
                                _tiles[col, row].setNonWalkableUp(true, false, true, true);
                            }
                            break;

                            case 6:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(true, true, true, false);
                            } else {
                                _tiles[col, row].setNonWalkableUp(false, true, true, true);
                            }
                            break;

                            case 11:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(false, true, true, false);
                            } else {
                                _tiles[col, row].setNonWalkableUp(false, true, true, false);
                            }
                            break;

                            case 12:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(false, false, true, true);
                            } else {
                                _tiles[col, row].setNonWalkableUp(true, true, false, false);
                            }
                            break;

                            case 13:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(true, false, false, true);
                            } else {
                                _tiles[col, row].setNonWalkableUp(true, false, false, true);
                            }
                            break;

                            case 14:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(true, true, false, false);
                            } else {
                                _tiles[col, row].setNonWalkableUp(false, false, true, true);
                            }
                            break;

                            case 15:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(false, false, true, false);
                            } else {
                                _tiles[col, row].setNonWalkableUp(false, true, false, false);
                            }
                            break;

                            case 16:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(false, false, false, true);
                            } else {
                                _tiles[col, row].setNonWalkableUp(true, false, false, false);
                            }
                            break;

                            case 17:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(true, false, false, false);
                            } else {
                                _tiles[col, row].setNonWalkableUp(false, false, false, true);
                            }
                            break;

                            case 18:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(false, true, false, false);
                            } else {
                                _tiles[col, row].setNonWalkableUp(false, false, true, false);
                            }
                            break;

                            case 19:
                            if (GameConfig.kIsPortrait) {
                                _tiles[row, col].setNonWalkableUp(false, false, false, false);
                            } else {
                                _tiles[col, row].setNonWalkableUp(false, false, false, false);
							}
                            break;
                        }
                    }
                }
            }

            // Doors
            layerInfo = _tilemap.GetLayerByName(string.Format("Door{0}", level));
            if (layerInfo != null) {
                for (int row = 0; row < layerInfo.layerSizeHeight; row++) {
                    for (int col = 0; col < layerInfo.layerSizeWidth; col++) {
                        int gid = layerInfo.GetGIDAt(col, row);
                        if (gid != 0) {
                            // Tile properties define a door: its Door value is the door type, and
                            // its Direction value, 1 to 4 in the map, is stored as 0 to 3. In
                            // landscape both type and direction become 3 minus themselves.
                            // Direction 0 (the row above) thus becomes 3 (the column to the left),
                            // matching the transposed grid.
                            List<KeyValuePair<string, string>> properties = _tilemap.GetPropertiesForGID(gid);
                            if (properties != null) {
                                foreach(KeyValuePair<string, string> kvp in properties) {
                                    if (kvp.Key == "Door") {
                                        Door door = new Door();
                                        door.doorType = int.Parse(kvp.Value);

										if (GameConfig.kIsPortrait) {
	                                        door.tileX = col;
	                                        door.tileY = row;
										} else {
											door.doorType = 3 - door.doorType;
											door.tileX = row;
											door.tileY = col;
										}
										
                                        _doors.Add(door);

                                        // The Direction pass runs after the door has been added to
                                        // _doors. setDoor registers the door on the tile side
                                        // given by its direction.
                                        foreach(KeyValuePair<string, string> kvp2 in properties) {
                                            if (kvp2.Key =="Direction") {
                                                int direction = int.Parse(kvp2.Value) - 1;
                                                door.direction = direction;
												
												if (GameConfig.kIsPortrait) {
	                                                _tiles[row, col].setDoor(door, direction);
												} else {
													direction = 3 - direction;
													door.direction = direction;
													_tiles[col, row].setDoor(door, direction);
												}
                                            }
                                        }
                                    }
                                }
                            }
                        }   
                    }
                }
            }
        }

        // Connect the doors
        if (_location == 1) {
            for(int i1 = 0; i1 < _doors.Count; i1++) {
                Door door = _doors[i1];
                for(int i2 = 0; i2 < _doors.Count; i2++) {
                    if (i1 == i2) {
                        continue;
                    }
                    Door otherDoor = _doors[i2];
                    if (door.doorType == otherDoor.doorType) {
                        door.linkedDoor = otherDoor;
                        break;
                    }
                }
            }
        } else {
            // In other locations, a door links to the door on the facing side of the neighbouring
            // tile; for example, direction 1 looks at column tileX+1 for a door on side 3. The
            // neighbour tile must lie inside the grid for every door in these locations.
            for(int i1 = 0; i1 < _doors.Count; i1++) {
                Door door = _doors[i1];
                Door otherDoor = null;
                switch (door.direction) {
                    case 0:
					otherDoor = _tiles[door.tileY-1, door.tileX].getDoor(2); 
                    break;
               
                    case 1:
					otherDoor = _tiles[door.tileY, door.tileX+1].getDoor(3); 
                    break;

                    case 2:
					otherDoor = _tiles[door.tileY+1, door.tileX].getDoor(0); 
                    break;
               
                    case 3:
					otherDoor = _tiles[door.tileY, door.tileX-1].getDoor(1); 
                    break;
                }

                if (otherDoor != null) {
                    door.linkedDoor = otherDoor;
                }
			}
        }
        
        // Help spots: x is taken straight from the object, y is flipped to upward pixels, and both
        // get half a tile added before being turned into a tile. Example with 64-pixel tiles on an
        // 8-row map: object y 128 becomes 384, then 416, and tileY is (512 - 416) / 64 = 1.5,
        // truncated to 1. Every level map is expected to contain a Help object group.
        TFTMXObjectGroup objectGroup = _tilemap.GetObjectsByName("Help");
        foreach(List<KeyValuePair<string, string>> list2 in objectGroup.objects) {
            float x = 0;
            float y = 0;
            string message = string.Empty;
            string image = string.Empty;
            bool hidePrompt = false;
            for (int i = 0; i < list2.Count; i++) {
                switch (list2[i].Key) {
                    case "x":
                    x = float.Parse(list2[i].Value);
                    break;

                    case "y":  
                    y = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - float.Parse(list2[i].Value);
                    break;

                    case "Message":
                    message = list2[i].Value;
                    break;

                    case "Image": 
                    image = list2[i].Value;
                    break;

                    case "HidePrompt": 
                    // Only the exact value YES hides the "Touch to continue" prompt.
                    hidePrompt = list2[i].Value == "YES" ? true : false;
                    break;
                }
            }

            x += _tilemap.GetTileSizeWidth() / 2;
            y += _tilemap.GetTileSizeWidth() / 2;

            int tileX = (int)(x / _tilemap.GetTileSizeWidth());
            int tileY = (int)((_tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - y) / _tilemap.GetTileSizeHeight());


            HelpItem help = new HelpItem();
            help.tileX = tileX;
            help.tileY = tileY;
            help.message = message;
            help.image = image;
            help.hidePrompt = hidePrompt;
            _helpItems.Add(help);
        }

        // These values are seconds per tile width of travel (see MoveCharacter), so smaller is
        // faster. Level 1 uses 1.15 and 1.3, levels 2 to 6 use 1.05 and 1.2, and level 7 and up,
        // or any level below 1, use 0.95 and 1.1.
        float speed = 1.15f;
        float enemySpeed = 1.3f;
        if (_level == 1){
			
        } else if (_level >= 2 && _level <= 6) {
            speed = 1.05f;
            enemySpeed = 1.2f;
        } else {
            speed = 0.95f;
            enemySpeed = 1.1f;
        }

        TFTMXObjectGroup objectGroup2 = _tilemap.GetObjectsByName("Objects");
        if (objectGroup2 != null) {
            foreach(List<KeyValuePair<string, string>> list2 in objectGroup2.objects) {
                float x = 0;
                float y = 0;
                int gid = -1;
                for (int i = 0; i < list2.Count; i++) {
                    if (list2[i].Key == "x") {
                        x = float.Parse(list2[i].Value);
                    } else if (list2[i].Key =="y") {
                        y = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - float.Parse(list2[i].Value);
                    } else if (list2[i].Key == "gid") {
                        gid = int.Parse(list2[i].Value);
                    }
                }

                // Same conversion as for the help spots. The position is the item's drawn centre
                // and also gives its tile.
                x += _tilemap.GetTileSizeWidth() / 2;
                y += _tilemap.GetTileSizeWidth() / 2;

                Vector2 position = new Vector2(x,y);

                if (gid != -1) {
                    List<KeyValuePair<string, string>> properties = _tilemap.GetPropertiesForGID(gid);
                    if (properties != null) {
                        string name = string.Empty;
                        foreach(KeyValuePair<string, string> kvp in properties) {
                            if (kvp.Key == "Name") {
                                name = kvp.Value;
                            }
                        }

                        int tileX = (int)(x / _tilemap.GetTileSizeWidth());
                        int tileY = (int)((_tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - y) / _tilemap.GetTileSizeHeight());
                        // The gid's Name property decides what is created; a name with no branch
                        // creates nothing.
                        if (name == "Common_01_MouseDown") {
                            // Player character
                            string spriteName = "Character1";
                            // Stored values 2 and 3 pick other sprites; any other value, including
                            // an unset 0, keeps Character1.
                            int character = PlayerPrefs.GetInt("Character");
                            switch (character) {
                                case 1:
                                spriteName = "Character1";
                                break;

                                case 2:
                                spriteName = "Character2";
                                break;

                                case 3:
                                spriteName = "Character3";
                                break;
                            }
                            // The player starts facing down but does not move until the first
                            // touch sets hasStarted through MoveCharacter.
                            _character = new Character(spriteName, CharacterState.CharacterStateWalkingDown, tileX, tileY, speed, position);
                            _character.sortZ = CHARACTER_Z;
                            _tilemap.AddChild(_character);
                        } else if (name == "Common_02_CatDown") {
							CharacterState state;
							if (GameConfig.kIsPortrait) {
								state = CharacterState.CharacterStateWalkingDown;
							} else {
								state = CharacterState.CharacterStateWalkingRight;
							}
                            Enemy enemyCharacter = new Enemy("Enemy1", state, tileX, tileY, enemySpeed, position);
                            enemyCharacter.sortZ = CHARACTER_Z;
                            _tilemap.AddChild(enemyCharacter);
                            _enemies.Add(enemyCharacter);
                            MoveCharacter(enemyCharacter, enemyCharacter.state);
                        } else if (name == "Common_03_CatLeft") {
							CharacterState state;
							if (GameConfig.kIsPortrait) {
								state = CharacterState.CharacterStateWalkingLeft;
							} else {
								state = CharacterState.CharacterStateWalkingUp;
							}
                            Enemy enemyCharacter = new Enemy("Enemy1", state, tileX, tileY, enemySpeed, position);
                            enemyCharacter.sortZ = CHARACTER_Z;
                            _tilemap.AddChild(enemyCharacter);
                            _enemies.Add(enemyCharacter);
                            MoveCharacter(enemyCharacter, enemyCharacter.state);
                        } else if (name == "Common_04_CatRight") {
							CharacterState state;
							if (GameConfig.kIsPortrait) {
								state = CharacterState.CharacterStateWalkingRight;
							} else {
								state = CharacterState.CharacterStateWalkingDown;
							}
                            Enemy enemyCharacter = new Enemy("Enemy1", state, tileX, tileY, enemySpeed, position);
                            enemyCharacter.sortZ = CHARACTER_Z;
                            _tilemap.AddChild(enemyCharacter);
                            _enemies.Add(enemyCharacter);
                            MoveCharacter(enemyCharacter, enemyCharacter.state);
                        } else if (name == "Common_05_CatUp") {
							CharacterState state;
							if (GameConfig.kIsPortrait) {
								state = CharacterState.CharacterStateWalkingUp;
							} else {
								state = CharacterState.CharacterStateWalkingLeft;
							}
                            Enemy enemyCharacter = new Enemy("Enemy1", state, tileX, tileY, enemySpeed, position);
                            enemyCharacter.sortZ = CHARACTER_Z;
                            _tilemap.AddChild(enemyCharacter);
                            _enemies.Add(enemyCharacter);
                            MoveCharacter(enemyCharacter, enemyCharacter.state);
                        } else if (name == "Common_06_Cheese") {
                            // Every cheese object counts toward _coinCount, which must reach 0 for
                            // the level to be won.
                            Coin coin = new Coin();
                            coin.SetPosition(position);
                            coin.sortZ = 3f;
                            _tilemap.AddChild(coin);
                            _gameObjects.Add(coin);
                            _coinCount++;
                        } else if (name == "Common_07_AngryPowerup") {
                            Powerup powerup = new Powerup(PowerupType.PowerupTypeAngry);
                            powerup.SetPosition(position);
                            powerup.sortZ = 3f;
                            _tilemap.AddChild(powerup);
                            _gameObjects.Add(powerup);
                            // Powerups bob forever in ping-pong between 4 pixels above and 4 below
                            // their spot. HandleUpdate and HandleRemovedFromStage stop this tween
                            // with killAllTweensWithTarget.
                            TweenChain chain = new TweenChain();
                            chain.setIterations(-1, LoopType.PingPong);
                            chain.append(new Tween(powerup, 1, new TweenConfig()
                                         .floatProp("y", powerup.y + 4f)));
                            chain.append(new Tween(powerup, 1, new TweenConfig()
                                         .floatProp("y", powerup.y - 4f)));
                            chain.play();
                        } else if (name == "Common_08_InvisiblePowerup") {
                            Powerup powerup = new Powerup(PowerupType.PowerupTypeInvisble);
                            powerup.SetPosition(position);
                            powerup.sortZ = 3f;
                            _tilemap.AddChild(powerup);
                            _gameObjects.Add(powerup);
                            TweenChain chain = new TweenChain();
                            chain.setIterations(-1, LoopType.PingPong);
                            chain.append(new Tween(powerup, 1, new TweenConfig()
                                         .floatProp("y", powerup.y + 4f)));
                            chain.append(new Tween(powerup, 1, new TweenConfig()
                                         .floatProp("y", powerup.y - 4f)));
                            chain.play();  
                        } else if (name == "Common_09_ShrinkPowerup") {
                            Powerup powerup = new Powerup(PowerupType.PowerupTypeTiny);
                            powerup.SetPosition(position);
                            powerup.sortZ = 3f;
                            _tilemap.AddChild(powerup);
                            _gameObjects.Add(powerup);
                            TweenChain chain = new TweenChain();
                            chain.setIterations(-1, LoopType.PingPong);
                            chain.append(new Tween(powerup, 1, new TweenConfig()
                                         .floatProp("y", powerup.y + 4f)));
                            chain.append(new Tween(powerup, 1, new TweenConfig()
                                         .floatProp("y", powerup.y - 4f)));
                            chain.play();
                        } else if (name == "Common_10_GateBlueHorizontalDown") {
                        } else if (name == "Common_11_GateBlueHorizontalUp") {
							// In portrait, a horizontal gate sits between rows tileY-1 and tileY.
							// The upper tile gets a gate on side 2 and the lower tile on side 0,
							// and the gate records both tiles with those sides. In landscape the
							// same map object becomes a vertical gate between columns tileX-1 and
							// tileX, on sides 1 and 3.
							Gate gate;
							if (GameConfig.kIsPortrait) {
	                            gate = new Gate(GateColor.GateColorBlue, GateType.GateTypeHorizontal);
	                            Tile tile1 = _tiles[tileY - 1, tileX];
	                            Tile tile2 = _tiles[tileY, tileX];
	                            tile1.setGate(2);
	                            tile2.setGate(0);
	                            gate.setTile(tile1, 0, 2);
	                            gate.setTile(tile2, 1, 0);
							} else {
								Tile tile1 = _tiles[tileY, tileX - 1];
								Tile tile2 = _tiles[tileY, tileX];
								gate = new Gate(GateColor.GateColorBlue, GateType.GateTypeVertical);
								tile1.setGate(1);
								tile2.setGate(3);
								gate.setTile(tile1, 0, 1);
								gate.setTile(tile2, 1, 3);
							}
                            gate.SetPosition(position);
                            // One z below characters, so a character standing in the gateway draws
                            // over the gate.
                            gate.sortZ = CHARACTER_Z-1;
                            _tilemap.AddChild(gate);
                            _gates.Add(gate);
                        } else if (name == "Common_12_GateBlueVerticalDown") {
                        } else if (name == "Common_13_GateBlueVerticalUp") {
							// Vertical gates mirror the horizontal case: columns tileX-1 and tileX
							// on sides 1 and 3 in portrait, and rows tileY-1 and tileY on sides 2
							// and 0 in landscape.
							Gate gate;
							if (GameConfig.kIsPortrait) {
	                            Tile tile1 = _tiles[tileY, tileX - 1];
	                            Tile tile2 = _tiles[tileY, tileX];
	                            gate = new Gate(GateColor.GateColorBlue, GateType.GateTypeVertical);
	                            tile1.setGate(1);
	                            tile2.setGate(3);
	                            gate.setTile(tile1, 0, 1);
	                            gate.setTile(tile2, 1, 3);
							} else {
								Tile tile1 = _tiles[tileY - 1, tileX];
								Tile tile2 = _tiles[tileY, tileX];
								gate = new Gate(GateColor.GateColorBlue, GateType.GateTypeHorizontal);
								tile1.setGate(2);
								tile2.setGate(0);
								gate.setTile(tile1, 0, 2);
								gate.setTile(tile2, 1, 0);
							}
                            gate.SetPosition(position);
                            gate.sortZ = CHARACTER_Z-1;
                            _tilemap.AddChild(gate);
                            _gates.Add(gate);
                        } else if (name == "Common_14_GateGreenHorizontalDown") {
                        } else if (name == "Common_15_GateGreenHorizontalUp") {
							// Green gates use the same tile and side layout as the blue ones; only
							// the colour, and so the switch that opens them, differs.
							Gate gate;
							if (GameConfig.kIsPortrait) {
	                            Tile tile1 = _tiles[tileY - 1, tileX];
	                            Tile tile2 = _tiles[tileY, tileX];
	                            gate = new Gate(GateColor.GateColorGreen, GateType.GateTypeHorizontal);
	                            tile1.setGate(2);
	                            tile2.setGate(0);
	                            gate.setTile(tile1, 0, 2);
	                            gate.setTile(tile2, 1, 0);
							} else {
								Tile tile1 = _tiles[tileY, tileX-1];
								Tile tile2 = _tiles[tileY, tileX];
								gate = new Gate(GateColor.GateColorGreen, GateType.GateTypeVertical);
								tile1.setGate(1);
								tile2.setGate(3);
								gate.setTile(tile1, 0, 1);
								gate.setTile(tile2, 1, 3);
							}
                            gate.SetPosition(position);
                            gate.sortZ = CHARACTER_Z-1;
                            _tilemap.AddChild(gate);
                            _gates.Add(gate);
                        } else if (name == "Common_16_GateGreenVerticalDown") {
                        } else if (name == "Common_17_GateGreenVerticalUp") {
							Gate gate;
							if (GameConfig.kIsPortrait) {
	                            Tile tile1 = _tiles[tileY, tileX - 1];
	                            Tile tile2 = _tiles[tileY, tileX];
	                            gate = new Gate(GateColor.GateColorGreen, GateType.GateTypeVertical);
	                            tile1.setGate(1);
	                            tile2.setGate(3);
	                            gate.setTile(tile1, 0, 1);
	                            gate.setTile(tile2, 1, 3);
							} else {
								Tile tile1 = _tiles[tileY - 1, tileX];
								Tile tile2 = _tiles[tileY, tileX];
								gate = new Gate(GateColor.GateColorGreen, GateType.GateTypeHorizontal);
								tile1.setGate(2);
								tile2.setGate(0);
								gate.setTile(tile1, 0, 2);
								gate.setTile(tile2, 1, 0);
							}
                            gate.SetPosition(position);
                            gate.sortZ = CHARACTER_Z-1;
                            _tilemap.AddChild(gate);
                            _gates.Add(gate);
                        } else if (name == "Common_18_GateRedHorizontalDown") {
                        } else if (name == "Common_19_GateRedHorizontalUp") {
							// Red gates follow the same layout as blue and green.
							Gate gate;
							if (GameConfig.kIsPortrait) {
	                            Tile tile1 = _tiles[tileY - 1, tileX];
	                            Tile tile2 = _tiles[tileY, tileX];
	                            gate = new Gate(GateColor.GateColorRed, GateType.GateTypeHorizontal);
	                            tile1.setGate(2);
	                            tile2.setGate(0);
	                            gate.setTile(tile1, 0, 2);
	                            gate.setTile(tile2, 1, 0);
							} else {
								Tile tile1 = _tiles[tileY, tileX-1];
								Tile tile2 = _tiles[tileY, tileX];
								gate = new Gate(GateColor.GateColorRed, GateType.GateTypeVertical);
								tile1.setGate(1);
								tile2.setGate(3);
								gate.setTile(tile1, 0, 1);
								gate.setTile(tile2, 1, 3);
							}
                            gate.SetPosition(position);
                            gate.sortZ = CHARACTER_Z-1;
                            _tilemap.AddChild(gate);
                            _gates.Add(gate);
                        } else if (name == "Common_20_GateRedVerticalDown") {
                        } else if (name == "Common_21_GateRedVerticalUp") {
							Gate gate;
							if (GameConfig.kIsPortrait) {
	                            Tile tile1 = _tiles[tileY, tileX - 1];
	                            Tile tile2 = _tiles[tileY, tileX];
	                            gate = new Gate(GateColor.GateColorRed, GateType.GateTypeVertical);
	                            tile1.setGate(1);
	                            tile2.setGate(3);
	                            gate.setTile(tile1, 0, 1);
	                            gate.setTile(tile2, 1, 3);
							} else {
								Tile tile1 = _tiles[tileY - 1, tileX];
								Tile tile2 = _tiles[tileY, tileX];
								gate = new Gate(GateColor.GateColorRed, GateType.GateTypeHorizontal);
								tile1.setGate(2);
								tile2.setGate(0);
								gate.setTile(tile1, 0, 2);
								gate.setTile(tile2, 1, 0);
							}
                            gate.SetPosition(position);
                            gate.sortZ = CHARACTER_Z-1;
                            _tilemap.AddChild(gate);
                            _gates.Add(gate);
                        } else if (name == "Common_22_SwitchRoundBlueOff") {
                        } else if (name == "Common_23_SwitchRoundBlueOn") {
                            // Every switch is created in the on state. Stepping onto it in
                            // CheckSwitchCollision turns it off and opens the gates.
                            Switch switcher = new Switch(SwitchColor.SwitchColorBlue, SwitchState.SwitchStateOn, tileX, tileY);
                            switcher.SetPosition(position);
                            switcher.sortZ = 3f;
                            _tilemap.AddChild(switcher);
                            _switches.Add(switcher);
                        } else if (name == "Common_24_SwitchRoundGreenOff") {
                        } else if (name == "Common_25_SwitchRoundGreenOn") {
                            // Green and red switches follow the blue case and are matched only to
                            // gates of their own colour.
                            Switch switcher = new Switch(SwitchColor.SwitchColorGreen, SwitchState.SwitchStateOn, tileX, tileY);
                            switcher.SetPosition(position);
                            switcher.sortZ = 3f;
                            _tilemap.AddChild(switcher);
                            _switches.Add(switcher);
                        } else if (name == "Common_26_SwitchRoundRedOff") {
                        } else if (name == "Common_27_SwitchRoundRedOn") {
                            Switch switcher = new Switch(SwitchColor.SwitchColorRed, SwitchState.SwitchStateOn, tileX, tileY);
                            switcher.SetPosition(position);
                            switcher.sortZ = 3f;
                            _tilemap.AddChild(switcher);
                            _switches.Add(switcher);
                        }
                    }
                }
            }
        }

        // Two half-transparent alarm sprites, scaled 20 times and anchored at their right edge on
        // the screen centre, stay hidden until the player is caught. CheckEnemyCollision then
        // spins them in opposite directions.
        _alarm1 = new FSprite("AlarmBlue");
        _alarm1.x = Futile.screen.halfWidth;
        _alarm1.y = Futile.screen.halfHeight;
		_alarm1.anchorX = 1;
        _alarm1.scale = 20;
        _alarm1.alpha = 0.5f;
        AddChild(_alarm1);
        _alarm1.isVisible = false;



        _alarm2 = new FSprite("AlarmRed");
        _alarm2.x = Futile.screen.halfWidth;
        _alarm2.y = Futile.screen.halfHeight;
		_alarm2.anchorX = 1;
        _alarm2.scale = 20;
        _alarm2.alpha = 0.5f;
        AddChild(_alarm2);
        _alarm2.isVisible = false;

        // Animate the character. The help sequence is then triggered
        Go.to(_character, 1f, new TweenConfig()
              .floatProp("rotation", _character.rotation)
              .onComplete(StartHelpCallback));
    }

    /// <summary>
    /// Opens the pause menu first so play stops, then places the yes/no dialog over it. It does
    /// nothing while any menu is already open.
    /// </summary>
    private void PromptPurchasePowerups() {
        if (_menuDialog != null) {
            return;
        }
        
        DisplayMenuDialog(MenuType.Pause);
        
		_dialog = new Dialog("All out!", "Would you like to get more powerups?", "Yes", "No");
        AddChild(_dialog);
        _dialog.onYesButtonClick += HandleBuyMorePowerupsClick;
        _dialog.onNoButtonClick += HandleCancelBuyMoreClick;
    }

    /// <summary>
    /// Removes the dialog and goes to the store page.
    /// </summary>
    private void HandleBuyMorePowerupsClick() {
        RemoveChild(_dialog);
        _dialog = null;
        
        HandleStoreButtonClicked(null);
    }

    /// <summary>
    /// Declining leaves the pause menu open underneath, so play resumes only through its play
    /// button.
    /// </summary>
    private void HandleCancelBuyMoreClick() {
        RemoveChild(_dialog);
        _dialog = null;
    }

    /// <summary>
    /// Uses one stored angry powerup, but only when no menu is open and no powerup is active. The
    /// count is saved at once, and the same toggle as the powerup button runs to slide the bar
    /// back. With a count of 0, the purchase prompt opens instead.
    /// </summary>
    private void HandlePowerupButton1Clicked(FButton button) {
        if (_menuDialog != null) {
            return;
        }


        if (_character.powerupState != CharacterPowerupState.CharacterPowerupStateNone) {
            return;
        }

        if (_angryPowerUps > 0) {
            _angryPowerUps--;
            PlayerPrefs.SetInt("AngryPowerups", _angryPowerUps);
            PlayerPrefs.Save();
            _angryPowerUpCount.text = _angryPowerUps.ToString();
            _character.StartPowerup(CharacterPowerupState.CharacterPowerupStateAngry);
            Handle_powerupButtonSignalRelease(button);
        } else {
            PromptPurchasePowerups();
        }
    }

    /// <summary>
    /// Same flow as the angry powerup, for the invisible one.
    /// </summary>
    private void HandlePowerupButton2Clicked(FButton button) {
        if (_menuDialog != null) {
            return;
        }

        if (_character.powerupState != CharacterPowerupState.CharacterPowerupStateNone) {
            return;
        }

        if (_invisiblePowerUps > 0) {
            _invisiblePowerUps--;
            PlayerPrefs.SetInt("InvisiblePowerups", _invisiblePowerUps);
            PlayerPrefs.Save();
            _invisiblePowerUpCount.text = _invisiblePowerUps.ToString();
            _character.StartPowerup(CharacterPowerupState.CharacterPowerupStateInvisible);
            Handle_powerupButtonSignalRelease(button);
        } else {
            PromptPurchasePowerups();
        }
    }

    /// <summary>
    /// Unlike the other two, the shrink powerup is applied to every enemy rather than to the
    /// player, and it can only start while the player has no powerup of its own.
    /// </summary>
    private void HandlePowerupButton3Clicked(FButton button) {
        if (_menuDialog != null) {
            return;
        }

        if (_character.powerupState != CharacterPowerupState.CharacterPowerupStateNone) {
            return;
        }

        if (_shrinkPowerUps > 0) {
            _shrinkPowerUps--;
            PlayerPrefs.SetInt("ShrinkPowerups", _shrinkPowerUps);
            PlayerPrefs.Save();
            _shrinkPowerUpCount.text = _shrinkPowerUps.ToString();
            foreach(Enemy enemy in _enemies) {
                enemy.StartPowerup(CharacterPowerupState.CharacterPowerupStateTiny);
            }
            Handle_powerupButtonSignalRelease(button);
        } else {
            PromptPurchasePowerups();
        }
    }

    /// <summary>
    /// Toggles the powerup bar: it slides right by its background width while the button turns to
    /// 90 degrees, or slides back left while the button returns to 0. The toggle is ignored while
    /// help or a menu is open, or while a slide is still running.
    /// </summary>
    private void Handle_powerupButtonSignalRelease(FButton button) {
        if (_helpDialog != null || _menuDialog != null || _powerBarIsLowering == true) {
            return;
        }

        Vector2 pt;
        FSprite sprite = (FSprite)_powerupBar.GetChildAt(0);
        if (_powerBarIsDown == true) {
            pt = new Vector2(_powerupBar.x - sprite.width, _powerupBar.y);
            _powerBarIsDown = false;
            Go.to(_powerupButton, 0.3f, new TweenConfig()
                  .floatProp("rotation", 0));
        } else {
            pt = new Vector2(_powerupBar.x + sprite.width, _powerupBar.y);
            _powerBarIsDown = true;
            Go.to(_powerupButton, 0.3f, new TweenConfig()
                  .floatProp("rotation", 90));
        }

        // Cleared by powerbarAnimationFinishedCallback when the 0.3 second slide ends, so rapid
        // taps cannot stack slides and drift the bar.
        _powerBarIsLowering = true;
        Go.to(_powerupBar, 0.3f, new TweenConfig()
              .floatProp("x", pt.x)
              .onComplete(powerbarAnimationFinishedCallback));
    }

    private void powerbarAnimationFinishedCallback(AbstractTween tween) {
        _powerBarIsLowering = false;
    }

    /// <summary>
    /// Pausing is refused while a help dialog is up.
    /// </summary>
    private void HandlePauseButtonSignalRelease(FButton button) {
        if (_helpDialog != null) {
            return;
        }

        DisplayMenuDialog(MenuType.Pause);
    }


    /// <summary>
    /// Pauses play and builds the full-screen overlay: a dimmed background, a black band centred
    /// vertically, sound, store and no-ads buttons along the band's bottom, and buttons and extras
    /// chosen by menuType. Only one overlay can exist, so a second call returns at once. Here only
    /// HandlePlayButtonSignalRelease removes it; the other buttons leave the page.
    /// </summary>
    private void DisplayMenuDialog(MenuType menuType, bool skipAd = false) {
        if (_menuDialog != null) {
            return;
        }

        PauseGame();

        // A full-screen quad at 59% alpha black, drawn above everything else on the page through
        // sortZ 20.
        Vector2[] points = {
            new Vector2(0f, 0f),
            new Vector2(0f, Futile.screen.height),
            new Vector2(Futile.screen.width, Futile.screen.height),
            new Vector2(Futile.screen.width, 0f)
        };
        _menuDialog = new FContainer();
        _menuDialog.sortZ = 20f;
        AddChild(_menuDialog);

        WTPolygonSprite polygonSprite = new WTPolygonSprite(new WTPolygonData(points));
        polygonSprite.color = Color.black;
        polygonSprite.alpha = 0.59f;
        _menuDialog.AddChild(polygonSprite);

        // The central black band covers kDialogHeight of the screen height, centred vertically. The
        // buttons and labels below are placed relative to this band.
        Vector2[] points2 = {
            new Vector2(0f, 0f),
            new Vector2(0f, Futile.screen.height * GameConfig.kDialogHeight),
            new Vector2(Futile.screen.width, Futile.screen.height * GameConfig.kDialogHeight),
            new Vector2(Futile.screen.width, 0f)
        };
        WTPolygonSprite polygonSprite2 = new WTPolygonSprite(new WTPolygonData(points2));
        polygonSprite2.x = 0;
        // The band's bottom edge is at halfHeight minus half the band height; the levels label,
        // buttons and stars are all placed from this edge or from the band's top edge.
        polygonSprite2.y = Futile.screen.halfHeight - Futile.screen.height * GameConfig.kDialogHeight / 2;
        polygonSprite2.color = Color.black;
        _menuDialog.AddChild(polygonSprite2);

        // Level #
        FLabel levelLabel = new FLabel(GameConfig.kFontName, string.Format("{0}-{1}", _location, _level));
        levelLabel.x = levelLabel.textRect.width / 2 + Futile.screen.width * 0.016f;
        levelLabel.y = Futile.screen.halfHeight + Futile.screen.height * GameConfig.kDialogHeight / 2 - levelLabel.textRect.height / 2;
        _menuDialog.AddChild(levelLabel);

        _soundOnButton = new FButton("SoundOnButton");
        _soundOnButton.x = _soundOnButton.sprite.textureRect.width / 2 + Futile.screen.width * 0.016f;
        // Button centres sit just above the band's bottom edge: the bottom plus half the button
        // height plus 2% of the band height.
        _soundOnButton.y = _soundOnButton.sprite.textureRect.height / 2 + Futile.screen.halfHeight - Futile.screen.height * GameConfig.kDialogHeight / 2 + Futile.screen.height * GameConfig.kDialogHeight/2 * 0.04f;
        _soundOnButton.SignalRelease += HandleSoundOnButtonSignalRelease;
        _menuDialog.AddChild(_soundOnButton);
        // Only one of the two sound buttons is visible at a time. Both sit on the same spot and
        // swap when pressed.
        if (_isSoundOn == false) {
            _soundOnButton.isVisible = false;
        }

        _soundOffButton = new FButton("SoundOffButton");
        _soundOffButton.x = _soundOnButton.x;
        _soundOffButton.y = _soundOnButton.y;
        _soundOffButton.SignalRelease += HandleSoundOffButtonSignalRelease;
        _menuDialog.AddChild(_soundOffButton);
        if (_isSoundOn == true) {
            _soundOffButton.isVisible = false;
        }


        // AD Button - middle bottom
        if (PlayerPrefs.GetInt("NoAds") != 1) {
            _noAdsButton = new FButton("NoAdsButton");
			_noAdsButton.x = Futile.screen.halfWidth;
            _noAdsButton.y = _soundOnButton.y;
            _noAdsButton.SignalRelease += HandleNoAdsButtonClick;
            _menuDialog.AddChild(_noAdsButton);
        }

        _storeButton = new FButton("StoreButton");
        _storeButton.x = Futile.screen.width - _storeButton.sprite.textureRect.width / 2 - Futile.screen.width * 0.016f;
        _storeButton.y = _storeButton.sprite.textureRect.height / 2 + Futile.screen.halfHeight - Futile.screen.height * GameConfig.kDialogHeight / 2 + Futile.screen.height * GameConfig.kDialogHeight/2 * 0.04f;
        _storeButton.SignalRelease += HandleStoreButtonClicked;
        _menuDialog.AddChild(_storeButton);

        // Stats
        if (menuType == MenuType.Won) {
            FLabel coinCount = new FLabel(GameConfig.kFontName, _coinsCollected.ToString());
            coinCount.x = Futile.screen.width - coinCount.textRect.width / 2 - Futile.screen.width * 0.016f;
            coinCount.y = Futile.screen.halfHeight + Futile.screen.height * GameConfig.kDialogHeight / 2 - coinCount.textRect.height / 2;
            _menuDialog.AddChild(coinCount);

            FSprite coinSprite = new FSprite("StatCoin");
            coinSprite.x = coinCount.x - Futile.screen.width * 0.016f - coinCount.textRect.width / 2 - coinSprite.width / 2;
            coinSprite.y = coinCount.y;
            _menuDialog.AddChild(coinSprite);
        }

        string titleName = string.Empty;
        switch(menuType) {
            case MenuType.Pause:
            titleName = "Paused";

            // Pause shows three buttons in a row centred on the screen: levels, restart and
            // resume.
            _levelsButton = new FButton("LevelsButton");
            _levelsButton.x = Futile.screen.halfWidth - _levelsButton.sprite.textureRect.width - Futile.screen.width * 0.02f;
            _levelsButton.y = Futile.screen.halfHeight;
            _levelsButton.SignalRelease += HandleLevelsButtonSignalRelease;
            _menuDialog.AddChild(_levelsButton);

            _restartButton = new FButton("RestartButton");
            _restartButton.x = Futile.screen.halfWidth;
            _restartButton.y = Futile.screen.halfHeight;
            _restartButton.SignalRelease += HandleRestartButtonSignalRelease;
            _menuDialog.AddChild(_restartButton);

            _playButton = new FButton("SmallPlayButton");
            _playButton.x = Futile.screen.halfWidth + _playButton.sprite.textureRect.width + Futile.screen.width * 0.02f;
            _playButton.y = Futile.screen.halfHeight;
            _playButton.SignalRelease += HandlePlayButtonSignalRelease;
            _menuDialog.AddChild(_playButton);
            break;

            case MenuType.Fail:
            titleName = "Level Failed!";

            // Fail shows two buttons, one on each side of the centre, with a gap of 2% of the
            // screen width between them.
            _levelsButton = new FButton("LevelsButton");
            _levelsButton.x = Futile.screen.halfWidth - _levelsButton.sprite.width / 2 - Futile.screen.width * 0.02f / 2;  
            _levelsButton.y = Futile.screen.halfHeight;
            _levelsButton.SignalRelease += HandleLevelsButtonSignalRelease;
            _menuDialog.AddChild(_levelsButton);

            _restartButton = new FButton("RestartButton");
            _restartButton.x = Futile.screen.halfWidth + _restartButton.sprite.width / 2 + Futile.screen.width * 0.02f / 2;
            _restartButton.y = Futile.screen.halfHeight;
            _restartButton.SignalRelease += HandleRestartButtonSignalRelease;
            _menuDialog.AddChild(_restartButton);
            break;

            case MenuType.Won:
            titleName = "Level Completed!";

            // Won shows levels, restart and next in the same three-button layout as Pause.
            FButton levelsButton = new FButton("LevelsButton");
            levelsButton.x = Futile.screen.halfWidth - levelsButton.sprite.textureRect.width - Futile.screen.width * 0.02f;
            levelsButton.y = Futile.screen.halfHeight;
            levelsButton.SignalRelease += HandleLevelsButtonSignalRelease;
            _menuDialog.AddChild(levelsButton);

            _restartButton = new FButton("RestartButton");
            _restartButton.x = Futile.screen.halfWidth;
            _restartButton.y = Futile.screen.halfHeight;
            _restartButton.SignalRelease += HandleRestartButtonSignalRelease;
            _menuDialog.AddChild(_restartButton);

            _nextButton = new FButton("NextButton");
            _nextButton.x = Futile.screen.halfWidth + _nextButton.sprite.textureRect.width + Futile.screen.width * 0.02f;
            _nextButton.y = Futile.screen.halfHeight;
            _nextButton.SignalRelease += HandleNextButtonSignalRelease;
            _menuDialog.AddChild(_nextButton);



            // Stars and starts flying in
            FSprite starSprite1 = new FSprite("LargeEmptyStar");
            // Three empty stars sit above the band. Filled stars start off-screen above the
            // top-left, top-centre and top-right, then fly into them one after another, one for
            // each life left; each plays the award sound on arrival.
            Vector2 ptStar1 = new Vector2(Futile.screen.halfWidth - starSprite1.textureRect.width - Futile.screen.width * 0.02f, Futile.screen.halfHeight + Futile.screen.height * GameConfig.kDialogHeight / 2 + starSprite1.textureRect.height / 2 + Futile.screen.height * 0.016f);
            starSprite1.x = ptStar1.x;
            starSprite1.y = ptStar1.y;
            _menuDialog.AddChild(starSprite1);

            FSprite starSprite2 = new FSprite("LargeEmptyStar");
            Vector2 ptStar2 = new Vector2(Futile.screen.halfWidth, Futile.screen.halfHeight + Futile.screen.height * GameConfig.kDialogHeight / 2 + starSprite2.textureRect.height / 2 + Futile.screen.height * 0.016f);
            starSprite2.x = ptStar2.x;
            starSprite2.y = ptStar2.y;
            _menuDialog.AddChild(starSprite2);

            FSprite starSprite3 = new FSprite("LargeEmptyStar");
            Vector2 ptStar3 = new Vector2(Futile.screen.halfWidth + starSprite3.textureRect.width + Futile.screen.width * 0.02f, Futile.screen.halfHeight + Futile.screen.height * GameConfig.kDialogHeight / 2 + starSprite3.textureRect.height / 2 + Futile.screen.height * 0.016f);
            starSprite3.x = ptStar3.x;
            starSprite3.y = ptStar3.y;
            _menuDialog.AddChild(starSprite3);

            FSprite starSprite4 = new FSprite("LargeStar");
            starSprite4.x = 0 - starSprite4.textureRect.width / 2;
            starSprite4.y = Futile.screen.height + starSprite4.textureRect.height / 2;
            _menuDialog.AddChild(starSprite4);

            FSprite starSprite5 = new FSprite("LargeStar");
            starSprite5.x = Futile.screen.halfWidth;
            starSprite5.y = Futile.screen.height + starSprite5.textureRect.height / 2;
            _menuDialog.AddChild(starSprite5);

            FSprite starSprite6 = new FSprite("LargeStar");
            starSprite6.x = Futile.screen.width + starSprite6.textureRect.width / 2;
            starSprite6.y = Futile.screen.height + starSprite6.textureRect.height / 2;
            _menuDialog.AddChild(starSprite6);

            TweenChain chain = new TweenChain();
            // Example: with 2 lives the chain holds two 0.25 second flights that fill the left and
            // middle stars, and the right star stays empty.
            if (_lives >= 1) {
                chain.append(new Tween(starSprite4, .25f, new TweenConfig()
                                       .floatProp("x", ptStar1.x)
                                       .floatProp("y", ptStar1.y)
                                       .onComplete(StarAwarded)));
            }
            if (_lives >= 2) {
                chain.append(new Tween(starSprite5, .25f, new TweenConfig()
                                       .floatProp("x", ptStar2.x)
                                       .floatProp("y", ptStar2.y)
                                       .onComplete(StarAwarded)));
            }
            if (_lives == 3) {
                chain.append(new Tween(starSprite6, .25f, new TweenConfig()
                                       .floatProp("x", ptStar3.x)
                                       .floatProp("y", ptStar3.y)
                                       .onComplete(StarAwarded)));
            }
            chain.play();
            break;
        }

        // After a loss or a win, a free-coin button is shown with an animated ticket and sparkles
        // over it. Their play and pause cycle runs through TicketAnimationFinishedCallback and
        // TicketAnimationDelayCallback.
        if (menuType == MenuType.Fail  || menuType == MenuType.Won) {
            _freeCoinButton = new FButton("FreeCoinButton");
            _freeCoinButton.x = _storeButton.x;
            _freeCoinButton.y = Main.instance.halfHeight;
            _freeCoinButton.SignalRelease += HandleFreeButtonSignalRelease;
            _freeCoinButton.sortZ = 0f;
            _menuDialog.AddChild(_freeCoinButton);

            _animatedTicketSprite = new FAnimatedSprite("Tick", "Ticket1");
            _animatedTicketSprite.x = _freeCoinButton.x;
            _animatedTicketSprite.y = _freeCoinButton.y;
            _animatedTicketSprite.sortZ = 1f;
            _menuDialog.AddChild(_animatedTicketSprite);
            // Frames 1 to 10 of the Ticket and Sparkles element names, played as a loop.
            int[] array = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            _animatedTicketSprite.addAnimation(new FAnimation("et", array, kTicketAnimationDuration, true));
            _animatedTicketSprite.play("et", true, false);

            _animatedSparkleSprite = new FAnimatedSprite("Sparkle", "Sparkles1");
            _animatedSparkleSprite.x = _freeCoinButton.x;
            _animatedSparkleSprite.y = _freeCoinButton.y;
            _animatedSparkleSprite.sortZ = 2f;
            _menuDialog.AddChild(_animatedSparkleSprite);
            int[] array2 = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            _animatedSparkleSprite.addAnimation(new FAnimation("s", array2, kTicketAnimationDuration, true));
            _animatedSparkleSprite.play("s", true, false);
            // The rotation tween is a timer. After kTicketAnimationDelay seconds the animations
            // pause, and the loop continues in TicketAnimationFinishedCallback.
            Go.to(_animatedTicketSprite, kTicketAnimationDelay, new TweenConfig()
                  .floatProp("rotation", 0f)
                  .onComplete(TicketAnimationFinishedCallback));
        }

        // Title
        FLabel titleLabel = new FLabel(GameConfig.kFontName, titleName);
        titleLabel.x = Futile.screen.halfWidth;
        // The title sits halfway between the screen centre and the top of the band.
        titleLabel.y = Futile.screen.halfHeight + Futile.screen.height * GameConfig.kDialogHeight / 2 / 2;
        _menuDialog.AddChild(titleLabel);

        // The platform pause path passes skipAd, so no ad is requested for it.
        if (skipAd == false) {
            Main.instance.ShowAd("Game dialog");
        }
    }

    /// <summary>
    /// Opens the store and forwards the click to it. This relies on CurrentPage being a StorePage
    /// once GoToPage returns, since the as cast gives null otherwise.
    /// </summary>
    private void HandleNoAdsButtonClick(FButton button) {
        Main.instance.GoToPage(PageType.StorePage);
        StorePage storePage = Main.instance.CurrentPage as StorePage;
        storePage.HandleNoAdsButtonClick(button);
    }

    private void HandleStoreButtonClicked(FButton button) {
        Main.instance.GoToPage(PageType.StorePage);
    }

    private void StarAwarded(AbstractTween tween) {
        if (_isSoundOn) {
            FSoundManager.PlaySound("StarAwarded");
        }
    }

    /// <summary>
    /// After level 30, Next returns to the location's level list instead of loading another level.
    /// </summary>
    private void HandleNextButtonSignalRelease(FButton button) {
        if (_level == 30) {
            Main.instance.GoToPage(PageType.LevelPage, _location);
        } else {
            Main.instance.GoToPage(PageType.GamePage, _location, _level + 1);
        }
    }

    /// <summary>
    /// Removes the overlay and clears the button references that Enabled uses. Play resumes only
    /// when no help dialog is waiting.
    /// </summary>
    private void HandlePlayButtonSignalRelease(FButton button) {
        if (_menuDialog != null) {
            RemoveChild(_menuDialog);
            _menuDialog = null;
            _soundOnButton = null;	
            _soundOffButton = null;
            _noAdsButton = null;
            _storeButton = null;
            _levelsButton = null;	
            _restartButton = null;	
            _playButton = null;	
            _nextButton = null;	

            if(_helpDialog == null) {
                UnpauseGame();
            }
        }
    }

    private void HandleLevelsButtonSignalRelease(FButton button) {
        Main.instance.GoToPage(PageType.LevelPage, _location);
    }

    private void HandleRestartButtonSignalRelease(FButton button) {
        Main.instance.GoToPage(PageType.GamePage, _location, _level);
    }

    /// <summary>
    /// The sound-on button turns sound off: it hides itself, shows the off button, stops the music
    /// and stores 0.
    /// </summary>
    private void HandleSoundOnButtonSignalRelease(FButton button) {
        _soundOnButton.isVisible = false;
        _soundOffButton.isVisible = true;
        FSoundManager.StopMusic();
        _isSoundOn = false;
        PlayerPrefs.SetInt("SoundEnabled", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The reverse of the sound-on button: it restarts ThemeMusic at half volume and stores 1.
    /// </summary>
    private void HandleSoundOffButtonSignalRelease(FButton button) {
        _soundOnButton.isVisible = true;
        _soundOffButton.isVisible = false;
        FSoundManager.PlayMusic("ThemeMusic", 0.5f);
        _isSoundOn = true;
        PlayerPrefs.SetInt("SoundEnabled", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// End of the one-second timer tween started at the end of Start.
    /// </summary>
    private void StartHelpCallback(AbstractTween tween) {
        _startHelp = true;
    }

    protected void HandleResize(bool wasOrientationChange) {
        // Do nothing
    }

    /// <summary>
    /// Runs every frame. It collects the items the player touches, checks enemy contact, and after
    /// the start delay looks for help spots. Pickups are not gated by _gameRunning.
    /// </summary>
    protected void HandleUpdate() {
        Rect rc = _character.GetBoundRect();

        for (int i = 0; i < _gameObjects.Count; i++ ) {
            TileObject tileObject = _gameObjects[i];
            if (RXRectExtensions.CheckIntersect(rc, tileObject.GetBoundRect()) == true) {
                // GetType is compared exactly, so only objects whose runtime type is exactly Coin
                // or Powerup take these branches. Any other touched object is still removed below.
                if (tileObject.GetType() == typeof(Coin)) {
                    if (_isSoundOn) {
                        FSoundManager.PlaySound("CollectCoin");
                    }
                    // Example: with 5 cheeses, the fifth touch brings _coinCount to 0, and the win
                    // is handled when that coin's pickup animation ends.
                    _coinCount--;
                    _coinsCollected++;
                    _coinCountLabel.text = _coinsCollected.ToString();
                } else if (tileObject.GetType() == typeof(Powerup)) {
                    Powerup powerup = tileObject as Powerup;
                    switch(powerup.powerupType) {
                        case PowerupType.PowerupTypeAngry:
                        // A touched powerup is used up even while another powerup is active; its
                        // effect starts only when none is active.
                        if (_character.powerupState == CharacterPowerupState.CharacterPowerupStateNone) { 
                            _character.StartPowerup(CharacterPowerupState.CharacterPowerupStateAngry);
                        }
                        break;

                        case PowerupType.PowerupTypeInvisble:
                        if (_character.powerupState == CharacterPowerupState.CharacterPowerupStateNone) { 
                            _character.StartPowerup(CharacterPowerupState.CharacterPowerupStateInvisible);
                        }
                        break;

                        case PowerupType.PowerupTypeTiny:
                        if (_character.powerupState == CharacterPowerupState.CharacterPowerupStateNone) { 
                            foreach(Enemy enemy in _enemies) {
                                enemy.StartPowerup(CharacterPowerupState.CharacterPowerupStateTiny);
                            }
                        }
                        break;
                    }
                }

                // The item leaves the list at once so it cannot be collected twice, and a powerup
                // stops bobbing. It is removed from the map only after the 0.1 second scale-up.
                _gameObjects.Remove(tileObject);
                // Stops the bobbing tween before the pickup scale-up starts on the same target.
                Go.killAllTweensWithTarget(tileObject);
                Go.to(tileObject, 0.1f, new TweenConfig()
                      .floatProp("scale", 1.5f)
                      .onComplete(GameObjectPickupAnimationFinishedCallback));
            }
        }

        CheckEnemyCollision();

        if(_startHelp == true) {
            CheckHelpItem();
        }
    }

    /// <summary>
    /// Removes the picked-up item from the map once its scale-up ends. When the last coin goes, it
    /// pauses play, shows the Won menu and saves coins and stars.
    /// </summary>
    private void GameObjectPickupAnimationFinishedCallback(AbstractTween tween) {
        TileObject tileObject = (tween as Tween).target as TileObject;
        _tilemap.RemoveChild(tileObject);

        // If coin collection then display game won and award coins
        if (tileObject.GetType() == typeof(Coin) && _coinCount == 0){
            PauseGame();
            // Doubling happens before DisplayMenuDialog, so the menu shows the doubled amount, and
            // before the coins are added to the stored total.
            if (PlayerPrefs.GetInt("CoinDoubler") == 1) {
                _coinsCollected = _coinsCollected * 2;
            }
            DisplayMenuDialog(MenuType.Won);

            // Only the improvement over the stored best is added to the totals. Example: with 1
            // star stored, finishing with 3 lives stores 3 and adds 2 to TotalStars and to the
            // location's count; finishing with 1 life adds nothing.
            int newStarCount = 0;
            string levelKey = string.Format("Level{0}_{1}Stars", _location, _level);
            if (PlayerPrefs.HasKey(levelKey)) {
                int starCount = PlayerPrefs.GetInt(levelKey);
                if (_lives > starCount) {
                    newStarCount = _lives - starCount;
                    PlayerPrefs.SetInt(levelKey, _lives);
                }
            } else {
                PlayerPrefs.SetInt(levelKey, _lives);
                newStarCount = _lives;
            }
                
            int coinCount = PlayerPrefs.GetInt("Coins");
            coinCount += _coinsCollected;
            PlayerPrefs.SetInt("Coins", coinCount);

            if (newStarCount > 0) {
                int totalStarCount = PlayerPrefs.GetInt("TotalStars");
                PlayerPrefs.SetInt("TotalStars", totalStarCount + newStarCount);

                string locKey = string.Format("Location{0}Stars", _location);
                int locStarCount = PlayerPrefs.GetInt(locKey);
                PlayerPrefs.SetInt(locKey, locStarCount + newStarCount);
            }

            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Resumes play at once and slides the dialog down below the screen; HelpAnimationExitFinished
    /// removes it after 0.25 seconds.
    /// </summary>
    private void RemoveHelpDialog() {
        if (_helpDialog != null) {
            UnpauseGame();
            FSprite sprite = _helpDialog.GetChildAt(0) as FSprite;
            TweenChain chain = new TweenChain();
            chain.append(new Tween(_helpDialog, 0.25f, new TweenConfig()
                                   .floatProp("y", sprite.height * -1)
                                   .onComplete(HelpAnimationExitFinished)));
            chain.play();
        }
    }

    /// <summary>
    /// _helpDisplayed stays true until this point, so no other help dialog can open during the exit
    /// slide.
    /// </summary>
    private void HelpAnimationExitFinished(AbstractTween tween) {
        if (_helpDialog != null) {
            RemoveChild(_helpDialog);
            _helpDialog = null;
        }

        _helpDisplayed = false;
    }

    /// <summary>
    /// Starts a tween that moves a character toward a tile's rest point. If the side in the given
    /// direction is open or has a door, and the character has reached or passed the current rest
    /// point in that direction, the target is the next tile. Otherwise the target is the current
    /// tile's rest point, so a character that is mid-tile first finishes reaching it. The tween's
    /// end calls CharacterAnimationFinishedCallback, which continues the chain.
    /// </summary>
    private void MoveCharacter(CharacterBase character, CharacterState state) {
        int tileWidth = (int)_tilemap.GetTileSizeWidth();

        // The facing changes even when the side is closed; in that case the tween runs toward the
        // current tile's rest point.
        character.setState(state, false);
        character.hasStarted = true;

        int tileX = character.tileX;
        int tileY = character.tileY;

        // A door counts as passable here so the character can walk up to the door tile's rest
        // point; the passage itself is started by WalkThroughDoor.
        if(_tiles[character.tileY, character.tileX].isWalkable((int)state) || _tiles[character.tileY, character.tileX].getDoor((int)state) != null) {
            float doorX = character.tileX * _tilemap.GetTileSizeWidth();
            doorX += (_tilemap.GetTileSizeWidth() * 0.5f);
            float doorY = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - character.tileY * _tilemap.GetTileSizeHeight();
            doorY -= (_tilemap.GetTileSizeHeight() * 0.5f - _tilemap.GetTileSizeHeight() * 0.148f);

            switch (state) {
                case CharacterState.CharacterStateWalkingLeft:
                if(character.x <= doorX) {
                    tileX--;
                }
                break;
                case CharacterState.CharacterStateWalkingRight:
                if(character.x >= doorX) {
                    tileX++;
                }
                break;
                case CharacterState.CharacterStateWalkingUp:
                // Moving up increases the pixel y but decreases the tile row, hence tileY-- once y
                // is at or above the rest point.
                if(character.y >= doorY) {
                    tileY--;
                }
                break;
                case CharacterState.CharacterStateWalkingDown:
                if(character.y <= doorY) {
                    tileY++;
                }
                break;
                case CharacterState.CharacterStateNone:
                case CharacterState.CharacterStateDying:
                break;
            }
        }

        float x = tileX * _tilemap.GetTileSizeWidth();
        x += (_tilemap.GetTileSizeWidth() * 0.5f);
        float y = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - tileY * _tilemap.GetTileSizeHeight();
        y -= (_tilemap.GetTileSizeHeight()/2 - _tilemap.GetTileSizeHeight() * 0.148f);

        Vector2 ptDest = new Vector2(x, y);
        // Only the distance along the walking axis sets the duration; any small offset on the
        // other axis is tweened away in the same time.
        float dist = 0;
        switch (state) {
            case CharacterState.CharacterStateWalkingLeft:
            dist = Math.Abs(character.x - ptDest.x);
            break;
            case CharacterState.CharacterStateWalkingRight:
            dist = Math.Abs(ptDest.x - character.x);
            break;
            case CharacterState.CharacterStateWalkingUp:
            dist = Math.Abs(ptDest.y - character.y);
            break;
            case CharacterState.CharacterStateWalkingDown:
            dist = Math.Abs(character.y - ptDest.y);
            break;
            case CharacterState.CharacterStateNone:
            case CharacterState.CharacterStateDying:
            break;
        }

        // Duration is speed seconds per tile width. With speed 1.15 and 64-pixel tiles, a 64-pixel
        // move takes 1.15 seconds and a 32-pixel move takes 0.575 seconds.
        float duration = character.speed/tileWidth * dist;
        Go.to(character, duration, new TweenConfig()
              .floatProp("x", x)
              .floatProp("y", y)
              .onComplete(CharacterAnimationFinishedCallback));
    }

    /// <summary>
    /// Called when a step ends. It recomputes the tile from the position, checks switches, lets an
    /// enemy pick a new direction, and then DoCharacterMovement starts the next step; a dying
    /// character stops here instead.
    /// </summary>
    private void CharacterAnimationFinishedCallback(AbstractTween tween) {
        CharacterBase character = (tween as Tween).target as CharacterBase;

        character.StopCurrentAction();
        // Truncation turns the rest point back into its tile. With 64-pixel tiles on an 8-row map,
        // y 297.472 gives (512 - 297.472) / 64 = 3.35, so row 3.
        character.tileX = (int)(character.x / _tilemap.GetTileSizeWidth());
        character.tileY = (int)((_tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - character.y) / _tilemap.GetTileSizeHeight());

        CheckSwitchCollision();

        if (character.state == CharacterState.CharacterStateDying) {
            character.StopCurrentAction();
        } else {
            // If this is an enemy and it cannot move then randomly pick a direction to turn
            if (character.GetType() == typeof(Enemy)) {
                // Enemies do not reverse unless boxed in. The code collects the open sides other
                // than the way back: a dead end turns the enemy around, a single option that
                // matches the current direction keeps it going, and otherwise one option, possibly
                // the current one, is picked at random.
                int oppState = (int)character.state + ((int)character.state > 1 ? -2 : 2);
                List<int> choiceList = new List<int>();
                for (int i = 0; i < 4; i++) {
                    if (oppState == i) {
                        continue; 
                    }

                    if (_tiles[character.tileY, character.tileX].isWalkable(i)) {
                        choiceList.Add(i);
                    }
                }
                if (choiceList.Count == 0) {
                    // The reverse side is not checked for being open; DoCharacterMovement stops
                    // the enemy if it is closed.
                    character.setState((CharacterState)oppState, false);
                    character.nextState = CharacterState.CharacterStateNone;
                } else if (choiceList.Count == 1 && choiceList[0] == (int)character.state) {
                    // Just keep moving along
                } else {
                    int moveState = choiceList[UnityEngine.Random.Range(0, choiceList.Count)];
                    if ((int)character.state != moveState) {
                        character.setState((CharacterState)moveState, false);
                        character.nextState = CharacterState.CharacterStateNone;
                    }
                }
            }

            DoCharacterMovement(character);
        }
    }

    /// <summary>
    /// Chooses the next step once a character reaches a tile. In order, it tries a waiting
    /// nextState through an open side, then a waiting nextState through a door, then continuing
    /// straight through an open side or door, and otherwise stops. Enemies never take doors.
    /// Clearing isWalkingThroughDoor first lets the collision and switch checks run again.
    /// </summary>
    private void DoCharacterMovement(CharacterBase character) {
        character.isWalkingThroughDoor = false;

        if (character.state != CharacterState.CharacterStateDying) {
            if (character.nextState != CharacterState.CharacterStateNone && 
                _tiles[character.tileY, character.tileX].isWalkable((int)character.nextState)) {
                // Special case if a player changes directions on a tile
                MoveCharacter(character, character.nextState);
                // The request is consumed once used, so a later step does not turn again.
                character.nextState = CharacterState.CharacterStateNone;
            } else if (character.nextState != CharacterState.CharacterStateNone && 
                       _tiles[character.tileY, character.tileX].getDoor((int)character.nextState) != null && 
                      character.GetType() != typeof(Enemy)) {
                // Special case if a player changes directions on a door
                WalkThroughDoor(character, character.nextState);
                character.nextState = CharacterState.CharacterStateNone;
            } else if (_tiles[character.tileY, character.tileX].isWalkable((int)character.state)) {
                MoveCharacter(character, character.state);
            } else if (_tiles[character.tileY, character.tileX].getDoor((int)character.state) != null &&
                       character.GetType() != typeof(Enemy)) {
                WalkThroughDoor(character, character.state);
            } else {
                // A closed side in the current direction with nothing waiting leaves the character
                // standing on this tile until a new swipe arrives.
                character.StopCurrentAction();
            }
        }
    }

    /// <summary>
    /// Stepping onto a switch in the on state turns it off and lowers every gate of the same colour.
    /// The colours are compared by their int values, so the SwitchColor and GateColor orders must
    /// match.
    /// </summary>
    private void CheckSwitchCollision() {
        if (_gameRunning == false) {
            return;
        }

        // Only the player triggers switches, and not while inside a door passage.
        if (!_character.isWalkingThroughDoor) {
	        foreach(Switch switcher in _switches) {
	            if (_character.tileX == switcher.tileX && _character.tileY == switcher.tileY) {
	                if(switcher.state == SwitchState.SwitchStateOn) {
	                    if(_isSoundOn) {
	                        FSoundManager.PlaySound("GateOpen");
	                    }
	                    switcher.switchOff();
	                    foreach(Gate gate in _gates) {
	                        if((int)gate.color == (int)switcher.color) {
	                            gate.lowerGate();
	                        }
	                    }
	                }
	            }
	        }
        }
    }

    /// <summary>
    /// Starts the door passage. The character shrinks to 0.4 scale while moving 0.21484 of a tile
    /// into the door, drops behind the objects, and then moves on to 0.376 of a tile.
    /// finishWalkingThroughDoorCallback then moves it to the linked door.
    /// </summary>
    private void WalkThroughDoor(CharacterBase character, CharacterState state) {
        float tileWidth = _tilemap.GetTileSizeWidth();

        character.isWalkingThroughDoor = true;

        character.setState(state, false);
        // Clearing nextState here means a swipe made before the passage does not carry over to the
        // exit.
        character.nextState = CharacterState.CharacterStateNone;

        int tileX = character.tileX;
        int tileY = character.tileY;
        switch (state) {
            case CharacterState.CharacterStateWalkingLeft:
            tileX--;
            break;
            case CharacterState.CharacterStateWalkingRight:
            tileX++;
            break;
            case CharacterState.CharacterStateWalkingUp:
            tileY--;
            break;
            case CharacterState.CharacterStateWalkingDown:
            tileY++;
            break;
            case CharacterState.CharacterStateNone:
            case CharacterState.CharacterStateDying:
            break;
        }

        // Door points use the tile's vertical centre, without the 0.148 lift used for walking.
        float doorY = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - character.tileY * _tilemap.GetTileSizeHeight();
        doorY -= (_tilemap.GetTileSizeHeight() * 0.5f);

        Vector2 ptDoor1 = new Vector2(character.x, doorY);
        Vector2 ptDoor2 = new Vector2(ptDoor1.x, ptDoor1.y);

        switch (state) {
            case CharacterState.CharacterStateWalkingLeft:
            ptDoor1.x -= (tileWidth * 0.21484f);
            ptDoor2.x -= (tileWidth * 0.376f);
            break;
            case CharacterState.CharacterStateWalkingRight:
            ptDoor1.x += (tileWidth * 0.21484f);
            ptDoor2.x += (tileWidth * 0.376f);
            break;
            case CharacterState.CharacterStateWalkingUp:
            ptDoor1.y += (tileWidth * 0.21484f);
            ptDoor2.y += (tileWidth * 0.376f);
            break;
            case CharacterState.CharacterStateWalkingDown:
            ptDoor1.y -= (tileWidth * 0.21484f);
            ptDoor2.y -= (tileWidth * 0.376f);
            break;
            case CharacterState.CharacterStateNone:
            case CharacterState.CharacterStateDying:
            break;
        }

        float speed = 0.3f;
        TweenChain chain = new TweenChain();
        chain.append(new Tween(character, speed, new TweenConfig()
                               .floatProp("scale", 0.4f)
                               .floatProp("x", ptDoor1.x)
                               .floatProp("y", ptDoor1.y)
                               .onComplete(MoveCharacterZDown)));
        chain.append(new Tween(character, speed, new TweenConfig()
                               .floatProp("x", ptDoor2.x)
                               .floatProp("y", ptDoor2.y)                      
                               .onComplete(finishWalkingThroughDoorCallback)));
        chain.play();
    }

    /// <summary>
    /// z 6 puts the character below OBJECTS_Z while it is inside the door.
    /// </summary>
    private void MoveCharacterZDown(AbstractTween tween) {
        CharacterBase character = (tween as Tween).target as CharacterBase;
        character.sortZ = OBJECTS_Z-1;
    }

    /// <summary>
    /// Moves the character to the linked door's tile, turns it away from that door, and places it
    /// 0.376 of a tile inside the door; after a 0.3 second pause it moves out to 0.21484. The door
    /// is looked up on the side the character faced when entering, so that door must have a
    /// linkedDoor.
    /// </summary>
    private void finishWalkingThroughDoorCallback(AbstractTween tween) {
        CharacterBase character = (tween as Tween).target as CharacterBase;

        float tileWidth = _tilemap.GetTileSizeWidth();

        Door door = _tiles[character.tileY, character.tileX].getDoor((int)character.state);
        character.tileX = door.linkedDoor.tileX;
        character.tileY = door.linkedDoor.tileY;

        float doorX = character.tileX * _tilemap.GetTileSizeWidth();
        doorX += (_tilemap.GetTileSizeWidth() * 0.5f);
        float doorY = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - character.tileY * _tilemap.GetTileSizeHeight();
        doorY -= (_tilemap.GetTileSizeHeight() * 0.5f);
        Vector2 ptDoor = new Vector2(doorX, doorY);

        CharacterState newState = CharacterState.CharacterStateWalkingDown;
        Vector2 ptTile = new Vector2(ptDoor.x, ptDoor.y);
        // Example: for a linked door on side 0 (the row above), the character appears 0.376 of a
        // tile above the tile centre and faces down, into the tile.
        switch (door.linkedDoor.direction) {
            case 0: 
            newState = CharacterState.CharacterStateWalkingDown;
            ptTile.y += (tileWidth * 0.376f);
            break;
            case 1: 
            newState = CharacterState.CharacterStateWalkingLeft;
            ptTile.x += (tileWidth * 0.376f);
            break;
            case 2: 
            newState = CharacterState.CharacterStateWalkingUp;
            ptTile.y -= (tileWidth * 0.376f);
            break;
            case 3:
            newState = CharacterState.CharacterStateWalkingRight;
            ptTile.x -= (tileWidth * 0.376f);
            break;
        }
        character.setState(newState, false);
        character.SetPosition(ptTile);

        Vector2 ptDoor2 = new Vector2(doorX, doorY);
        switch (door.linkedDoor.direction) {
            case 0: 
            ptDoor2.y += (tileWidth * 0.21484f);
            break;
            case 1: 
            ptDoor2.x += (tileWidth * 0.21484f);
            break;
            case 2:
            ptDoor2.y -= (tileWidth * 0.21484f);
            break;
            case 3: 
            ptDoor2.x -= (tileWidth * 0.21484f);
            break;
        }
        float speed = 0.3f; 
        Go.to(character, speed, new TweenConfig()
              .setDelay(0.3f)
              .floatProp("x", ptDoor2.x)
              .floatProp("y", ptDoor2.y)
              .onComplete(finishedWalkingThroughDoorCallback));
    }

    /// <summary>
    /// Restores the character's z, then in parallel scales it back to 1 and moves it to the tile's
    /// rest point over 0.3 seconds. Only the scale tween carries the completion callback, and both
    /// tweens end together.
    /// </summary>
    private void finishedWalkingThroughDoorCallback(AbstractTween tween) {
        CharacterBase character = (tween as Tween).target as CharacterBase;

        character.sortZ = CHARACTER_Z;

        float x = character.tileX * _tilemap.GetTileSizeWidth();
        x += (_tilemap.GetTileSizeWidth() * 0.5f);
        float y = _tilemap.GetTileSizeHeight() * _tilemap.GetMapSizeHeight() - character.tileY * _tilemap.GetTileSizeHeight();
        y -= (_tilemap.GetTileSizeHeight()/2 - _tilemap.GetTileSizeHeight() * 0.148f);
        Vector2 ptTile = new Vector2(x, y);

        float speed = 0.3f;
        Go.to(character, speed, new TweenConfig()
              .floatProp("scale", 1f)
              .onComplete(reallyFinishedWalkingThroughDoorCallback));
        Go.to(character, speed, new TweenConfig()
              .floatProp("x", ptTile.x)
              .floatProp("y", ptTile.y));
    }

    /// <summary>
    /// Ends the passage: clears the player's door flag, checks switches and enemy contact at the
    /// exit, and continues walking unless the player was caught. The whole passage takes 0.3 + 0.3
    /// + 0.3 delay + 0.3 + 0.3 = 1.5 seconds.
    /// </summary>
    private void reallyFinishedWalkingThroughDoorCallback(AbstractTween tween) {
        CharacterBase character = (tween as Tween).target as CharacterBase;
        _character.isWalkingThroughDoor = false;

        CheckSwitchCollision();
        if (CheckEnemyCollision() == false) {
            DoCharacterMovement(character);
        } else {
            // Another character killed us so no movement to do
        }
    }

    /// <summary>
    /// Returns true only when the player is caught. It is skipped while play is stopped or the
    /// player is inside a door, and dying enemies are ignored. Otherwise an overlap kills the
    /// player, unless the player has a powerup or the enemy is tiny, in which case the enemy dies.
    /// </summary>
    private bool CheckEnemyCollision() {
        if (_gameRunning == false) {
            return false;
        }

        if (!_character.isWalkingThroughDoor) {
        	foreach(Enemy enemy in _enemies) {
            	Rect rc = enemy.GetBoundRect();
            	Rect rc2 = _character.GetBoundRect();
            	if (enemy.state == CharacterState.CharacterStateDying) {
                	// Keep going
            	} else if (RXRectExtensions.CheckIntersect(rc, rc2)) {
                	if (_character.powerupState == CharacterPowerupState.CharacterPowerupStateNone &&
                    	enemy.powerupState != CharacterPowerupState.CharacterPowerupStateTiny) {
	                    // A catch hides the enemy and clears _gameRunning, so no second catch or
	                    // switch can fire during the one-second death sequence that ends in
	                    // DeathDoneCallback.
	                    enemy.StopCurrentAction();
	                    enemy.isVisible = false;

	                    // Kill the player
	                    _character.setState(CharacterState.CharacterStateDying, false);
	                    if (_isSoundOn) {
	                        FSoundManager.PlaySound("PlayerCaught");
	                    }
	                    _gameRunning = false;
	
	                    _alarm1.rotation = 0;
	                    _alarm1.isVisible = true;
	                    _alarm2.rotation = 0;
	                    _alarm2.isVisible = true;
	
	                    TweenChain chain = new TweenChain();
	                    chain.setIterations(-1, LoopType.RestartFromBeginning);
	                    chain.append(new Tween(_alarm2, 0.9f, new TweenConfig()
	                                           .floatProp("rotation", 360)));
	                    chain.play();
	
                    	TweenChain chain2 = new TweenChain();
	                    chain2.setIterations(-1, LoopType.RestartFromBeginning);
	                    chain2.append(new Tween(_alarm1, 0.9f, new TweenConfig()	
	                                            .floatProp("rotation", -360))); 	
	                    chain2.play();
	
	                    // Rotating to the current value serves as a one-second timer for
	                    // DeathDoneCallback, matching the one-second screen shake.
	                    Go.to(_character, 1f, new TweenConfig()
	                          .floatProp("rotation", 0)
	                          .onComplete(DeathDoneCallback));
                    
	                    ShakeUtil.Go(Main.instance.CurrentPage,  1f, Futile.screen.halfHeight * 0.01f);
	                    return true;
                	} else if (_character.powerupState != CharacterPowerupState.CharacterPowerupStateNone ||
                           		enemy.powerupState == CharacterPowerupState.CharacterPowerupStateTiny) {
	                    // Kill the Cat
	                    enemy.setState(CharacterState.CharacterStateDying, false);
	                    if (_isSoundOn) {
	                        FSoundManager.PlaySound("EnemyDying");
	                    }
	
	                    // The dying enemy slides up by one bound-rect height. Since dist equals
	                    // that height, the duration is simply enemy.speed seconds.
	                    Vector2 ptOneStepDown = new Vector2(enemy.x, enemy.y + enemy.GetBoundRect().height);
	                    float dist = Math.Abs(ptOneStepDown.y - enemy.y);
	                    float duration = enemy.speed / enemy.GetBoundRect().height * dist;
	                    Go.to(enemy, duration, new TweenConfig()
	                          .floatProp("x", ptOneStepDown.x)
	                          .floatProp("y", ptOneStepDown.y)
	                          .onComplete(CatDyingAnimationFinishedCallback));
                	}
            	}
            }
        }

        return false;
    }

    /// <summary>
    /// Removes the enemy from the map and from _enemies, so the resets after a later death do not
    /// bring it back.
    /// </summary>
    private void CatDyingAnimationFinishedCallback(AbstractTween tween) {
        Enemy enemy = (tween as Tween).target as Enemy;
        _tilemap.RemoveChild(enemy);
        _enemies.Remove(enemy);
    }

    /// <summary>
    /// Reloads the powerup counts whenever the page is entered, so purchases made in the store show
    /// here. It also hides the no-ads button on an open menu once NoAds is set.
    /// </summary>
    public override void OnEnter() {
        _angryPowerUps = PlayerPrefs.GetInt("AngryPowerups");
        _invisiblePowerUps = PlayerPrefs.GetInt("InvisiblePowerups");
        _shrinkPowerUps = PlayerPrefs.GetInt("ShrinkPowerups");
        _angryPowerUpCount.text = _angryPowerUps.ToString();
        _invisiblePowerUpCount.text = _invisiblePowerUps.ToString();
        _shrinkPowerUpCount.text = _shrinkPowerUps.ToString();
        if (_menuDialog != null) {
            if (_noAdsButton != null && _noAdsButton.isVisible == true && PlayerPrefs.GetInt("NoAds") == 1) {
                _noAdsButton.isVisible = false;
            }
        }
    }

    /// <summary>
    /// Toggles the menu buttons when the page is enabled or disabled; it does nothing while no menu
    /// is open.
    /// </summary>
    public override void Enabled(bool enabled) {
        if (_menuDialog != null) {
            EnableButton(_soundOnButton, enabled);
            EnableButton(_soundOffButton, enabled);
            EnableButton(_noAdsButton, enabled);
            EnableButton(_storeButton, enabled);	
            EnableButton(_levelsButton, enabled);	
            EnableButton(_restartButton, enabled);	
            EnableButton(_playButton, enabled);	
            EnableButton(_nextButton, enabled);	
            EnableButton(_soundOnButton, enabled);
        }
    }

    /// <summary>
    /// Platform pause: opens the pause menu without an ad, but only during running play, so an open
    /// menu or the death sequence is left as it is.
    /// </summary>
    public override void Pause() {
        if (_menuDialog == null && _gameRunning == true) {
            DisplayMenuDialog(MenuType.Pause, true);
        }
    }

    /// <summary>
    /// Leaving the level stops the bobbing of the powerups still on the map.
    /// </summary>
    public override void HandleRemovedFromStage() {
        // Stops the bobbing tweens of the powerups still on the map; items already picked up had
        // theirs stopped on contact.
        foreach (TileObject tileObject in _gameObjects) {
            Go.killAllTweensWithTarget(tileObject);
        }
        base.HandleRemovedFromStage();
    }

    /// <summary>
    /// Marks play as stopped and pauses the player and every enemy still in _enemies; UnpauseGame
    /// undoes both.
    /// </summary>
    private void PauseGame() {
        _gameRunning = false;
        _character.Pause();
        foreach(Enemy enemy in _enemies) {
            enemy.Pause();
        }
    }

    private void UnpauseGame() {
        _character.Unpause();
        foreach(Enemy enemy in _enemies) {
            enemy.Unpause();
        }
        _gameRunning = true;
    }

    /// <summary>
    /// Opens the first help item on the player's current tile, at most one at a time and only
    /// during running play. The item is removed from the list, so each help item shows once.
    /// </summary>
    private void CheckHelpItem() {
        if (_gameRunning == false) {
            return;
        }

        if (_helpDisplayed == true) {
            return;
        }

        for (int i = 0; i < _helpItems.Count; i++) {
            HelpItem help = _helpItems[i];
            if (_character.tileX == help.tileX && _character.tileY == help.tileY) {
                PauseGame();
                _helpDisplayed = true;
                _helpDialog = new FContainer();
                _helpDialog.x = Futile.screen.halfWidth;
                AddChild(_helpDialog);
                FSprite helpSprite = new FSprite("Common_28_HelpDialog");
                _helpDialog.y = Futile.screen.halfHeight - helpSprite.textureRect.height / 2;
                helpSprite.y = helpSprite.textureRect.height / 2;
                _helpDialog.AddChild(helpSprite);
                // [[NL]] markers in the map text become line breaks. An Image value is used as an
                // atlas element name with .png removed.
                FLabel helpLabel = new FLabel(GameConfig.kFontName, help.message.Replace("[[NL]]", "\n"));
                helpLabel.y = helpSprite.textureRect.height  * 0.6f;
                helpLabel.scale = 0.75f;
                _helpDialog.AddChild(helpLabel);

                if (help.hidePrompt == false) {
                    FLabel helpLabel2 = new FLabel(GameConfig.kFontName, "Touch to continue");
                    helpLabel2.y = helpSprite.textureRect.height * 0.07f;
                    helpLabel2.scale = 0.6f;
                    _helpDialog.AddChild(helpLabel2);
                }

                if (string.IsNullOrEmpty(help.image) == false) {
                    FSprite helpSprite2 = new FSprite(help.image.Replace(".png", string.Empty));
                    helpSprite2.y = helpSprite.textureRect.height  * 0.3f;
                    _helpDialog.AddChild(helpSprite2);
                }

                // The dialog starts above the screen and drops to y with a bounce. Example: a
                // 960-pixel screen and a 400-pixel sprite give y 280, then 308, 280, 294 and back
                // to 280, over 0.67 seconds in total.
                _helpDialog.y = Futile.screen.height;

                float y = Futile.screen.halfHeight - helpSprite.textureRect.height / 2;
                _helpAnimationPlaying = true;
                TweenChain chain = new TweenChain();
                chain.append(new Tween(_helpDialog, 0.25f, new TweenConfig()
                                       .floatProp("y", y)));
                chain.append(new Tween(_helpDialog, 0.12f, new TweenConfig()
                                       .floatProp("y", y + y * 0.1f)));
                chain.append(new Tween(_helpDialog, 0.1f, new TweenConfig()
                                       .floatProp("y", y)));
                chain.append(new Tween(_helpDialog, 0.1f, new TweenConfig()
                                       .floatProp("y", y + y * 0.05f)));
                chain.append(new Tween(_helpDialog, 0.1f, new TweenConfig()
                                       .floatProp("y", y)
                                       .onComplete(HelpAnimationFinished)));
                chain.play();
                _helpItems.Remove(help);
                break;
            }
        }
    }

    /// <summary>
    /// Re-enables taps on the help dialog once the bounce has finished.
    /// </summary>
    private void HelpAnimationFinished(AbstractTween tween) {
        _helpAnimationPlaying = false;
    }

    /// <summary>
    /// Ends the death sequence: stops the alarms, removes the rightmost remaining life star and
    /// decrements _lives. At 0 the Fail menu opens. Otherwise every surviving enemy is reset, made
    /// visible and set walking again, the player is reset and play resumes. Example: with 2 lives
    /// it removes _lifeStars[1] and leaves 1.
    /// </summary>
    private void DeathDoneCallback(AbstractTween tween) {
        Go.killAllTweensWithTarget(_alarm1);
        Go.killAllTweensWithTarget(_alarm2);

        _alarm1.isVisible = false;
        _alarm2.isVisible = false;

        // Remove a star life
        if (_lives == 3) {
            RemoveChild(_lifeStars[2]);	
        } else if (_lives == 2) {
            RemoveChild(_lifeStars[1]);	
        } else if (_lives == 1) {
            RemoveChild(_lifeStars[0]);	
        }
        _lives--;

        if (_lives == 0) {
            // Game over
            PauseGame();

            if (_isSoundOn) {
                FSoundManager.PlaySound("GameOver");
            }
            DisplayMenuDialog(MenuType.Fail);
        } else {
            // Reset the enemies and player
            foreach (Enemy enemy in _enemies) {
                enemy.Reset();
                enemy.isVisible = true; 	
                MoveCharacter(enemy, enemy.state);
            }
            _character.Reset();
            _gameRunning = true;	
        }
    }
    #endregion

    #region Vungle Stuff
    /// <summary>
    /// Asks before showing the video. The coin icon and the kFreeVungleCoins label are added to the
    /// dialog on either side of the screen's centre.
    /// </summary>
    private void PromptWatchVideo() {
        _dialog = new Dialog("Watch a small video?", "You will get:", "Yes", "No");
        AddChild(_dialog);
        _dialog.onYesButtonClick += HandleWatchVideoClick;
        _dialog.onNoButtonClick += HandleCancelWatchVideoClick;
        FSprite coinSprite = new FSprite("StatCoin");
        coinSprite.x = Futile.screen.halfWidth + coinSprite.width / 2 + Futile.screen.width * 0.02f;
        coinSprite.y = Main.instance.halfHeight - coinSprite.height;	
        _dialog.AddChild(coinSprite);

        FLabel coinLabel = new FLabel(GameConfig.kFontName, kFreeVungleCoins.ToString());
        coinLabel.x = Futile.screen.halfWidth - coinSprite.width / 2 - Futile.screen.width * 0.02f;
        coinLabel.y = coinSprite.y;	
        _dialog.AddChild(coinLabel);
    }

    /// <summary>
    /// Hides the free-coin button so it cannot be pressed again on this menu, then shows the
    /// advert.
    /// </summary>
    private void HandleWatchVideoClick() {
        RemoveChild(_dialog);
        _dialog = null;	
        _freeCoinButton.isVisible = false;
        Vungle.displayAdvert(true);
    }

    private void HandleCancelWatchVideoClick() {
        RemoveChild(_dialog);
        _dialog = null;	
    }

    /// <summary>
    /// Called from outside this page when the advert ends. It adds kFreeVungleCoins to the stored
    /// total at once, then animates one coin sprite flying from the button to the HUD coin label 20
    /// times. The menu overlay must still be open, since the sprite is added to it.
    /// </summary>
    public void VungleAdEndEvent() {
        _freeCoinCount = kFreeVungleCoins;
        int coinCount = PlayerPrefs.GetInt("Coins");
        coinCount += _freeCoinCount;
        PlayerPrefs.SetInt("Coins", coinCount);
        PlayerPrefs.Save();

        FSprite sprite = new FSprite("StatCoin");
        sprite.x = _freeCoinButton.x;
        sprite.y = _freeCoinButton.y;
        sprite.scale = 0.5f;
        sprite.sortZ = 10f;
        _menuDialog.AddChild(sprite);
        _coinOrgPos = new Vector2(sprite.x, sprite.y);
        Go.to(sprite, kCoinAwardTime, new TweenConfig()
              .floatProp("x", _coinCountLabel.x)
              .floatProp("y", _coinCountLabel.y)
              .onComplete(CoinAward2Callback));
    }

    /// <summary>
    /// Shows a message-only dialog. It slides to y 0 over 0.5 seconds, holds for 1.5 seconds
    /// through a rotation tween used as a timer, then slides off the bottom and is removed, 2.5
    /// seconds in total.
    /// </summary>
    public void SuccessfulTweet() {
        _dialog = new Dialog(string.Empty, "Your score has been tweeted!", string.Empty, string.Empty);
        AddChild(_dialog);
        Go.to(_dialog, 0.5f, new TweenConfig()
              .floatProp("y", 0)
              .onComplete(ShowTweetDialogCallback));
    }

    private void ShowTweetDialogCallback(AbstractTween tween) {
        Go.to(_dialog, 1.5f, new TweenConfig()
              .floatProp("rotation", 0)
              .onComplete(DelayTweetDialogCallback));
    }

    private void DelayTweetDialogCallback(AbstractTween tween) {
        Go.to(_dialog, 0.5f, new TweenConfig()
              .floatProp("y", Main.instance.height * -1)
              .onComplete(HideTweetDialogCallback));
    }

    private void HideTweetDialogCallback(AbstractTween tween) {
        RemoveChild(_dialog);
        _dialog = null;
    }
    #endregion

    /// <summary>
    /// Each flight's end adds one to the shown coin count and restarts the same sprite at
    /// _coinOrgPos until _freeCoinCount reaches 0. The last flight removes the sprite and hides the
    /// ticket and sparkle animations. Only _coinsCollected and the label change here; the stored
    /// coins were already updated in VungleAdEndEvent.
    /// </summary>
    private void CoinAward2Callback(AbstractTween tween) {
        _freeCoinCount--;
        _coinsCollected++;
        _coinCountLabel.text = _coinsCollected.ToString();
        FSprite coinSprite = (tween as Tween).target as FSprite;

        if (_freeCoinCount > 0) {
            coinSprite.x = _coinOrgPos.x;
            coinSprite.y = _coinOrgPos.y;
            Go.to(coinSprite, kCoinAwardTime, new TweenConfig()
                  .floatProp("x", _coinCountLabel.x)
                  .floatProp("y", _coinCountLabel.y)
                  .onComplete(CoinAward2Callback));
        } else {
            coinSprite.isVisible = false;
            RemoveChild(coinSprite);
            _animatedTicketSprite.isVisible = false;
            _animatedSparkleSprite.isVisible = false;
        }
    }

    private void HandleFreeButtonSignalRelease(FButton button) {
        PromptWatchVideo();
    }

    /// <summary>
    /// After kTicketAnimationDelay seconds of playing, both animations pause for
    /// kTicketAnimationDelay2 seconds, and TicketAnimationDelayCallback then restarts them. This
    /// gives a repeating cycle of 0.75 seconds playing and 3 seconds paused.
    /// </summary>
    private void TicketAnimationFinishedCallback(AbstractTween tween) {
        _animatedTicketSprite.pause(false);
        _animatedSparkleSprite.pause(false);

        Go.to(_animatedTicketSprite, kTicketAnimationDelay2, new TweenConfig()
              .floatProp("rotation", 0)
              .onComplete(TicketAnimationDelayCallback));
    }

    /// <summary>
    /// Restarts both animations from the beginning and schedules the next pause, again using a
    /// rotation tween as the timer.
    /// </summary>
    private void TicketAnimationDelayCallback(AbstractTween tween) {
        _animatedTicketSprite.play("et", true, false);
        _animatedSparkleSprite.play("s", true, false);

        Go.to(_animatedTicketSprite, kTicketAnimationDelay, new TweenConfig()
              .floatProp("rotation", 0)
              .onComplete(TicketAnimationFinishedCallback));
    }
}
