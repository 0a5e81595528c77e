public static class GameConfig {

	// Orientation for the game screen
	public static bool kIsPortrait = true;

	// Name of the application
	public static string kAppName = "Big Heist";

	// Main game font
	public static string kFontName = "GrilledCheese";

	// Vertical cutoff for when the game board ends and dialogs start
	public static float kDialogHeight = 0.37f;

	// Total number of stars for all levels in the game
	public static int kTotalStars = 90;

	// Name of the game currency
	public static string kGameCurrency = "dollars";
	public static string kGameCurrency2 = "money";
	
	// Strings for the various locations in the game
	public static string kLocation1Name = "The Bank";
	public static string kLocation2Name = "The Mansion";

	// Chartboost app id and signature for the various app stores they support
	public static string kChartboostAppStoreAppId = "YOUR_CHARTBOOST_APPSTORE_APP_ID";
	public static string kChartboostAppStoreSignature = "YOUR_CHARTBOOST_APPSTORE_SIGNATURE";
	public static string kChartboostAmazonAppId = "YOUR_CHARTBOOST_AMAZON_APP_ID";
	public static string kChartboostAmazonSignature = "YOUR_CHARTBOOST_AMAZON_SIGNATURE";
	public static string kChartboostGooglePlayAppId = "YOUR_CHARTBOOST_GOOGLEPLAY_APP_ID";
	public static string kChartboostGooglePlaySignature = "YOUR_CHARTBOOST_GOOGLEPLAY_SIGNATURE";
	
	// Play game services client id
	public static string kPlayGameServicesClientId = "YOUR_PLAY_GAME_SERVICES_CLIENT_ID";

	// Vungle app IDs for Apple and Android
	public static string kVungleAndroidAppId = "YOUR_VUNGLE_ANDROID_APP_ID";
	public static string kVungleIOSAppId = "YOUR_VUNGLE_IOS_APP_ID";
	
	// Twitter consumer key and secret
	public static string kTwitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
	public static string kTwitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";

	// Web player width and height
	public static float kWebPlayerWidth = 740;
	public static float kWebPlayerHeight = 800;

	// In-app purchase identifiers
	public static string kIAPNoAds = "com.weltania.bigheist.noads";
	public static string kIAPCoinDoubler = "com.weltania.bigheist.coindoubler";
	public static string kIAPCoin1 = "com.weltania.bigheist.coin1";
	public static string kIAPCoin2 = "com.weltania.bigheist.coin2";
	public static string kIAPCoin3 = "com.weltania.bigheist.coin3";
	public static string kIAPCoin4 = "com.weltania.bigheist.coin4";
}
