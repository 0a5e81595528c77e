// Plain stand-ins for the Chartboost and Vungle ad plug-ins (not the plug-ins themselves): they
// print what they would show, and a Vungle advert ends at once.
using System;

public static class Chartboost
{
	public static void init(string googlePlayAppId, string googlePlaySignature, string appStoreAppId, string appStoreSignature, bool shouldRequestInterstitialsInFirstSession)
	{
	}

	public static void showInterstitial(string location)
	{
		Console.WriteLine("Ad: interstitial at " + location);
	}
}

public static class Vungle
{
	public static event Action onAdEndedEvent;

	public static void init(string androidAppId, string iosAppId)
	{
	}

	public static void displayAdvert(bool showCloseButtonOnIOS)
	{
		Console.WriteLine("Ad: video advert shown");
		if (onAdEndedEvent != null)
			onAdEndedEvent();
	}
}
