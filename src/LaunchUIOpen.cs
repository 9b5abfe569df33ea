/*
 * True while the star map has an instanced launch UI, inverted by m_NOT. When m_isInvasion is set,
 * that UI's map objective must also be an InvasionObjective. The flag is recomputed from scratch
 * on every call.
 */
using System;
using UnityEngine;
using UI;
using EncounterMap;
using EncounterMap.Objectives;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class LaunchUIOpen : PopupCondition
{
	[SerializeField]
	private bool m_isInvasion;

	private bool m_launchUIOpen = false;

	public override void Start(GameObject a_parent)
	{
	}

	public override bool IsSatisfied()
	{
		m_launchUIOpen = false;
		if (StarMapUI.Instance != null)
		{
			LaunchUI launchUI = StarMapUI.Instance.GetInstancedLaunchUI();
			m_launchUIOpen = launchUI != null;

			if (m_isInvasion && launchUI != null)
			{
				m_launchUIOpen &= launchUI.MapObjective is InvasionObjective;
			}
		}
		
		return m_NOT ^ m_launchUIOpen;
	}

	public override void Cleanup()
	{
	}
}
