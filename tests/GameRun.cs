using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game is a set of singletons: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game for a test: its own PlayerPrefs file, a fresh billing stand-in, and what
/// the game prints kept in Output. Restart starts the game again on the same PlayerPrefs file.
/// </summary>
public class GameRun
{
	public Driver driver;
	public StringWriter output = new StringWriter();
	public string prefsPath;

	public GameRun(string prefsPath = null)
	{
		this.prefsPath = prefsPath ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		Restart();
	}

	public void Restart()
	{
		Console.SetOut(output);
		PlayerPrefs.filePath = prefsPath;
		Unibiller.Reset();
		driver = new Driver();
		driver.Wait(1.5f);
	}

	public string Output { get { return output.ToString(); } }

	/// <summary>Opens a level of location 1 through Main, as the level page does.</summary>
	public void OpenLevel(int level)
	{
		Main.instance.GoToPage(PageType.GamePage, 1, level);
		driver.Wait(0.1f);
	}

	/// <summary>A swipe on the game board (away from the buttons) by dx, dy points.</summary>
	public void Swipe(float dx, float dy)
	{
		driver.Swipe(160f, 300f, 160f + dx, 300f + dy);
	}

	public List<string> Look() { return driver.Look(); }

	public bool Shows(string line) { return Look().Any(l => l.StartsWith(line)); }

	public int Count(string line) { return Look().Count(l => l.StartsWith(line)); }

	/// <summary>Where the n-th visible line starting with this text stands.</summary>
	public Vector2 Where(string prefix, int index = 0)
	{
		string found = Look().Where(l => l.StartsWith(prefix)).ElementAt(index);
		string[] words = found.Split(' ');
		return new Vector2(float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
	}

	/// <summary>Taps the n-th visible button with this element, then lets half a second pass.</summary>
	public void Tap(string element, int index = 0)
	{
		Vector2 at = Where("button " + element + " ", index);
		driver.Tap(at.x, at.y);
		driver.Wait(0.5f);
	}
}
