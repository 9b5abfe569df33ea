public partial class PersistManager
{
	/// <summary>A stack of snacks the player holds.</summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class Resource
	{
		/// <summary>The snack prefab, as "TID:n".</summary>
		public string m_sPrefabID;
		public int m_nQuantity;

		public Resource(string a_sPrefabID, int a_nQuantity)
		{
			m_sPrefabID = a_sPrefabID;
			m_nQuantity = a_nQuantity;
		}
	}

	/// <summary>Unhatched eggs of one kind that the player holds.</summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class Egg
	{
		/// <summary>The egg prefab, as "TID:n".</summary>
		public string m_sPrefabID;
		public int m_nQuantity;

		public Egg(string a_sPrefabID, int a_nQuantity)
		{
			m_sPrefabID = a_sPrefabID;
			m_nQuantity = a_nQuantity;
		}
	}

	/// <summary>Quest items of one kind that the player holds.</summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class QuestItem
	{
		/// <summary>The quest item prefab, as "TID:n".</summary>
		public string m_prefabID;
		public int m_nQuantity;

		public QuestItem(string a_prefabID, int a_nQuantity)
		{
			m_prefabID = a_prefabID;
			m_nQuantity = a_nQuantity;
		}
	}

	/// <summary>Event data for a quest item the player gained.</summary>
	public class QuestItemData : EventData
	{
		public QuestItem m_QuestItem;
	}

	/// <summary>The saved state of one encounter map object; each kind of object derives its own.</summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class ItemSerializedData
	{
	}
}
