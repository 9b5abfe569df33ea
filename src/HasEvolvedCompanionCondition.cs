/*
 * Reports the player data's evolved flag, inverted by m_NOT. If the persistence manager, its
 * loaded state or the player data is missing, it returns false whatever m_NOT holds.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class HasEvolvedCompanionCondition : PopupCondition
{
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

		return m_NOT ^ playerData.m_hasEvolved;
	}
}
