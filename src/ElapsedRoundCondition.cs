/*
 * Counts the player turn endings that TurnManager reports and is satisfied once the count reaches
 * m_numberOfRounds, inverted by m_NOT. Start subscribes and Cleanup unsubscribes. If no
 * TurnManager exists at Start, the count never advances.
 */
using System;
using UnityEngine;
using UI;
using EncounterMap;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class ElapsedRoundCondition : PopupCondition
{
	[SerializeField]
	private int m_numberOfRounds;
	
	private int m_roundsElapsed = 0;

	public override void Start(GameObject a_parent)
	{
		if (TurnManager.sm_Instance != null)
		{
			TurnManager.sm_Instance.OnPlayerTurnOverCB += PlayerTurnOver;
		}
	}

	public override bool IsSatisfied()
	{
		return m_NOT ^ (m_roundsElapsed >= m_numberOfRounds);	
	}

    private void PlayerTurnOver(int a_encounterID)
    {
      ++m_roundsElapsed;
    }

	public override void Cleanup()
	{
		if (TurnManager.sm_Instance != null)
		{
			TurnManager.sm_Instance.OnPlayerTurnOverCB -= PlayerTurnOver;
		}
	}
}
