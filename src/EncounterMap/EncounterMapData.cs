using System;
using System.Collections.Generic;
using EncounterMap.ObjectBehaviors;
using UnityEngine;

namespace EncounterMap
{
	/// <summary>
	/// A map's defaults for its mobs, by the type of each mob's primary target.
	/// </summary>
	public class EncounterMapData : ScriptableObject
	{
		[Serializable]
		public class MobDefaults
		{
			public CharacterType m_type;
			public Mob.MobSpawnData m_spawnData = new Mob.MobSpawnData();
		}

		[SerializeField]
		private List<MobDefaults> m_mobDefaults = new List<MobDefaults>();

		public Mob.MobSpawnData GetMobSpawnData(CharacterType a_type)
		{
			MobDefaults defaults = m_mobDefaults.Find(a_defaults => a_defaults.m_type == a_type);
			return defaults != null ? defaults.m_spawnData : null;
		}
	}
}
