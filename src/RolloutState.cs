/// <summary>
/// Where a roll-out button dock stands.
/// </summary>
public enum RolloutState
{
	ROLLED_IN,
	ROLLED_OUT,
	DISABLED,
	FORCED_ROLL_OUT,
}
