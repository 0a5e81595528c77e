/// <summary>
/// Coin.
/// </summary>
public class Coin : TileObject {

	/// <summary>
	/// Initializes a new instance of the <see cref="Coin"/> class.
	/// </summary>
	public Coin() {
		// Coins reuse a cheese sprite from the common atlas.
		FSprite sprite = new FSprite("Common_06_Cheese");
		AddChild(sprite);
	}
}
