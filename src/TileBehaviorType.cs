/// <summary>
/// What a board tile does besides being matched: a frozen tile thaws after its turns, a bomb
/// explodes when its countdown ends and a runestone casts its ability each turn.
/// </summary>
public enum TileBehaviorType
{
	NORMAL,
	FROZEN,
	BOMB,
	RUNESTONE,
}
