// Plain stand-in for the Twitter plug-in (not the plug-in itself): login succeeds at once and a
// posted status is printed.
using System;

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;

	internal static void RaiseLoginSucceeded(string username)
	{
		if (loginSucceededEvent != null)
			loginSucceededEvent(username);
	}
}

public static class TwitterCombo
{
	static bool _loggedIn;

	public static bool isLoggedIn()
	{
		return _loggedIn;
	}

	public static void showLoginDialog()
	{
		_loggedIn = true;
		TwitterManager.RaiseLoginSucceeded("player");
	}

	public static void postStatusUpdate(string status)
	{
		Console.WriteLine("Tweet: " + status);
	}
}
