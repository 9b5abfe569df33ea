using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The names a hatched companion may get, on a prefab loaded by template ID.
/// </summary>
public class NameList : MonoBehaviour
{
	public List<LocalizationText> m_names = new List<LocalizationText>();

	/// <summary>One of the names, picked at random; null when the list is empty.</summary>
	public LocalizationText PickRandomName()
	{
		return m_names.Count == 0 ? null : m_names[Random.Range(0, m_names.Count)];
	}
}
