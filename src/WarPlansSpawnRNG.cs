using Platform.Logging;
using Platform.Utility;
using UnityEngine;

/// <summary>
/// Spawns the war plans on primary target maps: the loot container that holds them, and whether
/// the current map's plans were collected.
/// </summary>
public class WarPlansSpawnRNG : MonoSingleton<WarPlansSpawnRNG>
{
	public const int WAR_PLANS_CONTAINER_TID = 1650387311;

	/// <summary>The war plans' loot container prefab; a_logMissing logs it when there is none.</summary>
	public LootContainer GetWarPlansLootContainer(bool a_logMissing)
	{
		GameObject prefab = AssetCacher.Instance().CacheAsset(WAR_PLANS_CONTAINER_TID, 1, AssetCacher.FlushMethod.Remove);
		LootContainer container = prefab == null ? null : prefab.GetComponent<LootContainer>();
		if (container == null && a_logMissing)
		{
			Logger.LogError("WarPlansSpawnRNG", "No war plans container TID:" + WAR_PLANS_CONTAINER_TID);
		}
		return container;
	}

	/// <summary>The current map's war plans are collected: they spawn no more there.</summary>
	public void WarPlansCollected()
	{
		PersistManager.EncounterMap map = PersistManager.Instance().GetPlayerData().m_pEncounterMap;
		if (map != null)
		{
			map.m_warPlansSpawnData.m_warPlansCollected = true;
		}
	}
}
