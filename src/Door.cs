/// <summary>
/// Door.
/// </summary>
public class Door {
	/// <summary>
	/// The type of the door.
	/// </summary>
	public int doorType;

	/// <summary>
	/// The x and y tile on the board.
	/// </summary>
	public int tileX;
	public int tileY;

	/// <summary>
	/// The linked door.
	/// </summary>
	public Door linkedDoor;

	/// <summary>
	/// The direction the door is pointing
	/// </summary>
	public int direction;

	/// <summary>
	/// Initializes a new instance of the <see cref="Door"/> class.
	/// </summary>
	public Door() {
		// A tile of -1 marks a door that has not been placed on the board.
		doorType = 0;
		// linkedDoor stays null until the board pairs this door with another.
		tileX = -1;
		tileY = -1;
		linkedDoor = null;
		direction = 0;
	}
}
