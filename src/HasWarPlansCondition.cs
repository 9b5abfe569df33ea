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
		return m_NOT ^ PersistManager.Instance().GetPlayerData().WarPlanRefs.Count >= m_amount;
	}
}
