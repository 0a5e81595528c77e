using System.Text;

public static class WTUtils
{
	/// <summary>
	/// Breaks the text at word boundaries so that no line is longer than lineLength, unless one
	/// word alone is. Line breaks already in the text are kept.
	/// </summary>
	public static string WordWrap(string text, int lineLength)
	{
		StringBuilder result = new StringBuilder();
		foreach (string paragraph in text.Split('\n'))
		{
			if (result.Length > 0)
				result.Append('\n');
			int lineStart = result.Length;
			foreach (string word in paragraph.Split(' '))
			{
				if (result.Length > lineStart && result.Length - lineStart + 1 + word.Length > lineLength)
				{
					result.Append('\n');
					lineStart = result.Length;
				}
				else if (result.Length > lineStart)
				{
					result.Append(' ');
				}
				result.Append(word);
			}
		}
		return result.ToString();
	}
}
