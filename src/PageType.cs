/// <summary>
/// Names eight kinds of page, from the main page to the coin store.
/// </summary>
public enum PageType
{
	MainPage,
	LocationPage,
	LevelPage,
	GamePage,
	InfoPage,
	StorePage,
	CharacterPage,
	CoinStorePage
}
