using System.Collections.Generic;

public partial class PersistManager
{
	/// <summary>
	/// The state of the encounter map in progress, kept between its battles.
	/// </summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public partial class EncounterMap
	{
		public int m_nEncounterMapID;
		/// <summary>The star map zone the map was launched from.</summary>
		public int m_nZoneID;
		public bool m_mapCompleteRewardsGiven;
		/// <summary>The loot containers picked up on the map, each as "TID:n".</summary>
		public List<string> m_lootCollected = new List<string>();
		/// <summary>The board boosts picked up on the map, each as "TID:n".</summary>
		public List<string> m_boostsCollected = new List<string>();
		public WarPlansSpawnData m_warPlansSpawnData = new WarPlansSpawnData();
		/// <summary>Each party slot's companion state, by Companion.ActiveSlot; the party holds two.</summary>
		public CompanionHealthInfo[] m_CompanionHealthInfo = { new CompanionHealthInfo(), new CompanionHealthInfo() };
	}

	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class CompanionHealthInfo
	{
		/// <summary>Whether the slot's state was stored; until then the companion starts fresh.</summary>
		public bool m_initialized;
		public float m_health;
		public float m_shield;
		public int m_actionPoints;
		public int m_nQueuedXP;
	}

	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class WarPlansSpawnData
	{
		public bool m_chanceToSpawnWarPlans;
		public bool m_warPlansSpawned;
		public bool m_warPlansCollected;
	}
}
