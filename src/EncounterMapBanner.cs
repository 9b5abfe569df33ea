using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banner that names the encounter map being played.
/// </summary>
public class EncounterMapBanner : MonoBehaviour
{
	[SerializeField]
	private Text m_mapName;

	public void UpdateUI(EncounterMap.Map a_encounterMap)
	{
		m_mapName.text = a_encounterMap.name;
	}
}
