/// <summary>
/// Names three power-up kinds, whose int values are 0, 1 and 2.
/// </summary>
public enum PowerupType
{
	PowerupTypeAngry,
	PowerupTypeInvisble,
	PowerupTypeTiny
}
