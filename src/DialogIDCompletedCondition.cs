/*
 * Checks whether m_id is among the player's seen tutorials once persistence is loaded. Before then
 * isSatisified stays false, so m_NOT alone decides the result.
 */
using System;
using System.Linq;
using UnityEngine;
using LitJson;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class DialogIDCompletedCondition : PopupCondition
{
	public int m_id;

	public override bool IsSatisfied()
	{
		bool isSatisified = false;
		if (PersistManager.Instance().IsLoaded)
		{
			return m_NOT ^ PersistManager.Instance().GetPlayerData().m_tutorialsSeen.Contains(m_id);
		}

		return m_NOT ^ isSatisified;
	}
}
