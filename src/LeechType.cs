/// <summary>
/// What a leech restores.
/// </summary>
public enum LeechType
{
	Health,
	Shield,
}
