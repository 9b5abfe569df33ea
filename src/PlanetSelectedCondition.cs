/*
 * Becomes true once the star map's OnLaunchUI event reports a name equal to m_planetNodeName, and
 * stays true; IsSatisfied inverts it by m_NOT. If no StarMapUI exists at Start, each check retries
 * the subscription until one does, and m_registered prevents subscribing twice.
 */
using System;
using UnityEngine;
using UI;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class PlanetSelectedCondition : PopupCondition
{
	public string m_planetNodeName = string.Empty;

	private bool m_planetSelected = false;

	private bool m_registered = false;

	public override void Start(GameObject a_parent)
	{
		if (StarMapUI.Instance != null)
		{
			StarMapUI.Instance.OnLaunchUI += OnPlanetSelected;
			m_registered = true;
		}
	}

	public override bool IsSatisfied()
	{
		if (!m_registered)
		{
			if (StarMapUI.Instance != null)
			{
				StarMapUI.Instance.OnLaunchUI += OnPlanetSelected;
				m_registered = true;
			}
		}

		return m_NOT ^ m_planetSelected;
	}

	private void OnPlanetSelected(string a_mapName)
	{
		if (m_planetNodeName == a_mapName)
		{
			m_planetSelected = true;
		}
	}

	public override void Cleanup()
	{
		if (StarMapUI.Instance != null)
		{
			StarMapUI.Instance.OnLaunchUI -= OnPlanetSelected;
		}
	}
}
