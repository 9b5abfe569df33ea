/*
 * Keeps an ordered list of encounter map prefab template IDs. It converts between list index and
 * ID and can strip repeated IDs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EncounterMapPrefabData : ScriptableObject 
{
	[System.Serializable]
	public class EncounterPrefabData
	{
		[SerializeField][TemplateIDField(typeof(GameObject), "Encounter Map Prefab ID", "Encounter Map Prefab ID")]
		public int m_encounterMapPrefabId;
	}	

	[SerializeField]
	public List<EncounterPrefabData> m_EncounterPrefabData = new List<EncounterPrefabData>();
	
	/// <summary>
	/// Any index at or past the end returns 0 instead of throwing.
	/// </summary>
	public int GetEncounterTemplateID(int a_index)
	{
		if(a_index < m_EncounterPrefabData.Count)
		{
			return m_EncounterPrefabData[a_index].m_encounterMapPrefabId;
		}

		return 0;
	}

	/// <summary>
	/// An ID that is not found also returns 0, which cannot be told apart from a match at index 0.
	/// </summary>
	public int GetIndexForPrefabID(int a_templateID)
	{
		int l_index = 0;
		for(int i = 0; i < m_EncounterPrefabData.Count && l_index == 0; i++ )
		{
			if(m_EncounterPrefabData[i].m_encounterMapPrefabId == a_templateID)
			{
				return i;
			}
		}

		return l_index;

	}

	/// <summary>
	/// Keeps the first occurrence of each ID. Decrementing inner after RemoveAt re-checks the
	/// element that moved into the gap; for example, [5,7,5,5] becomes [5,7].
	/// </summary>
	public void CheckFroDups()
	{
		for(int outer = 0; outer < m_EncounterPrefabData.Count; outer++ )
		{
			for(int inner = outer + 1; inner < m_EncounterPrefabData.Count; inner++)
			{
				if(m_EncounterPrefabData[inner].m_encounterMapPrefabId == m_EncounterPrefabData[outer].m_encounterMapPrefabId)
				{
					m_EncounterPrefabData.RemoveAt(inner);
					inner--;
				}
			}
		}
	}
	
}
