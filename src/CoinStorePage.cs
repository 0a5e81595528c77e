/*
 * Builds a coin store page with a back button and, when Unibiller reports it is initialised, five
 * stacked product buttons: four coin packs and a coin doubler. Each button's title, description
 * and price come from the matching purchasable item. A button press starts a purchase, and the
 * completion callback credits coins or sets the doubler flag in PlayerPrefs. The completion
 * handler is subscribed in Start and removed in the back-button handler before the page is popped,
 * so the two must stay paired.
 */
using UnityEngine;
using System;

public class CoinStorePage : Page {

    /// <summary>
    /// Price label of the doubler button, kept as a field so the purchase callback can switch its
    /// text to "Active"; it is assigned only when Start builds the store buttons.
    /// </summary>
    private FLabel _storeButton5Price;

    /// <summary>
    /// Both callbacks are registered at construction, but their handlers are currently empty.
    /// </summary>
    public CoinStorePage () {
        ListenForUpdate (HandleUpdate);
        ListenForResize (HandleResize);
    }
    
	/// <summary>
	/// Keeps only the text before the first '(' and trims trailing spaces, e.g. "1200 Coins (My
	/// Game)" splits into "1200 Coins " and "My Game)" and returns "1200 Coins". A title with no
	/// '(' is returned unchanged. Because empty entries are removed, a title starting with '(' such
	/// as "(x)" yields "x)".
	/// </summary>
	private static string GetProductTitle(PurchasableItem item) {
		string itemname = item.localizedTitle;

		if (item.localizedTitle.Contains("(")) {
			string[] components = item.localizedTitle.Split(new char[] { '(' }, System.StringSplitOptions.RemoveEmptyEntries);
			
			if (components.Length > 0) {
				itemname = components[0].TrimEnd();
			}
		}
		
		return itemname;
	}

	public override void Start () {
        FButton button;

		//Store Back Button
        button = new FButton("BackButton");
		AddChild (button);
        // The button's centre is half its size in from the origin corner, plus a margin of 1% of
        // the screen width and height, so its edges clear the corner by that margin.
        button.x = button.sprite.width / 2.0f + Futile.screen.halfWidth * 0.02f;
        button.y = button.sprite.height / 2.0f + Futile.screen.halfHeight * 0.02f;
        button.SignalRelease += HandleBackButtonSignalRelease;

		// Store buttons and the purchase callback are set up only when billing is ready; otherwise
		// the page shows just the back button.
		if (Unibiller.Initialised) {
			Unibiller.onPurchaseComplete+=HandleonPurchaseComplete;

			//Button1
			var product1 = Unibiller.GetPurchasableItemById(GameConfig.kIAPCoin1);

			button = new FButton("StoreButton1");
			AddChild (button);
        	button.x = Futile.screen.halfWidth;
        	// The five buttons share one column at screen centre, spaced by the button height plus
        	// 1% of the screen height, at multiples +2, +1, 0, -1, -2 from mid-screen. With a
        	// 640-high screen and a 100-high button the step is 106.4, giving y values 532.8,
        	// 426.4, 320, 213.6 and 107.2.
        	button.y = Futile.screen.halfHeight + (button.sprite.height + Futile.screen.height * 0.01f) * 2.0f;
        	button.SignalRelease += HandleItem1ButtonPressed;
        
        	//Symbol
        	var buttonsymbol = new FSprite ("DoubleCheese");
        	button.AddChild (buttonsymbol);

        	// Coordinates here are relative to the button centre, so this puts the symbol's left
        	// edge 2% of the screen width inside the button's left edge. For a 400-wide button, a
        	// 60-wide symbol and an 800-wide screen, x = -200 + 30 + 16 = -154.
        	buttonsymbol.x = buttonsymbol.x - button.sprite.width / 2.0f + buttonsymbol.width / 2.0f + Futile.screen.width * 0.02f;

			//Title
			var buttontitle = new FLabel (GameConfig.kFontName, GetProductTitle(product1));
       		button.AddChild (buttontitle);
			buttontitle.alignment = FLabelAlignment.Left;
        	// Title and description are left-aligned from a point 30% of the button width left of
        	// centre, with the title 10% of the button height above centre and the description
        	// below it.
        	buttontitle.x = buttontitle.x - button.sprite.width * 0.3f;
        	buttontitle.y = button.sprite.height * 0.1f;
        	buttontitle.scale = 0.8f;

			//Description
			var buttondescription = new FLabel (GameConfig.kFontName, product1.localizedDescription);
        	button.AddChild (buttondescription);
        	buttondescription.alignment = FLabelAlignment.Left;
        	buttondescription.x = buttondescription.x - button.sprite.width * 0.3f;
        	buttondescription.y = buttondescription.y - button.sprite.height * 0.1f;
        	buttondescription.scale = 0.5f;

			//Price
			var buttonprice = new FLabel(GameConfig.kFontName, String.IsNullOrEmpty(product1.localizedPriceString) ? "N/A" : product1.localizedPriceString);
        	button.AddChild (buttonprice);
        	// Puts the price centre 36.5% of the button width right of the button centre (-0.5w +
        	// 0.865w), e.g. 146 for a 400-wide button.
        	buttonprice.x = button.sprite.width / 2.0f * (-1) + button.sprite.width * 0.865f;
        	buttonprice.scale = 0.8f;


			//Button2
			var product2 = Unibiller.GetPurchasableItemById(GameConfig.kIAPCoin2);
			
			button = new FButton("StoreButton1");
			AddChild (button);
        	button.x = Futile.screen.halfWidth;
        	button.y = Futile.screen.halfHeight + (button.sprite.height + Futile.screen.height * 0.01f) * 1.0f;
        	button.SignalRelease += HandleItem2ButtonPressed;
        
        	//Symbol
        	buttonsymbol = new FSprite ("DoubleCheese");
        	button.AddChild (buttonsymbol);
        	
        	buttonsymbol.x = buttonsymbol.x - button.sprite.width / 2.0f + buttonsymbol.width / 2.0f + Futile.screen.width * 0.02f;
        	
        	//Title
        	buttontitle = new FLabel (GameConfig.kFontName, GetProductTitle(product2));
        	button.AddChild (buttontitle);
        	buttontitle.alignment = FLabelAlignment.Left;
        	buttontitle.x = buttontitle.x - button.sprite.width * 0.3f;
        	buttontitle.y = button.sprite.height * 0.1f;
        	buttontitle.scale = 0.8f;
        	
        	//Description
        	buttondescription = new FLabel (GameConfig.kFontName, product2.localizedDescription);
        	button.AddChild (buttondescription);
        	buttondescription.alignment = FLabelAlignment.Left;
        	buttondescription.x = buttondescription.x - button.sprite.width * 0.3f;
        	// This button and the next two lower their descriptions by 11.5% of the button height,
        	// while the first and fifth use 10%.
        	buttondescription.y = buttondescription.y - button.sprite.height * 0.115f;
        	buttondescription.scale = 0.5f;
        	
        	//Price
        	buttonprice = new FLabel(GameConfig.kFontName, String.IsNullOrEmpty(product2.localizedPriceString) ? "N/A" : product2.localizedPriceString);
        	button.AddChild (buttonprice);
        	buttonprice.x = button.sprite.width / 2.0f * (-1) + button.sprite.width * 0.865f;
        	buttonprice.scale = 0.8f;


			//Button3
			var product3 = Unibiller.GetPurchasableItemById(GameConfig.kIAPCoin3);

			button = new FButton("StoreButton1");
			AddChild (button);
			button.x = Futile.screen.halfWidth;
        	button.y = Futile.screen.halfHeight;
        	button.SignalRelease += HandleItem3ButtonPressed;
        
        	//Symbol
        	buttonsymbol = new FSprite ("DoubleCheese");
        	button.AddChild (buttonsymbol);
        	
        	buttonsymbol.x = buttonsymbol.x - button.sprite.width / 2.0f + buttonsymbol.width / 2.0f + Futile.screen.width * 0.02f;
        	
        	//Title
        	buttontitle = new FLabel (GameConfig.kFontName, GetProductTitle(product3));
        	button.AddChild (buttontitle);
        	buttontitle.alignment = FLabelAlignment.Left;
        	buttontitle.x = buttontitle.x - button.sprite.width * 0.3f;
        	buttontitle.y = button.sprite.height * 0.1f;
        	buttontitle.scale = 0.8f;
        	
        	//Description
        	buttondescription = new FLabel (GameConfig.kFontName, product3.localizedDescription);
        	button.AddChild (buttondescription);
        	buttondescription.alignment = FLabelAlignment.Left;
        	buttondescription.x = buttondescription.x - button.sprite.width * 0.3f;
        	buttondescription.y = buttondescription.y - button.sprite.height * 0.115f;
        	buttondescription.scale = 0.5f;
        	
        	//Price
        	buttonprice = new FLabel(GameConfig.kFontName, String.IsNullOrEmpty(product3.localizedPriceString) ? "N/A" : product3.localizedPriceString);
        	button.AddChild (buttonprice);
        	buttonprice.x = button.sprite.width / 2.0f * (-1) + button.sprite.width * 0.865f;
        	buttonprice.scale = 0.8f;

			//Button4
			var product4 = Unibiller.GetPurchasableItemById(GameConfig.kIAPCoin4);
			
			button = new FButton("StoreButton1");
			AddChild (button);
			button.x = Futile.screen.halfWidth;
        	button.y = Futile.screen.halfHeight - (button.sprite.height + Futile.screen.height * 0.01f) * 1.0f;
        	button.SignalRelease += HandleItem4ButtonPressed;
        
        	//Symbol
        	buttonsymbol = new FSprite ("DoubleCheese");
        	button.AddChild (buttonsymbol);
        	
        	buttonsymbol.x = buttonsymbol.x - button.sprite.width / 2.0f + buttonsymbol.width / 2.0f + Futile.screen.width * 0.02f;
        	
        	//Title
        	buttontitle = new FLabel (GameConfig.kFontName, GetProductTitle(product4));
        	button.AddChild (buttontitle);
        	buttontitle.alignment = FLabelAlignment.Left;
        	buttontitle.x = buttontitle.x - button.sprite.width * 0.3f;
        	buttontitle.y = button.sprite.height * 0.1f;
        	buttontitle.scale = 0.8f;
        	
        	//Description
        	buttondescription = new FLabel (GameConfig.kFontName, product4.localizedDescription);
        	button.AddChild (buttondescription);
        	buttondescription.alignment = FLabelAlignment.Left;
        	buttondescription.x = buttondescription.x - button.sprite.width * 0.3f;
        	buttondescription.y = buttondescription.y - button.sprite.height * 0.115f;
        	buttondescription.scale = 0.5f;
        	
        	//Price
        	buttonprice = new FLabel(GameConfig.kFontName, String.IsNullOrEmpty(product4.localizedPriceString) ? "N/A" : product4.localizedPriceString);
        	button.AddChild (buttonprice);
        	buttonprice.x = button.sprite.width / 2.0f * (-1) + button.sprite.width * 0.865f;
        	buttonprice.scale = 0.8f;

			//Button5
			var product5 = Unibiller.GetPurchasableItemById(GameConfig.kIAPCoinDoubler);
			
			button = new FButton("StoreButton1");
			AddChild (button);
			button.x = Futile.screen.halfWidth;
        	button.y = Futile.screen.halfHeight - (button.sprite.height + Futile.screen.height * 0.01f) * 2.0f;
        	button.SignalRelease += HandleItem5ButtonPressed;
        
        	//Symbol
        	buttonsymbol = new FSprite ("DoubleCheese");
        	button.AddChild (buttonsymbol);
        	
        	buttonsymbol.x = buttonsymbol.x - button.sprite.width / 2.0f + buttonsymbol.width / 2.0f + Futile.screen.width * 0.02f;
        	
        	//Title
        	buttontitle = new FLabel (GameConfig.kFontName, GetProductTitle(product5));
        	button.AddChild (buttontitle);
        	buttontitle.alignment = FLabelAlignment.Left;
        	buttontitle.x = buttontitle.x - button.sprite.width * 0.3f;
        	buttontitle.y = button.sprite.height * 0.1f;
        	buttontitle.scale = 0.8f;
        	
        	//Description
        	buttondescription = new FLabel (GameConfig.kFontName, product5.localizedDescription);
        	button.AddChild (buttondescription);
        	buttondescription.alignment = FLabelAlignment.Left;
        	buttondescription.x = buttondescription.x - button.sprite.width * 0.3f;
        	buttondescription.y = buttondescription.y - button.sprite.height * 0.1f;
        	buttondescription.scale = 0.5f;
        	
        	//Price
			var buttonText = String.IsNullOrEmpty(product5.localizedPriceString) ? "N/A" : product5.localizedPriceString;
			// When the doubler is already owned, "Active" replaces the price so the button reads
			// as bought; HandleItem5ButtonPressed checks the same flag.
			if ( PlayerPrefs.GetInt( "CoinDoubler" ) == 1 ) {
				buttonText = "Active";
			}
			_storeButton5Price = new FLabel(GameConfig.kFontName, buttonText);
        	button.AddChild (_storeButton5Price);
        	_storeButton5Price.x = button.sprite.width / 2.0f * (-1) + button.sprite.width * 0.865f;
        	_storeButton5Price.scale = 0.8f;
		}
    }
	
	/// <summary>
	/// Reads the coin total once, then adds a fixed amount chosen by the product id: 1200, 4000,
	/// 12000 or 50000 coins. Each coin branch saves immediately and calls UpdateStats so the new
	/// total is shown. An id matching none of the branches changes nothing.
	/// </summary>
	private void HandleonPurchaseComplete( PurchasableItem obj ){
		var coins = PlayerPrefs.GetInt ("Coins");

		if (obj.Id == GameConfig.kIAPCoinDoubler) {
			// The doubler is recorded as the integer flag 1 under "CoinDoubler", the value that
			// Start and HandleItem5ButtonPressed test.
			PlayerPrefs.SetInt("CoinDoubler", 1);
			PlayerPrefs.Save ();

			_storeButton5Price.text = "Active";
		} else if (obj.Id == GameConfig.kIAPCoin1) {
			// Example: with 300 stored coins, buying the first pack stores 1500.
			coins += 1200;
			PlayerPrefs.SetInt("Coins", coins);
			PlayerPrefs.Save ();

			Main.instance.UpdateStats();
		} else if (obj.Id == GameConfig.kIAPCoin2) {
			coins += 4000;
			PlayerPrefs.SetInt("Coins", coins);
			PlayerPrefs.Save ();

			Main.instance.UpdateStats();
		} else if (obj.Id == GameConfig.kIAPCoin3) {
			coins += 12000;
			PlayerPrefs.SetInt("Coins", coins);
			PlayerPrefs.Save ();

			Main.instance.UpdateStats();
		} else if (obj.Id == GameConfig.kIAPCoin4) {
			coins += 50000;
			PlayerPrefs.SetInt("Coins", coins);
			PlayerPrefs.Save ();

			Main.instance.UpdateStats();
		}
	}
	
	private void HandleItem1ButtonPressed( FButton button ){
		Unibiller.initiatePurchase(GameConfig.kIAPCoin1);
	}
	
	private void HandleItem2ButtonPressed( FButton button ){
		Unibiller.initiatePurchase(GameConfig.kIAPCoin2);
	}
	
	private void HandleItem3ButtonPressed( FButton button ){
		Unibiller.initiatePurchase(GameConfig.kIAPCoin3);
	}
	
	private void HandleItem4ButtonPressed( FButton button ){
		Unibiller.initiatePurchase(GameConfig.kIAPCoin4);
	}
	
	private void HandleItem5ButtonPressed( FButton button ){
		// Does not start the doubler purchase again once the flag equals 1; any other stored
		// value, including an absent key read as 0, lets the purchase proceed.
		if (PlayerPrefs.GetInt ("CoinDoubler") != 1) {
			Unibiller.initiatePurchase (GameConfig.kIAPCoinDoubler);
		}
	}

	private void HandleBackButtonSignalRelease( FButton button ) {
		// Removing the handler before popping stops later purchase completions from reaching this
		// page. Removing a delegate that was never added, as when billing was not initialised, is
		// a no-op for a C# event.
		Unibiller.onPurchaseComplete-=HandleonPurchaseComplete;
		Main.instance.PopPage();
    }

    /// <summary>
    /// Registered in the constructor; currently does nothing on resize or orientation change.
    /// </summary>
    protected void HandleResize (bool wasOrientationChange) {
    }

    /// <summary>
    /// Registered in the constructor; currently does no per-frame work.
    /// </summary>
    protected void HandleUpdate () {
    }
}
