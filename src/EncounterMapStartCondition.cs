/*
 * Compares the current encounter map prefab's name, with any trailing "(Clone)" removed, against
 * m_encounterMapName, inverted by m_NOT. With no prefab set, m_NOT alone decides the result.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class EncounterMapStartCondition : PopupCondition
{
	public string m_encounterMapName = string.Empty;

	private static string CLONE_TEXT = "(Clone)";

	public override void Start(GameObject a_parent)
	{
	}

	public override bool IsSatisfied()
	{
		bool isSatisified = false;
		if (TurnManager.sm_Instance.EncounterMapPrefab == null)
		{
			return m_NOT ^ isSatisified;
		}

		string mapName = TurnManager.sm_Instance.EncounterMapPrefab.name;
		if (mapName.EndsWith(CLONE_TEXT))
		{
			// The EndsWith check makes the last "(Clone)" the suffix, so "Map(Clone)" is cut to
			// "Map".
			mapName = mapName.Substring(0, mapName.LastIndexOf(CLONE_TEXT));
		}
		isSatisified = m_encounterMapName.Equals(mapName);

		return m_NOT ^ isSatisified;
	}

	public override void Cleanup()
	{
	}
}
