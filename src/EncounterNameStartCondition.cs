/*
 * Compares the current encounter's name, with any trailing "(Clone)" stripped, against
 * m_encounterName, inverted by m_NOT. With no encounter, m_NOT alone decides the result.
 * TurnManager.sm_Instance must exist whenever this is checked.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class EncounterNameStartCondition : PopupCondition
{
	public string m_encounterName = string.Empty;

	private static string CLONE_TEXT = "(Clone)";

	public override bool IsSatisfied()
	{
		bool isSatisified = false;
		if (TurnManager.sm_Instance.GetEncounter() == null)
		{
			return m_NOT ^ isSatisified;
		}

		string mapName = TurnManager.sm_Instance.GetEncounter().name;
		if (mapName.EndsWith(CLONE_TEXT))
		{
			mapName = mapName.Substring(0, mapName.LastIndexOf(CLONE_TEXT));
		}
		isSatisified = m_encounterName.Equals(mapName);

		return m_NOT ^ isSatisified;
	}
}
