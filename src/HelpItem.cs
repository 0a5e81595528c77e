/// <summary>
/// Help item.
/// </summary>
public class HelpItem {
	/// <summary>
	/// The tile x.
	/// </summary>
	public int tileX;

	/// <summary>
	/// The tile y.
	/// </summary>
	public int tileY;

	/// <summary>
	/// The message.
	/// </summary>
	public string message;

	/// <summary>
	/// The image.
	/// </summary>
	public string image;

	/// <summary>
	/// If set to <c>true</c> hide prompt.
	/// </summary>
	public bool hidePrompt;
}
