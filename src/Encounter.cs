using System;
using UnityEngine;

/// <summary>
/// One battle of an encounter map, on the prefab a mob carries: its waves of enemies, each enemy
/// with the battleground spawn point it appears on. The instance in battle also keeps which targets
/// and spawn points the enemies' chosen abilities have claimed.
/// </summary>
public class Encounter : MonoBehaviour
{
	[Serializable]
	public class Spawn
	{
		[TemplateIDField(typeof(GameObject), "Mob", "Enemy prefab.")]
		public int m_mobTID;
		public string m_sSpawnPointID;
		/// <summary>
		/// The enemy that stands for the encounter, as on the map.
		/// </summary>
		public bool m_bPrimaryTarget;

		/// <summary>
		/// The Character on the enemy's prefab, or null.
		/// </summary>
		public Character GetMob()
		{
			GameObject prefab = m_mobTID != 0 ? AssetCacher.Instance().CacheAsset(m_mobTID) : null;
			return prefab != null ? prefab.GetComponent<Character>() : null;
		}
	}

	[Serializable]
	public class Wave
	{
		public Spawn[] m_Enemies = new Spawn[0];
	}

	public Wave[] m_Waves = new Wave[0];

	private TargetManager m_targetManager = new TargetManager();
	private SpawnEnemyManager m_spawnEnemyManager = new SpawnEnemyManager();

	public TargetManager TargetManager
	{
		get { return m_targetManager; }
	}

	public SpawnEnemyManager SpawnEnemyManager
	{
		get { return m_spawnEnemyManager; }
	}

	/// <summary>
	/// The enemy marked as primary target, else the first enemy of the first wave; null if none.
	/// </summary>
	public Spawn GetPrimaryTarget()
	{
		foreach (Wave wave in m_Waves)
		{
			Spawn primary = Array.Find(wave.m_Enemies, a_spawn => a_spawn.m_bPrimaryTarget);
			if (primary != null)
			{
				return primary;
			}
		}
		return m_Waves.Length > 0 && m_Waves[0].m_Enemies.Length > 0 ? m_Waves[0].m_Enemies[0] : null;
	}
}
