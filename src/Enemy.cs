using UnityEngine;

/// <summary>
/// Enemy.
/// </summary>
public class Enemy : CharacterBase {

	/// <summary>
	/// Initializes a new instance of the <see cref="Enemy"/> class.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="state">State.</param>
	/// <param name="tileX">Tile x.</param>
	/// <param name="tileY">Tile y.</param>
	/// <param name="speed">Speed.</param>
	/// <param name="position">Position.</param>
	public Enemy(string name, CharacterState state, int tileX, int tileY, float speed, Vector2 position) : base(name, state, tileX, tileY, speed, position) {
	}
}
