using System;
using System.Collections.Generic;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// Loot on the map. When the player steps on it, the loot containers it was handed go to the
	/// map run's collected loot (as "TID:n"), and it is gone.
	/// </summary>
	public class LootObject : ObjectBehavior
	{
		[Serializable]
		[PropertyFlags(PropertyFlags.PF_SAVE)]
		public class LootObjectSpawnData : GenericSpawnData
		{
		}

		private List<GameObject> m_loot = new List<GameObject>();

		public override void OnSpawn(Map a_map, LevelInfo a_levelInfo, Tiles.Tile a_spawnPoint, GenericSpawnData a_spawnData)
		{
			base.OnSpawn(a_map, a_levelInfo, a_spawnPoint, a_spawnData);
			if (a_spawnData != null && a_spawnData.GameObjectParameters != null)
			{
				m_loot = GetLoot(a_spawnData.GameObjectParameters);
			}
		}

		protected virtual List<GameObject> GetLoot(List<GameObject> a_containers)
		{
			return a_containers;
		}

		public override void OnInteract(ObjectBehavior a_object)
		{
			PersistManager.EncounterMap mapRun = PersistManager.Instance().GetPlayerData().m_pEncounterMap;
			if (!(a_object is Player) || m_removed || mapRun == null)
			{
				return;
			}
			foreach (GameObject container in m_loot)
			{
				TemplateID templateID = container.GetComponent<TemplateID>();
				if (templateID != null)
				{
					mapRun.m_lootCollected.Add(templateID.GetTIDWithPrefix());
				}
			}
			EventManager.NotifyEventAll(Events.EVENT_ON_TREASURE_COLLECTED);
			m_parentMap.QueueObjectForRemoval(this, false, true, true);
		}
	}
}
