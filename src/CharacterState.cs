public enum CharacterState
{
	/// <summary>
	/// None is -1, so the walking states take the direction indices 0 up, 1 right, 2 down, 3 left.
	/// </summary>
	CharacterStateNone = -1,
	CharacterStateWalkingUp,
	CharacterStateWalkingRight,
	CharacterStateWalkingDown,
	CharacterStateWalkingLeft,
	CharacterStateDying
}
