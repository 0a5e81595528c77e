/// <summary>
/// Names a character's powerup state; None is -1, so the others count up from 0.
/// </summary>
public enum CharacterPowerupState
{
	CharacterPowerupStateNone = -1, 
	CharacterPowerupStateAngry, 
	CharacterPowerupStateInvisible, 
	CharacterPowerupStateTiny
}
