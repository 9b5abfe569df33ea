/*
 * Becomes true once TurnManager reports a won encounter whose name equals the configured one, and
 * stays true; IsSatisfied inverts it by m_NOT. Start subscribes to OnEncounterEndWon and Cleanup
 * unsubscribes.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class EncounterNameEndCondition : PopupCondition
{
	[SerializeField]
	private string m_encounterName = string.Empty;

	private static string CLONE_TEXT = "(Clone)";

	private bool m_encounterMatch;

	public override void Start(GameObject a_parent)
	{
		if (TurnManager.sm_Instance != null)
		{
			TurnManager.sm_Instance.OnEncounterEndWon += OnEncounterEndWon;
		}

		// Reported names are compared in their "(Clone)" form, so the suffix is appended here. The
		// check keeps an already suffixed name from getting it twice.
		if (!m_encounterName.EndsWith(CLONE_TEXT))
		{
			m_encounterName = m_encounterName + CLONE_TEXT;
		}
	}

	public override bool IsSatisfied()
	{
		return m_NOT ^ m_encounterMatch;
	}

	public void OnEncounterEndWon(string a_encounterName, int a_encounterID, bool a_withCap, int a_wave)
	{
		if (a_encounterName == m_encounterName)
		{
			m_encounterMatch = true;
		}
	}

	public override void Cleanup()
	{
		if (TurnManager.sm_Instance != null)
		{
			TurnManager.sm_Instance.OnEncounterEndWon -= OnEncounterEndWon;
		}
	}
}
