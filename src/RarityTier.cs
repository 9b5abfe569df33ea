/// <summary>
/// Rarity of a character, snack or reward, lowest first.
/// </summary>
public enum RarityTier
{
	INVALID = -1,
	COMMON,
	UNCOMMON,
	RARE,
	EPIC,
	LEGENDARY,
}
