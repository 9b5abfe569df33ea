using UnityEngine;

/// <summary>
/// A table of loot on a prefab, loaded by template ID.
/// </summary>
public class LootTable : MonoBehaviour
{
	/// <summary>
	/// What one roll of a loot table gave; events carry it in LootResultData.
	/// </summary>
	public class LootResult
	{
	}
}
