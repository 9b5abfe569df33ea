using System;
using System.Collections.Generic;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// Loot that holds one of the containers it was handed, picked at random.
	/// </summary>
	public class LootObjectList : LootObject
	{
		[Serializable]
		[PropertyFlags(PropertyFlags.PF_SAVE)]
		public class LootObjectListSpawnData : GenericSpawnData
		{
		}

		protected override List<GameObject> GetLoot(List<GameObject> a_containers)
		{
			List<GameObject> loot = new List<GameObject>();
			if (a_containers.Count > 0)
			{
				loot.Add(a_containers[m_parentLevelInfo.RNG.Next(a_containers.Count)]);
			}
			return loot;
		}
	}
}
