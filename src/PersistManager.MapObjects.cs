using System.Collections.Generic;
using Newtonsoft.Json;

public partial class PersistManager
{
	public partial class PlayerData
	{
		/// <summary>How far the star map's intro has got.</summary>
		public StarMapInitState m_starMapInitState;
	}

	public partial class EncounterMap
	{
		/// <summary>The seed the map's levels are generated from; 0 until the map first starts.</summary>
		public int m_mapSeed;

		/// <summary>The saved state of the map's objects, by unique ID.</summary>
		[JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
		public Dictionary<int, ItemSerializedData> m_itemData = new Dictionary<int, ItemSerializedData>();

		public ItemSerializedData GetItemData(int a_uniqueID)
		{
			ItemSerializedData data;
			return m_itemData.TryGetValue(a_uniqueID, out data) ? data : null;
		}

		public void SetItemData(int a_uniqueID, ItemSerializedData a_data)
		{
			m_itemData[a_uniqueID] = a_data;
		}
	}
}
