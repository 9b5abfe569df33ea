/*
 * Checks whether the player holds at least m_amount war plan references, inverted by m_NOT.
 * Without player data it returns false.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class HasWarPlansCondition : PopupCondition
{
	[SerializeField]
	private int m_amount = 0;

	public override bool IsSatisfied()
	{
		var persist = PersistManager.Instance();
		if (persist == null || persist.GetPlayerData() == null)
		{
			return false;
		}
		return m_NOT ^ persist.GetPlayerData().WarPlanRefs.Count >= m_amount;
	}
}
