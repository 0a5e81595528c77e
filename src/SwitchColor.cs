/// <summary>
/// Same order as GateColor: switches and gates are matched by their int values.
/// </summary>
public enum SwitchColor
{
	SwitchColorRed,
	SwitchColorGreen,
	SwitchColorBlue
}
