/// <summary>
/// Names the two states of a switch: on, which is 0, and off.
/// </summary>
public enum SwitchState
{
	SwitchStateOn,
	SwitchStateOff
}
