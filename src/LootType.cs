/// <summary>
/// The kind of a loot container.
/// </summary>
public enum LootType
{
	TREASURE,
	EGG
}
