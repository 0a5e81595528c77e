/// <summary>
/// Same order as SwitchColor: switches and gates are matched by their int values.
/// </summary>
public enum GateColor
{
	GateColorRed,
	GateColorGreen,
	GateColorBlue
}
