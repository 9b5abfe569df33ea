/// <summary>
/// A character's class.
/// </summary>
public enum CharacterType
{
	INVALID = -1,
	ATTACKER,
	DEFENDER,
	HEALER,
	SUPPORT,
	BOSS,
}
