/// <summary>
/// The game's difficulty; the valid values index the difficulty tables of GlobalRules.
/// </summary>
public enum DifficultyLevel
{
	INVALID = -1,
	EASY,
	MEDIUM,
	HARD,
}
