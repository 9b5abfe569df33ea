/// <summary>
/// A container of loot (chest, egg, treat platter) on a prefab; events carry it in LootContainerData.
/// </summary>
public class LootContainer : LootReward
{
}
