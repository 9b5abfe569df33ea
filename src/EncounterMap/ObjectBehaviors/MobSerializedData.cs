using System;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// A mob's saved state: the damage it took on the map, and the item it leaves when it dies.
	/// </summary>
	[Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class MobSerializedData : PersistManager.ItemSerializedData
	{
		[SerializeField]
		public float m_pendingShieldDamagePercent;
		[SerializeField]
		public float m_pendingHealthDamagePercent;
		[SerializeField]
		public int m_DeathItemUniqueId;
		[SerializeField]
		public bool m_DeathItemSpawned;
	}
}
