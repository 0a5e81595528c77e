/// <summary>
/// Names the two states of a gate: up and down.
/// </summary>
public enum GateState
{
	GateStateUp,
	GateStateDown
}
