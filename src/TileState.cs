/// <summary>
/// The look of a board tile, which TileBehavior turns into animator triggers on its next Update.
/// </summary>
public enum TileState
{
	NONE,
	NORMAL,
	DESTROYED,
	SELECTED,
	CHAIN1,
	DISABLED,
	TRANSFORM,
	ABILITY_TARGET,
}
