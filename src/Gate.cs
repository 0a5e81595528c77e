/// <summary>
/// Gate.
/// </summary>
public class Gate : FContainer {

	/// <summary>
	/// Size of the sprite array. Index 0 holds the raised image and index 1 the lowered image.
	/// </summary>
	private static int GATE_STATES = 2;
	public GateColor color;
	public GateState state;
	public GateType type;
	private FSprite[] _sprites = new FSprite[GATE_STATES];
	/// <summary>
	/// The two tiles the gate sits between. Each has its own side value in _tileSide at the same
	/// index.
	/// </summary>
	private Tile[] _tiles = new Tile[2];
	private int[] _tileSide = new int[2];

	/// <summary>
	/// Initializes a new instance of the <see cref="Gate"/> class.
	/// </summary>
	/// <param name="color">Color of the gate.</param>
	/// <param name="type">Type of the gate.</param>
	public Gate(GateColor color, GateType type) {
		this.color = color;
		this.state = GateState.GateStateUp;
		this.type = type;

		string upSprite = string.Empty;
		string downSprite = string.Empty;

		// Colour and orientation pick the pair of sprite names. A colour not listed leaves both
		// names empty.
		switch(color) {
			case GateColor.GateColorRed:
				if (type == GateType.GateTypeHorizontal) {
					upSprite = "Common_19_GateRedHorizontalUp";
					downSprite = "Common_18_GateRedHorizontalDown";
				}
				else {
					upSprite = "Common_21_GateRedVerticalUp";
					downSprite = "Common_12_GateRedVerticalDown";
				}
				break;
			case GateColor.GateColorGreen:
				if (type == GateType.GateTypeHorizontal) {
					upSprite = "Common_15_GateGreenHorizontalUp";
					downSprite = "Common_14_GateGreenHorizontalDown";
				}
				else {
					upSprite = "Common_17_GateGreenVerticalUp";
					downSprite = "Common_16_GateGreenVerticalDown";
				}
				break;
			case GateColor.GateColorBlue:
				if (type == GateType.GateTypeHorizontal) {
					upSprite = "Common_11_GateBlueHorizontalUp";
					downSprite = "Common_10_GateBlueHorizontalDown";
				}
				else {
					upSprite = "Common_13_GateBlueVerticalUp";
					downSprite = "Common_20_GateBlueVerticalDown";
				}
				break;
		}

		_sprites[0] = new FSprite(upSprite);
		AddChild(_sprites[0]);
		_sprites[1] = new FSprite(downSprite);
		// Only the raised sprite shows at first, matching the initial GateStateUp.
		_sprites[1].isVisible = false;
		AddChild(_sprites[1]);
	}

	/// <summary>
	/// Lowers the gate.
	/// </summary>
	public void lowerGate() {
		// Lowering only goes from up to down. A second call finds the state already down and
		// changes nothing.
		if (state == GateState.GateStateUp) {
			_sprites[1].isVisible = true;
			_sprites[0].isVisible = false;
			state = GateState.GateStateDown;

			// Both tiles must have been set through setTile at index 0 and 1 before this runs,
			// because each tile is told which of its sides to lower.
			_tiles[0].lowerGate(_tileSide[0]);
			_tiles[1].lowerGate(_tileSide[1]);
		}
	}

	/// <summary>
	/// Sets the tile.
	/// </summary>
	/// <param name="tile">Tile.</param>
	/// <param name="index">Index.</param>
	/// <param name="direction">Direction.</param>
	public void setTile(Tile tile, int index, int direction) {
		// The index must be 0 or 1, the only slots in the two arrays.
		_tiles[index] = tile;
		_tileSide[index] = direction;
	}
}
