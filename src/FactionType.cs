/// <summary>
/// The side a character fights on.
/// </summary>
public enum FactionType
{
	INVALID = -1,
	PLAYER,
	ENEMY,
}
