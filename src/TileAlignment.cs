/// <summary>
/// The colour of a board tile; NoTier (0) stands for any colour.
/// </summary>
public enum TileAlignment
{
	NoTier = 0,
	RED,
	BLUE,
	GREEN,
	PURPLE,
}
