/*
 * Builds the store screen and handles purchases made from it. If Unibiller is initialised, Start
 * lays out five stacked rows (the coin doubler purchase, three powerups bought for 400 coins each,
 * and restore purchases) plus a coin store button and a no-ads button. Coin totals, powerup counts
 * and purchase flags live in PlayerPrefs, and the handlers read and write them. OnEnter subscribes
 * to Unibiller's purchase and restore events, and both buttons that leave the page unsubscribe
 * first. When a powerup costs more coins than the player has, a dialog offers a coin pack, and
 * _selectedPowerup records the wanted powerup so HandleonPurchaseComplete can retry that purchase
 * once 1200 coins are credited.
 */
using System;
using UnityEngine;

public class StorePage : Page {
	/// <summary>
	/// Registers update and resize callbacks; both handlers are empty on this page.
	/// </summary>
	public StorePage () : base() {
		this.ListenForUpdate(HandleUpdate);
		this.ListenForResize(HandleResize);
	}
	
	/// <summary>
	/// Price label of the doubler row, kept so HandleonPurchaseComplete can change it to "Active";
	/// it stays null if Unibiller was not initialised in Start.
	/// </summary>
	private FLabel _storeButton1Price;
	
	/// <summary>
	/// Stays null when the NoAds flag was already 1 in Start, which is why the purchase handler
	/// checks it before hiding it.
	/// </summary>
	private FButton _noAdsButton;
	
	/// <summary>
	/// The not-enough-coins dialog currently on screen; both dialog handlers remove it and clear
	/// this field.
	/// </summary>
	private Dialog _dialog;
	
	/// <summary>
	/// Cuts a store title at its first '(' and trims trailing spaces, e.g. "Coin Doubler (My Game)"
	/// splits into "Coin Doubler " and "My Game)", giving "Coin Doubler". A title with no '(' is
	/// returned unchanged.
	/// </summary>
	static string GetProductTitle(PurchasableItem item) {
		string title = item.localizedTitle;
		if (item.localizedTitle.Contains("(")) {
			string[] title2 = item.localizedTitle.Split(new char[]{'('},StringSplitOptions.RemoveEmptyEntries);
			if (title2.Length > 0) {
				title = title2[0].TrimEnd();
			}
		}
		return title;
	}
	
	public override void Start () {
		FButton backButton = new FButton("BackButton");
		AddChild(backButton);
		
		// Half the sprite size moves the button's edge onto the screen edge, then halfWidth * .02
		// (1% of screen width) adds a margin; the y margin works the same way.
		backButton.x = backButton.sprite.width / 2f + Futile.screen.halfWidth * .02f;
		backButton.y = backButton.sprite.height / 2f + Futile.screen.halfHeight * .02f;
		
		backButton.SignalRelease += HandleBackButtonSignalRelease;
		
		// Everything below is built only when Unibiller is initialised; otherwise the page shows
		// just the back button, and the price, count and no-ads fields stay null.
		if (Unibiller.Initialised) {
			// The coin doubler product supplies this row's title, description and price.
			PurchasableItem item = Unibiller.GetPurchasableItemById(GameConfig.kIAPCoinDoubler);
			string priceString;
			
			FButton storeButton1 = new FButton("StoreButton1");
			AddChild(storeButton1);
			
			storeButton1.x = Futile.screen.halfWidth;
			// Rows are spaced by one step of button height plus 1% of screen height around the
			// screen center: row 1 sits at +2 steps, row 2 at +1, row 3 at 0, row 4 at -1 and row
			// 5 at -2.
			storeButton1.y = Futile.screen.halfHeight + (storeButton1.sprite.height +
				(Futile.screen.height * .01f)) * 2f;
			storeButton1.SignalRelease += HandleStoreButton1Clicked;
			
			FSprite storeButton1PowerupImage = new FSprite("DoubleCheese");
			storeButton1.AddChild(storeButton1PowerupImage);

			// Starting from the button's center, this sets x to -width/2 + iconWidth/2 + 2% of
			// screen width, so the icon's left edge sits 2% of screen width inside the button's
			// left edge.
			storeButton1PowerupImage.x -= storeButton1.sprite.width / 2f -
				storeButton1PowerupImage.width / 2f - Futile.screen.width * .02f;
			
			string title = GetProductTitle(item);
			FLabel storeButton1Title = new FLabel(GameConfig.kFontName, title);
			storeButton1.AddChild(storeButton1Title);
			
			storeButton1Title.alignment = FLabelAlignment.Left;
			// Title, description and count labels share one left-aligned column 30% of the button
			// width left of center; the title is raised 10% of the button height and the others
			// are lowered.
			storeButton1Title.x -= storeButton1.sprite.width * .3f;
			storeButton1Title.y = storeButton1.sprite.height * .1f;
			storeButton1Title.scale = .8f;
			
			FLabel storeButton1Description = new FLabel(GameConfig.kFontName,
				item.localizedDescription);
			storeButton1.AddChild(storeButton1Description);

			storeButton1Description.alignment = FLabelAlignment.Left;
			storeButton1Description.x -= storeButton1.sprite.width * .3f;
			storeButton1Description.y -= storeButton1.sprite.height * .1f;
			storeButton1Description.scale = .5f;

			// Shows "N/A" when the store gives no price; once the CoinDoubler flag is 1, "Active"
			// replaces any price.
			priceString = (String.IsNullOrEmpty(item.localizedPriceString)) ? "N/A" : item.localizedPriceString;
			if (PlayerPrefs.GetInt("CoinDoubler") == 1) {
				priceString = "Active";
			}
			_storeButton1Price = new FLabel(GameConfig.kFontName, priceString);
			storeButton1.AddChild(_storeButton1Price);
			
			// -width/2 + 0.865 * width puts the label 86.5% of the way across the button from its
			// left edge; the restart icon in row 5 uses the same slot.
			_storeButton1Price.x = (storeButton1.sprite.width / 2f * -1f) + (storeButton1.sprite.width * 0.865f);
			_storeButton1Price.scale = .8f;
			
			FButton storeButton2 = new FButton("StoreButton2");
			AddChild(storeButton2);
			
			storeButton2.x = Futile.screen.halfWidth;
			storeButton2.y = Futile.screen.halfHeight + storeButton2.sprite.height +
				Futile.screen.height * .01f;
			storeButton2.SignalRelease += HandleStoreButton2Clicked;
			
			FSprite storeButton2PowerupImage = new FSprite("PowerupAngry");
			storeButton2.AddChild(storeButton2PowerupImage);

			storeButton2PowerupImage.x -= storeButton2.sprite.width / 2f -
				storeButton2PowerupImage.width / 2f - Futile.screen.width * .02f;
			
			FLabel storeButton2Title = new FLabel(GameConfig.kFontName, "Angry Robber");
			storeButton2.AddChild(storeButton2Title);
			
			storeButton2Title.alignment = FLabelAlignment.Left;
			storeButton2Title.x -= storeButton2.sprite.width * .3f;
			storeButton2Title.y = storeButton2.sprite.height * .1f;
			storeButton2Title.scale = .8f;
			
			FLabel storeButton2Description = new FLabel(GameConfig.kFontName,
				"Kill any guard you touch!");
			storeButton2.AddChild(storeButton2Description);

			storeButton2Description.alignment = FLabelAlignment.Left;
			storeButton2Description.x -= storeButton2.sprite.width * .3f;
			storeButton2Description.y -= storeButton2.sprite.height * .115f;
			storeButton2Description.scale = .5f;
			
			_storeButton2Count = new FLabel(GameConfig.kFontName,
				String.Format("You have: {0}", PlayerPrefs.GetInt("AngryPowerups")));
			storeButton2.AddChild(_storeButton2Count);
			
			_storeButton2Count.alignment = FLabelAlignment.Left;
			_storeButton2Count.x -= storeButton2.sprite.width * .3f;
			_storeButton2Count.y -= storeButton2.sprite.height * .285f;
			_storeButton2Count.scale = .5f;
			
			FSprite cheese = new FSprite("StatCoin");
			storeButton2.AddChild(cheese);
			
			// Mirror of the icon placement: the coin icon's right edge sits 2% of screen width
			// inside the button's right edge.
			cheese.x = storeButton2.sprite.width / 2f - cheese.width / 2f - Futile.screen.width * .02f;
			
			// This "400" is display text only; the price actually charged is the cost of 400 in
			// each powerup click handler, so the two must change together.
			FLabel costLabel = new FLabel(GameConfig.kFontName, "400");
			storeButton2.AddChild(costLabel);
			
			costLabel.alignment = FLabelAlignment.Left;
			costLabel.x -= storeButton2.sprite.width * .3f;
			// The label is left-aligned, so this final x makes its text end 2% of screen width
			// left of the coin icon's center.
			costLabel.x = cheese.x - Futile.screen.width * .02f - costLabel.textRect.width;
			costLabel.scale = .8f;
			
			// Rows 3 and 4 reuse the "StoreButton2" background image.
			FButton storeButton3 = new FButton("StoreButton2");
			AddChild(storeButton3);
			
			storeButton3.x = Futile.screen.halfWidth;
			storeButton3.y = Futile.screen.halfHeight;
			storeButton3.SignalRelease += HandleStoreButton3Clicked;
			
			FSprite storeButton3PowerupImage = new FSprite("PowerupInvisible");
			storeButton3.AddChild(storeButton3PowerupImage);

			storeButton3PowerupImage.x -= storeButton3.sprite.width / 2f -
				storeButton3PowerupImage.width / 2f - Futile.screen.width * .02f;
			
			FLabel storeButton3Title = new FLabel(GameConfig.kFontName, "Invisible Robber");
			storeButton3.AddChild(storeButton3Title);
			
			storeButton3Title.alignment = FLabelAlignment.Left;
			storeButton3Title.x -= storeButton3.sprite.width * .3f;
			storeButton3Title.y = storeButton3.sprite.height * .1f;
			storeButton3Title.scale = .8f;
			
			FLabel storeButton3Description = new FLabel(GameConfig.kFontName,
				"Guards won't see you!");
			storeButton3.AddChild(storeButton3Description);

			storeButton3Description.alignment = FLabelAlignment.Left;
			storeButton3Description.x -= storeButton3.sprite.width * .3f;
			storeButton3Description.y -= storeButton3.sprite.height * .115f;
			storeButton3Description.scale = .5f;
			
			_storeButton3Count = new FLabel(GameConfig.kFontName,
				String.Format("You have: {0}", PlayerPrefs.GetInt("InvisiblePowerups")));
			storeButton3.AddChild(_storeButton3Count);
			
			_storeButton3Count.alignment = FLabelAlignment.Left;
			_storeButton3Count.x -= storeButton3.sprite.width * .3f;
			_storeButton3Count.y -= storeButton3.sprite.height * .285f;
			_storeButton3Count.scale = .5f;
			
			FSprite cheese1 = new FSprite("StatCoin");
			storeButton3.AddChild(cheese1);
			
			cheese1.x = storeButton3.sprite.width / 2f - cheese1.width / 2f - Futile.screen.width * .02f;
			
			FLabel costLabel1 = new FLabel(GameConfig.kFontName, "400");
			storeButton3.AddChild(costLabel1);
			
			costLabel1.alignment = FLabelAlignment.Left;
			costLabel1.x -= storeButton2.sprite.width * .3f;
			costLabel1.x = cheese1.x - Futile.screen.width * .02f - costLabel1.textRect.width;
			costLabel1.scale = .8f;
			
			FButton storeButton4 = new FButton("StoreButton2");
			AddChild(storeButton4);
			
			storeButton4.x = Futile.screen.halfWidth;
			storeButton4.y = Futile.screen.halfHeight - storeButton4.sprite.height -
				Futile.screen.height * .01f;
			storeButton4.SignalRelease += HandleStoreButton4Clicked;
			
			FSprite storeButton4PowerupImage = new FSprite("PowerupTiny");
			storeButton4.AddChild(storeButton4PowerupImage);

			storeButton4PowerupImage.x -= storeButton4.sprite.width / 2f -
				storeButton4PowerupImage.width / 2f - Futile.screen.width * .02f;
			
			FLabel storeButton4Title = new FLabel(GameConfig.kFontName, "Tiny Guards");
			storeButton4.AddChild(storeButton4Title);
			
			storeButton4Title.alignment = FLabelAlignment.Left;
			storeButton4Title.x -= storeButton4.sprite.width * .3f;
			storeButton4Title.y = storeButton4.sprite.height * .1f;
			storeButton4Title.scale = .8f;
			
			FLabel storeButton4Description = new FLabel(GameConfig.kFontName,
				"Smash guards like bugs!");
			storeButton4.AddChild(storeButton4Description);

			storeButton4Description.alignment = FLabelAlignment.Left;
			storeButton4Description.x -= storeButton4.sprite.width * .3f;
			storeButton4Description.y -= storeButton4.sprite.height * .115f;
			storeButton4Description.scale = .5f;
			
			_storeButton4Count = new FLabel(GameConfig.kFontName,
				String.Format("You have: {0}", PlayerPrefs.GetInt("ShrinkPowerups")));
			storeButton4.AddChild(_storeButton4Count);
			
			_storeButton4Count.alignment = FLabelAlignment.Left;
			_storeButton4Count.x -= storeButton4.sprite.width * .3f;
			_storeButton4Count.y -= storeButton4.sprite.height * .285f;
			_storeButton4Count.scale = .5f;
			
			FSprite cheese2 = new FSprite("StatCoin");
			storeButton4.AddChild(cheese2);
			
			cheese2.x = storeButton4.sprite.width / 2f - cheese2.width / 2f - Futile.screen.width * .02f;
			
			FLabel costLabel2 = new FLabel(GameConfig.kFontName, "400");
			storeButton4.AddChild(costLabel2);
			
			costLabel2.alignment = FLabelAlignment.Left;
			costLabel2.x -= storeButton2.sprite.width * .3f;
			costLabel2.x = cheese2.x - Futile.screen.width * .02f - costLabel2.textRect.width;
			costLabel2.scale = .8f;
			
			// Row 5 has no purchase price; its click asks Unibiller to restore past transactions.
			FButton storeButton5 = new FButton("StoreButton3");
			AddChild(storeButton5);
			
			storeButton5.x = Futile.screen.halfWidth;
			storeButton5.y = Futile.screen.halfHeight - (storeButton5.sprite.height +
				(Futile.screen.height * .01f)) * 2f;
			
			storeButton5.SignalRelease += HandleStoreButton5Clicked;
			
			FSprite storeButton5PowerupImage = new FSprite("DoubleCheese");
			storeButton5.AddChild(storeButton5PowerupImage);

			storeButton5PowerupImage.x -= storeButton5.sprite.width / 2f -
				storeButton5PowerupImage.width / 2f - Futile.screen.width * .02f;
			
			FLabel storeButton5Title = new FLabel(GameConfig.kFontName, "Restore Purchase");
			storeButton5.AddChild(storeButton5Title);
			
			storeButton5Title.alignment = FLabelAlignment.Left;
			storeButton5Title.x -= storeButton5.sprite.width * .3f;
			storeButton5Title.y = storeButton5.sprite.height * .1f;
			storeButton5Title.scale = .8f;
			
			FLabel storeButton5Description = new FLabel(GameConfig.kFontName,
				"Restores past purchases");
			storeButton5.AddChild(storeButton5Description);

			storeButton5Description.alignment = FLabelAlignment.Left;
			storeButton5Description.x -= storeButton5.sprite.width * .3f;
			storeButton5Description.y -= storeButton5.sprite.height * .1f;
			storeButton5Description.scale = .5f;
			
			FSprite restartIcon = new FSprite("RestartButton");
			storeButton5.AddChild(restartIcon);
			
			restartIcon.x = (storeButton5.sprite.width / 2f * -1f) +
				(storeButton5.sprite.width * 0.865f);
			
			FButton getCoinButton = new FButton("GetCoinButton");
			AddChild(getCoinButton);
			
			// Puts the coin store button at the right edge with the same 1% margin, level with the
			// back button.
			getCoinButton.x = Futile.screen.width - getCoinButton.sprite.width / 2f -
				Futile.screen.halfWidth * .02f;
			getCoinButton.y = backButton.y;
			
			getCoinButton.SignalRelease += HandleBuyMoreCheeseButton;
			
			// The no-ads button is only created while the NoAds flag is not 1, and sits one
			// coin-button width plus a margin left of the coin store button.
			if (PlayerPrefs.GetInt("NoAds") != 1) {
				_noAdsButton = new FButton("NoAdsButton");
				AddChild(_noAdsButton);
				_noAdsButton.x = getCoinButton.x - getCoinButton.sprite.width -
					Futile.screen.halfWidth * .02f;
				_noAdsButton.y = backButton.y;
				
				_noAdsButton.SignalRelease += HandleNoAdsButtonClick;
			}
		}
	}
	
	/// <summary>
	/// Re-checks the flag so no purchase starts once NoAds is recorded.
	/// </summary>
	public void HandleNoAdsButtonClick(FButton button) {
		if (PlayerPrefs.GetInt("NoAds") != 1) {
			Unibiller.initiatePurchase(GameConfig.kIAPNoAds);
		}
	}
	
	/// <summary>
	/// Subscribed in OnEnter and removed when leaving the page; restores need no extra handling on
	/// this page.
	/// </summary>
	void HandleonTransactionsRestored (bool obj)
	{
	}
	
	/// <summary>
	/// Once the doubler is recorded as bought, clicking its row does nothing.
	/// </summary>
	private void HandleStoreButton1Clicked(FButton button) {
		if (PlayerPrefs.GetInt("CoinDoubler") != 1) {
			Unibiller.initiatePurchase(GameConfig.kIAPCoinDoubler);
		}
	}
	
	/// <summary>
	/// Works out the shortfall against the 400 cost, e.g. 150 coins gives "You need 250 more", and
	/// offers the coin pack at its localized price. The "1200" in the text matches the amount
	/// HandleonPurchaseComplete credits for that pack.
	/// </summary>
	private void PromptBuyMoreCheese() {
		PurchasableItem buyCheese = Unibiller.GetPurchasableItemById(GameConfig.kIAPCoin1);
		int currentNumCheese = PlayerPrefs.GetInt("Coins");
		int cost = 400;
		int neededCheese = cost - currentNumCheese;
		string buyMore = string.Format("You need {0} more {2} to complete your purchase.\nBuy 1200 {2} for {1}?", neededCheese, buyCheese.localizedPriceString, GameConfig.kGameCurrency);
		_dialog = new Dialog(string.Format("Not enough {0}!", GameConfig.kGameCurrency2), buyMore, "Buy", "Cancel");
		this.AddChild(_dialog);
		
		_dialog.onYesButtonClick += HandleBuyMoreCheeseButtonClick;
		_dialog.onNoButtonClick += HandleCancelBuyMoreCheeseButtonClick;
	}
	
	/// <summary>
	/// Cancel only closes the dialog; no purchase is started.
	/// </summary>
	private void HandleCancelBuyMoreCheeseButtonClick() {
		this.RemoveChild(_dialog);
		_dialog = null;
	}
	
	/// <summary>
	/// The dialog closes before the purchase starts, and the result arrives later through
	/// onPurchaseComplete.
	/// </summary>
	private void HandleBuyMoreCheeseButtonClick() {
		this.RemoveChild(_dialog);
		_dialog = null;
		
		Unibiller.initiatePurchase(GameConfig.kIAPCoin1);
		
	}
	
	private FLabel _storeButton2Count;
	
	private FLabel _storeButton3Count;
	
	private FLabel _storeButton4Count;
	
	/// <summary>
	/// 0 means no pending powerup, 1 angry, 2 invisible, 3 tiny; it is set when a powerup click
	/// lacks coins and is read after a coin pack is bought.
	/// </summary>
	private int _selectedPowerup;
	
	/// <summary>
	/// With enough coins, takes 400 and adds one powerup, e.g. 500 coins and 2 angry powerups
	/// become 100 coins and 3. Otherwise it records the choice and opens the buy-more dialog. The
	/// button argument is unused, so HandleonPurchaseComplete can pass null.
	/// </summary>
	private void HandleStoreButton2Clicked(FButton button) {
		int currentNumCheese = PlayerPrefs.GetInt("Coins");
		int cost = 400;
		if (currentNumCheese >= cost) {
			currentNumCheese -= cost;
			PlayerPrefs.SetInt("Coins", currentNumCheese);
			
			int newNum = PlayerPrefs.GetInt("AngryPowerups") + 1;
			PlayerPrefs.SetInt("AngryPowerups", newNum);
			// Saves both the coin and the count writes at once, before the label and stats are
			// refreshed.
			PlayerPrefs.Save();
			_storeButton2Count.text = String.Format("You have: {0}", newNum);
			Main.instance.UpdateStats();
		} else {
			_selectedPowerup = 1;
			PromptBuyMoreCheese();
		}
	}
	
	/// <summary>
	/// Same flow as the angry powerup, using the InvisiblePowerups key and pending choice 2.
	/// </summary>
	private void HandleStoreButton3Clicked(FButton button) {
		int currentNumCheese = PlayerPrefs.GetInt("Coins");
		int cost = 400;
		if (currentNumCheese >= cost) {
			currentNumCheese -= cost;
			PlayerPrefs.SetInt("Coins", currentNumCheese);
			
			int newNum = PlayerPrefs.GetInt("InvisiblePowerups") + 1;
			PlayerPrefs.SetInt("InvisiblePowerups", newNum);
			PlayerPrefs.Save();
			_storeButton3Count.text = String.Format("You have: {0}", newNum);
			Main.instance.UpdateStats();
		} else {
			_selectedPowerup = 2;
			PromptBuyMoreCheese();
		}
	}
	
	/// <summary>
	/// Same flow as the angry powerup, using the ShrinkPowerups key and pending choice 3.
	/// </summary>
	private void HandleStoreButton4Clicked(FButton button) {
		int currentNumCheese = PlayerPrefs.GetInt("Coins");
		int cost = 400;
		if (currentNumCheese >= cost) {
			currentNumCheese -= cost;
			PlayerPrefs.SetInt("Coins", currentNumCheese);
			
			int newNum = PlayerPrefs.GetInt("ShrinkPowerups") + 1;
			PlayerPrefs.SetInt("ShrinkPowerups", newNum);
			PlayerPrefs.Save();
			_storeButton4Count.text = String.Format("You have: {0}", newNum);
			Main.instance.UpdateStats();
		} else {
			_selectedPowerup = 3;
			PromptBuyMoreCheese();
		}
	}
	
	private void HandleStoreButton5Clicked(FButton button) {
		Unibiller.restoreTransactions();
	}
	
	/// <summary>
	/// Unsubscribes from purchase events before leaving, so a page no longer shown does not react
	/// to purchases; OnEnter subscribes again when the page is entered.
	/// </summary>
	private void HandleBuyMoreCheeseButton(FButton button) {
		Unibiller.onPurchaseComplete -= this.HandleonPurchaseComplete;
		Unibiller.onTransactionsRestored -= this.HandleonTransactionsRestored;
		Main.instance.GoToPage(PageType.CoinStorePage, null, null);
	}
	
	/// <summary>
	/// Removes the same subscriptions as the coin store button before popping back to the previous
	/// page.
	/// </summary>
	private void HandleBackButtonSignalRelease (FButton button)
	{
		Unibiller.onPurchaseComplete -= this.HandleonPurchaseComplete;
		Unibiller.onTransactionsRestored -= this.HandleonTransactionsRestored;
		Main.instance.PopPage();
	}
	
	protected void HandleResize(bool wasOrientationChange) {}
	
	protected void HandleUpdate() {
		
	}
	
	/// <summary>
	/// Acts on the bought product's Id. For the coin pack, e.g. 150 coins become 1350 and are
	/// saved; if a powerup was pending, its click handler then runs again and takes 400, leaving
	/// 950.
	/// </summary>
	private void HandleonPurchaseComplete (PurchasableItem obj)
	{
		int currentNumCheese = PlayerPrefs.GetInt("Coins");
		if (obj.Id == GameConfig.kIAPCoinDoubler) {
			PlayerPrefs.SetInt("CoinDoubler", 1);
			PlayerPrefs.Save();
			
			_storeButton1Price.text = "Active";
		} else if (obj.Id == GameConfig.kIAPCoin1) {
			currentNumCheese += 1200;
			PlayerPrefs.SetInt("Coins", currentNumCheese);
			PlayerPrefs.Save();
			Main.instance.UpdateStats();
			
			if (_selectedPowerup > 0) {
				switch (_selectedPowerup) {
				case 1:
					this.HandleStoreButton2Clicked(null);
					break;
				case 2:
					this.HandleStoreButton3Clicked(null);
					break;
				case 3:
					this.HandleStoreButton4Clicked(null);
					break;
				}
			}
		} else if (obj.Id == GameConfig.kIAPNoAds) {
			// With the flag set, the no-ads click handler no longer starts a purchase, and the
			// button is hidden if it exists.
			PlayerPrefs.SetInt("NoAds", 1);
			PlayerPrefs.Save();
			
			if (_noAdsButton != null) {
				_noAdsButton.isVisible = false;
			}
			
			Main.instance.UpdateStats();
		}
	}
	
	/// <summary>
	/// Subscribes both purchase handlers each time the page is entered; the two buttons that leave
	/// the page remove them.
	/// </summary>
	public override void OnEnter ()
	{
		Unibiller.onPurchaseComplete += this.HandleonPurchaseComplete;
		Unibiller.onTransactionsRestored += this.HandleonTransactionsRestored;
	}
}
