/*
 * Reports whether any companion in the loaded player data has reached at least m_level, inverted
 * by m_NOT. If the persistence manager, its loaded state or the player data is missing, it returns
 * false whatever m_NOT holds.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AnyCompanionLevelCondition : PopupCondition
{
	[SerializeField]
	private int m_level = 0;

	public override bool IsSatisfied()
	{
		if (PersistManager.Instance() == null)
		{
			return false;
		}

		if (!PersistManager.Instance().IsLoaded)
		{
			return false;
		}

		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		if (playerData == null)
		{
			return false;
		}

		var companions = playerData.Companions;
		// A missing or empty companion list counts as no companion at the level, so only m_NOT
		// decides the result.
		if (companions == null || companions.Count == 0)
		{
			return m_NOT;
		}
		
		bool hasAnyCompanionAtLevel = false;
		for (int i = 0; i < companions.Count && !hasAnyCompanionAtLevel; i++)
		{
		    int currentLevel = companions[i].CurrentLevel;
		    
			if (currentLevel >= m_level)
			{
				hasAnyCompanionAtLevel = true;
			}
		}

		return m_NOT ^ hasAnyCompanionAtLevel;
	}
}
