/// <summary>
/// The slot an ability option fills on a character.
/// </summary>
public enum AbilitySlot
{
	BASIC,
	ACTIVE,
	FURY,
}
