/// <summary>
/// The outcome of an attack roll.
/// </summary>
public enum AttackResult
{
	HIT,
	MISS,
	CRIT,
}
