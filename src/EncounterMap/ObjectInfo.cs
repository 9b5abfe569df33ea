using System;
using System.Collections.Generic;
using EncounterMap.ObjectBehaviors;
using UnityEngine;

namespace EncounterMap
{
	/// <summary>
	/// A kind of object a level spawns: its prefab, how many (minCount plus up to randomCount more,
	/// each skipped with m_spawnNothingChance percent), the spawn point ID it takes, the prefabs it
	/// is handed (a mob's encounters, a chest's loot) and its spawn settings.
	/// </summary>
	[Serializable]
	public class ObjectInfo
	{
		public int minCount = 1;
		public int randomCount;
		public string spawnID = string.Empty;
		public int m_spawnNothingChance;

		[TemplateIDField(typeof(GameObject), "Object", "Object")]
		public int m_objectTID;
		public List<int> m_gameObjectParameters = new List<int>();
		[SerializeField]
		private GenericSpawnData m_spawnData = null;

		public GenericSpawnData SpawnData
		{
			get { return m_spawnData; }
			set { m_spawnData = value; }
		}

		public GameObject GetObjectCache()
		{
			return AssetCacher.Instance().CacheAsset(m_objectTID, 1, AssetCacher.FlushMethod.Remove);
		}

		public List<GameObject> GetGameObjectParameterListAsGameObjects()
		{
			List<GameObject> prefabs = new List<GameObject>();
			foreach (int templateID in m_gameObjectParameters)
			{
				GameObject prefab = AssetCacher.Instance().CacheAsset(templateID, 1, AssetCacher.FlushMethod.Remove);
				if (prefab != null)
				{
					prefabs.Add(prefab);
				}
			}
			return prefabs;
		}
	}
}
