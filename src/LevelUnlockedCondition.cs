using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class LevelUnlockedCondition : PopupCondition
{
	public int m_encounterMapTemplateID = 0;

	public override bool IsSatisfied()
	{
		return m_NOT ^ PersistManager.Instance().GetPlayerData().HasCompletedEncounter(m_encounterMapTemplateID);
	}
}
