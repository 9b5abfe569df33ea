/// <summary>
/// How big an enemy is, smallest first (the map compares sizes).
/// </summary>
public enum CharacterSize
{
	INVALID = -1,
	SMALL,
	MEDIUM,
	MINIBOSS,
	LARGE,
}
