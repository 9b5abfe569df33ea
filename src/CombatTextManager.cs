using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts shown over the battle, such as chain bonus labels, so that those still up are cleared
/// when the battle ends.
/// </summary>
public class CombatTextManager
{
	private List<GameObject> m_texts = new List<GameObject>();

	public void Register(GameObject a_text)
	{
		m_texts.RemoveAll(a_old => a_old == null);
		m_texts.Add(a_text);
	}

	public void Clear()
	{
		foreach (GameObject text in m_texts)
		{
			if (text != null)
			{
				Object.Destroy(text);
			}
		}
		m_texts.Clear();
	}
}
