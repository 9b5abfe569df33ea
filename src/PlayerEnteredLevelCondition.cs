/*
 * Compares the current level's LevelNumber with m_level, inverted by m_NOT. When the turn manager,
 * map UI, map or level info is missing, hasEntered stays false and m_NOT alone decides the result.
 */
using System;
using UnityEngine;
using UI;
using EncounterMap;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class PlayerEnteredLevelCondition : PopupCondition
{
	[SerializeField]
	private int m_level;

	public override void Start(GameObject a_parent)
	{
	}

	public override bool IsSatisfied()
	{
		bool hasEntered = false;
		if (TurnManager.sm_Instance != null && TurnManager.sm_Instance.MapUI != null && TurnManager.sm_Instance.MapUI.Map != null)
		{
			Map map = TurnManager.sm_Instance.MapUI.Map;

			LevelInfo info = map.GetLevelInfo(map.CurrentLevel);
			if (info != null)
			{
				return m_NOT ^ (info.LevelNumber == m_level);
			}
		}

		return m_NOT ^ hasEntered;
	}

	public override void Cleanup()
	{
	}
}
