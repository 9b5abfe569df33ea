using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A planet on the star map: the encounter map it leads to and what launching there costs.
/// Tapping it opens the star map's launch panel for it.
/// </summary>
public class EncounterMapNode : MonoBehaviour, IPointerClickHandler
{
	[TemplateIDField(typeof(GameObject), "Encounter Map", "Encounter Map")]
	public int m_iEncounterMap;
	public int m_nFuelCost;
	public LocalizationText m_EncounterMapSector;
	public LocalizationText m_EncounterMapName;

	[SerializeField]
	private int m_beaconCost = 0;

	public int BeaconCost
	{
		get { return m_beaconCost; }
		set { m_beaconCost = value; }
	}

	public void OnPointerClick(PointerEventData a_eventData)
	{
		if (StarMapUI.Instance != null)
		{
			StarMapUI.Instance.OnOpenLaunchUI(this, false);
		}
	}
}
