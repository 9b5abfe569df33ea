/*
 * Checks whether the player data records the encounter with m_encounterMapTemplateID as completed,
 * inverted by m_NOT. Without player data it returns false.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class LevelUnlockedCondition : PopupCondition
{
	public int m_encounterMapTemplateID = 0;

	public override bool IsSatisfied()
	{
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		if (playerData == null)
		{
			return false;
		}
		return m_NOT ^ playerData.HasCompletedEncounter(m_encounterMapTemplateID);
	}
}
