/// <summary>
/// Names the two ways a gate can lie: horizontal and vertical.
/// </summary>
public enum GateType
{
	GateTypeHorizontal,
	GateTypeVertical
}
