namespace EncounterMap.Tiles
{
	/// <summary>
	/// What a tile of a level is: nothing (no ground at all), ground to walk on, or a wall.
	/// </summary>
	public enum TileType
	{
		TT_EMPTY,
		TT_FLOOR,
		TT_SOLID
	}
}
