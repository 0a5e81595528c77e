/*
 * Shows a picker for three characters, where the player can switch between unlocked characters or
 * spend saved coins to unlock the others. Start reads the saved selection and unlock flags, builds
 * the three buttons and calls SetupButtons, which redraws each button's bottom sprite to match
 * that state. When the player has too few coins, PromptBuyMoreCheese opens a dialog and starts an
 * in-app purchase through Unibiller. HandleonPurchaseComplete then adds the coins and replays the
 * click for the character held in _purchaseCharacter. The purchase callback is attached in OnEnter
 * and detached by the back button.
 */
using System;
using UnityEngine;

public class CharacterPage : Page
{
	bool _character2Unlocked;
	bool _character3Unlocked;
	/// <summary>
	/// 1, 2 or 3 for the three buttons from left to right, matching the saved "Character" key.
	/// </summary>
	int _selectedCharacter;
	FSprite _mousyPurchaseSprite;
	FSprite _mollyPurchaseSprite;
	FSprite _mrmPurchaseSprite;
	Dialog _dialog;
	/// <summary>
	/// Character waiting on a coin purchase, 2 or 3. It stays 0 until a purchase prompt has been
	/// shown, and while it is 0 the purchase handler replays no click.
	/// </summary>
	int _purchaseCharacter;
	string _purchaseId;
	
	public CharacterPage()
	{
		ListenForUpdate(HandleUpdate);
		ListenForResize(HandleResize);
	}
	
	/// <summary>
	/// Must run after Start has created the three sprites. Each sprite is swapped in place: the old
	/// one is removed from its container, and a new one with the wanted image is added at the same
	/// position. The field is reassigned, so later calls find the new sprite. A locked character
	/// that is not selected keeps the price image from Start. Character 1 has no unlock flag and is
	/// always drawn as selectable.
	/// </summary>
	void SetupButtons()
	{
		if(_selectedCharacter == 1)
		{
			Vector2 position = new Vector2(_mousyPurchaseSprite.x, _mousyPurchaseSprite.y);
			FContainer container = _mousyPurchaseSprite.container;
			container.RemoveChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite = new FSprite("SelectedButton");
			container.AddChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite.x = position.x;
			_mousyPurchaseSprite.y = position.y;
		}
		else
		{
			Vector2 position = new Vector2(_mousyPurchaseSprite.x, _mousyPurchaseSprite.y);
			FContainer container = _mousyPurchaseSprite.container;
			container.RemoveChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite = new FSprite("SelectButton");
			container.AddChild(_mousyPurchaseSprite);
			_mousyPurchaseSprite.x = position.x;
			_mousyPurchaseSprite.y = position.y;
		}
		
		if(_selectedCharacter == 2)
		{
			Vector2 position = new Vector2(_mollyPurchaseSprite.x, _mollyPurchaseSprite.y);
			FContainer container = _mollyPurchaseSprite.container;
			container.RemoveChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite = new FSprite("SelectedButton");
			container.AddChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite.x = position.x;
			_mollyPurchaseSprite.y = position.y;
		}
		else if(_character2Unlocked)
		{
			Vector2 position = new Vector2(_mollyPurchaseSprite.x, _mollyPurchaseSprite.y);
			FContainer container = _mollyPurchaseSprite.container;
			container.RemoveChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite = new FSprite("SelectButton");
			container.AddChild(_mollyPurchaseSprite);
			_mollyPurchaseSprite.x = position.x;
			_mollyPurchaseSprite.y = position.y;
		}
		
		if(_selectedCharacter == 3)
		{
			Vector2 position = new Vector2(_mrmPurchaseSprite.x, _mrmPurchaseSprite.y);
			FContainer container = _mrmPurchaseSprite.container;
			container.RemoveChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite = new FSprite("SelectedButton");
			container.AddChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite.x = position.x;
			_mrmPurchaseSprite.y = position.y;
		}
		else if(_character3Unlocked)
		{
			Vector2 position = new Vector2(_mrmPurchaseSprite.x, _mrmPurchaseSprite.y);
			FContainer container = _mrmPurchaseSprite.container;
			container.RemoveChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite = new FSprite("SelectButton");
			container.AddChild(_mrmPurchaseSprite);
			_mrmPurchaseSprite.x = position.x;
			_mrmPurchaseSprite.y = position.y;
		}	
	}	
	
	public override void Start()
	{
		// Missing keys read as 0. Main writes a default of 1 for "Character" before any page
		// starts.
		_selectedCharacter = PlayerPrefs.GetInt("Character");
		_character2Unlocked = PlayerPrefs.GetInt("Character2Unlocked") == 1;
		_character3Unlocked = PlayerPrefs.GetInt("Character3Unlocked") == 1;
		
		// create backbutton
		FButton backButton = new FButton("BackButton");
		AddChild(backButton);
		
		// Places the button in the corner at the stage origin, with a margin of 2% of half the
		// screen on each axis.
		backButton.x = backButton.sprite.width/2.0f + Futile.screen.halfWidth*0.02f;
		backButton.y = backButton.sprite.height/2.0f + Futile.screen.halfHeight*0.02f;
		
		backButton.SignalRelease += HandleBackButtonSignalRelease;
		
		FButton mousyButton = new FButton("Outline");
		AddChild(mousyButton);
		
		// The buttons sit at 18%, 50% and 82% of the screen width, all centred vertically.
		mousyButton.x = Futile.screen.width*0.18f;
		mousyButton.y = Futile.screen.halfHeight;
		
		mousyButton.SignalRelease += HandleMousyButtonClick;
		
		FLabel mousyLabel = new FLabel(GameConfig.kFontName, "Mousy");
		// Children are placed from the button centre as fractions of its half-height: 0.8 for the
		// label, 0.1 for the image and -0.7 for the bottom sprite. A 200-unit sprite gives 80, 10
		// and -70.
		mousyLabel.y = mousyButton.sprite.height/2.0f*0.8f;
		mousyLabel.scale = 0.7f;
		mousyButton.AddChild(mousyLabel);
		FSprite mousyMouse = new FSprite("MousyMouse");
		mousyButton.AddChild(mousyMouse);
		mousyMouse.y = mousyButton.sprite.height/2.0f*0.1f;
		
		_mousyPurchaseSprite = new FSprite("SelectedButton");
		mousyButton.AddChild(_mousyPurchaseSprite);
		_mousyPurchaseSprite.y = mousyButton.sprite.height/2.0f*-0.7f;
		
		FButton mollyButton = new FButton("Outline");
		AddChild(mollyButton);
		
		mollyButton.x = Futile.screen.halfWidth;
		mollyButton.y = Futile.screen.halfHeight;
		
		mollyButton.SignalRelease += HandleMollyButtonClick;
		
		FLabel mollyLabel = new FLabel(GameConfig.kFontName, "Molly");
		mollyLabel.y = mollyButton.sprite.height/2.0f*0.8f;
		mollyLabel.scale = 0.7f;
		mollyButton.AddChild(mollyLabel);
		FSprite mollyMouse = new FSprite("MollyMouse");
		mollyButton.AddChild(mollyMouse);
		mollyMouse.y = mollyButton.sprite.height/2.0f*0.1f;
		
		
		// Price image that stays until SetupButtons sees the character selected or unlocked.
		_mollyPurchaseSprite = new FSprite("MollyPurchaseButton");
		mollyButton.AddChild(_mollyPurchaseSprite);
		_mollyPurchaseSprite.y = mollyButton.sprite.height/2.0f*-0.7f;
		
		FButton mrmButton = new FButton("Outline");
		AddChild(mrmButton);
		
		mrmButton.x = Futile.screen.width*0.82f;
		mrmButton.y = Futile.screen.halfHeight;
		
		mrmButton.SignalRelease += HandleMrMButtonClick;
		
		FLabel mrmLabel = new FLabel(GameConfig.kFontName, "Mr. M");
		mrmLabel.y = mrmButton.sprite.height/2.0f*0.8f;
		mrmLabel.scale = 0.7f;
		mrmButton.AddChild(mrmLabel);
		FSprite rambo = new FSprite("RamboMouse");
		mrmButton.AddChild(rambo);
		rambo.y = mrmButton.sprite.height/2.0f*0.1f;
		
		_mrmPurchaseSprite = new FSprite("RamboPurchaseButton");
		mrmButton.AddChild(_mrmPurchaseSprite);
		_mrmPurchaseSprite.y = mrmButton.sprite.height/2.0f*-0.7f;
		
		SetupButtons();
	}
	
	/// <summary>
	/// The price is 1200 coins for character 2 and 2400 for character 3, and the shortfall is the
	/// price minus the current coins. Character 3 with a shortfall over 1200 uses the second
	/// product, and every other case uses the first. For example, 500 coins toward character 3
	/// leaves 1900 short and picks kIAPCoin2, while 1500 coins leaves 900 short and picks
	/// kIAPCoin1.
	/// </summary>
	void PromptBuyMoreCheese()
	{
		int coins = PlayerPrefs.GetInt("Coins");
		int coinAmount = 1200;
		_purchaseId = GameConfig.kIAPCoin1;
		
		switch(_purchaseCharacter)
		{
		case 2:
			coinAmount = 1200;
			break;
		case 3:
			coinAmount = 2400;
			break;
		}
		
		int coinDifference = coinAmount - coins;
		
		if(_purchaseCharacter == 3 && coinDifference > 1200)
			_purchaseId = GameConfig.kIAPCoin2;
		
		PurchasableItem item = Unibiller.GetPurchasableItemById(_purchaseId);
		
		string description = String.Format("You need {0} more {3} to complete your purchase.\nBuy {1} {3} for {2}?", coinDifference, coinAmount, item.localizedPriceString, GameConfig.kGameCurrency);
		
		_dialog = new Dialog(String.Format("Not enough {0}!", GameConfig.kGameCurrency2), description, "Buy", "Cancel");
		AddChild(_dialog);
		
		_dialog.onYesButtonClick += HandleBuyMoreCheeseButtonClick;
		_dialog.onNoButtonClick += HandleCancelBuyMoreCheeseButtonClick;
	}
	
	void HandleCancelBuyMoreCheeseButtonClick ()
	{
		RemoveChild(_dialog);
		_dialog = null;		
	}
	
	/// <summary>
	/// The purchase only starts here; the coins arrive later through HandleonPurchaseComplete.
	/// </summary>
	void HandleBuyMoreCheeseButtonClick ()
	{
		RemoveChild(_dialog);
		_dialog = null;		
		Unibiller.initiatePurchase(_purchaseId);
	}

	
	/// <summary>
	/// Character 1 needs no unlock, and clicking it while it is already selected does nothing.
	/// </summary>
	void HandleMousyButtonClick (FButton button)
	{
		if(_selectedCharacter != 1)
		{
			_selectedCharacter = 1;
			SetupButtons();	
			PlayerPrefs.SetInt("Character", _selectedCharacter);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// An unlocked character that is not selected becomes selected. A locked one is bought for 1200
	/// coins if the balance allows, and otherwise the purchase prompt opens. Clicking the selected
	/// character does nothing. The purchase handler also calls this with a null button, which the
	/// method never reads.
	/// </summary>
	void HandleMollyButtonClick (FButton button)
	{
		if(_selectedCharacter != 2 && _character2Unlocked)
		{
			_selectedCharacter = 2;
			SetupButtons();	
			PlayerPrefs.SetInt("Character", _selectedCharacter);
			PlayerPrefs.Save();
		}
		else if(!_character2Unlocked)
		{
			int coins = PlayerPrefs.GetInt("Coins");
			if(coins >= 1200)
			{
				// Selection, sprites, balance, unlock flag and saved choice are all updated before
				// one Save, and then the coin counter in Main is refreshed.
				_character2Unlocked = true;
				_selectedCharacter = 2;
				SetupButtons();	
				coins -= 1200;
				PlayerPrefs.SetInt("Coins", coins);
				PlayerPrefs.SetInt("Character2Unlocked", 1);
				PlayerPrefs.SetInt("Character", _selectedCharacter);
				PlayerPrefs.Save();
				Main.instance.UpdateStats();
			}
			else
			{
				_purchaseCharacter = 2;
				PromptBuyMoreCheese();
			}
		}
	}
	
	/// <summary>
	/// Same flow as the second character, at 2400 coins.
	/// </summary>
	void HandleMrMButtonClick (FButton button)
	{
		if(_selectedCharacter != 3 && _character3Unlocked)
		{
			_selectedCharacter = 3;
			SetupButtons();	
			PlayerPrefs.SetInt("Character", _selectedCharacter);
			PlayerPrefs.Save();
		}
		else if(!_character3Unlocked)
		{
			int coins = PlayerPrefs.GetInt("Coins");
			if(coins >= 2400)
			{
				_character3Unlocked = true;
				_selectedCharacter = 3;
				SetupButtons();
				coins -= 2400;
				PlayerPrefs.SetInt("Coins", coins);
				PlayerPrefs.SetInt("Character3Unlocked", 1);
				PlayerPrefs.SetInt("Character", _selectedCharacter);
				PlayerPrefs.Save();
				Main.instance.UpdateStats();
			}
			else
			{
				_purchaseCharacter = 3;
				PromptBuyMoreCheese();
			}
		}
	}	
	
	/// <summary>
	/// Detaches the callback attached in OnEnter so a purchase made after leaving does not reach
	/// this page.
	/// </summary>
	void HandleBackButtonSignalRelease (FButton button)
	{
		Unibiller.onPurchaseComplete -= HandleonPurchaseComplete;
		Main.instance.GoToPage(PageType.MainPage);
	}
	
	protected void HandleResize(bool wasOrientationChange)
	{
	}

	protected void HandleUpdate()
	{}	

	/// <summary>
	/// Main calls this after Start, and again when a page pushed above this one is popped.
	/// </summary>
	public override void OnEnter()
	{
		Unibiller.onPurchaseComplete += HandleonPurchaseComplete;
	}
	
	/// <summary>
	/// Adds 1200 coins for the first product and 4000 for the second; any other id changes nothing.
	/// If a character is waiting, its click handler runs again. The character unlocks if the new
	/// balance covers the price, and otherwise the prompt opens again.
	/// </summary>
	void HandleonPurchaseComplete (PurchasableItem obj)
	{
		int coins = PlayerPrefs.GetInt("Coins");
		
		if(obj.Id == GameConfig.kIAPCoin1)
		{
			coins += 1200;
			PlayerPrefs.SetInt("Coins", coins);
			PlayerPrefs.Save();
			Main.instance.UpdateStats();
			
			if(_purchaseCharacter > 0)
			{
				switch(_purchaseCharacter)
				{
				case 2:
					HandleMollyButtonClick(null);
					break;
				case 3:
					HandleMrMButtonClick(null);
					break;
				}
			}
		}
		else if(obj.Id == GameConfig.kIAPCoin2)
		{
			coins += 4000;
			PlayerPrefs.SetInt("Coins", coins);
			PlayerPrefs.Save();
			Main.instance.UpdateStats();
			
			if(_purchaseCharacter > 0)
			{
				switch(_purchaseCharacter)
				{
				case 2:
					HandleMollyButtonClick(null);
					break;
				case 3:
					HandleMrMButtonClick(null);
					break;
				}
			}
		}
	}	
}
