using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many loot containers the player has picked up on the current encounter map.
/// </summary>
public class TreasureWidgetUI : MonoBehaviour
{
	[SerializeField]
	private Text m_countText;

	public void Update()
	{
		PersistManager.EncounterMap map = PersistManager.Instance().GetPlayerData().m_pEncounterMap;
		m_countText.text = (map != null ? map.m_lootCollected.Count : 0).ToString();
	}
}
