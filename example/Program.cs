using System;
using System.Globalization;

/// <summary>
/// Starts the game and reads commands from standard input, one a line, until the input ends or
/// the game quits: tap X Y, swipe X1 Y1 X2 Y2, wait SECONDS, back, pause, look.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Driver driver = new Driver();
		string line;
		while (!driver.hasQuit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			float[] numbers = new float[words.Length - 1];
			bool numeric = true;
			for (int i = 1; i < words.Length; i++)
				numeric &= float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]);
			string command = words[0] + "/" + (numeric ? numbers.Length : -1);
			switch (command)
			{
				case "tap/2":
					driver.Tap(numbers[0], numbers[1]);
					break;
				case "swipe/4":
					driver.Swipe(numbers[0], numbers[1], numbers[2], numbers[3]);
					break;
				case "wait/1":
					driver.Wait(numbers[0]);
					break;
				case "back/0":
					driver.Back();
					break;
				case "pause/0":
					driver.Pause();
					break;
				case "look/0":
					foreach (string description in driver.Look())
						Console.WriteLine(description);
					break;
				default:
					Console.WriteLine("Commands: tap X Y | swipe X1 Y1 X2 Y2 | wait SECONDS | back | pause | look");
					break;
			}
		}
		if (driver.hasQuit)
			Console.WriteLine("The game has quit.");
	}
}
