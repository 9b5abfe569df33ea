using Accounting;
using EncounterMap.Objectives;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The star map's panel for a planet: its name, sector and fuel cost, and the launch button that
/// spends the fuel, starts the map run and loads the battle scene, where the map opens.
/// </summary>
public class LaunchUI : MonoBehaviour
{
	public StarMapUI m_pStarMapUI;
	public GameObject m_inputBlocker;

	[SerializeField]
	private Text m_nameText = null;
	[SerializeField]
	private Text m_sectorText = null;
	[SerializeField]
	private Text m_fuelCostText = null;

	private EncounterMapNode m_node;

	public bool IsHiding { get; private set; }

	/// <summary>The objective of the map shown; null for none.</summary>
	public Objective MapObjective
	{
		get
		{
			GameObject map = m_node != null ? AssetCacher.Instance().CacheAsset(m_node.m_iEncounterMap) : null;
			return map != null ? map.GetComponent<Objective>() : null;
		}
	}

	public void ShowUI(EncounterMapNode a_node)
	{
		m_node = a_node;
		SetText(m_nameText, a_node.m_EncounterMapName != null ? a_node.m_EncounterMapName.Text : string.Empty);
		SetText(m_sectorText, a_node.m_EncounterMapSector != null ? a_node.m_EncounterMapSector.Text : string.Empty);
		SetText(m_fuelCostText, a_node.m_nFuelCost.ToString());
		Show();
	}

	public void ShowUI(InvasionInstance a_invasion)
	{
		m_node = null;
		SetText(m_nameText, a_invasion.InvasionRef.m_invasionID.ToString());
		Show();
	}

	public void HideUI()
	{
		IsHiding = true;
		if (m_inputBlocker != null)
		{
			m_inputBlocker.SetActive(false);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Launches to the planet shown: without the fuel, the store opens on its items instead.
	/// </summary>
	public void OnLaunch()
	{
		if (m_node == null)
		{
			return;
		}
		Wallet wallet = Wallet.Instance();
		if (!wallet.IsReady || !wallet.Fuel.Subtract(m_node.m_nFuelCost, CatsCurrencyHelper.CreatePurchaseInfo(Ledger.Reason.Consume)))
		{
			HudController.instance.ShowStore(GlobalRules.STORE_CATEGORY_FUEL, true, null, true);
			return;
		}
		PersistManager.EncounterMap mapRun = new PersistManager.EncounterMap();
		mapRun.m_nEncounterMapID = m_node.m_iEncounterMap;
		EncounterMapZone zone = m_node.GetComponentInParent<EncounterMapZone>();
		mapRun.m_nZoneID = zone != null ? zone.m_nZoneID : 0;
		PersistManager.Instance().GetPlayerData().m_pEncounterMap = mapRun;
		PersistManager.Instance().SavePlayerData();
		LevelLoader.Instance.LoadLevel(GlobalRules.BATTLE, true, true);
	}

	private void Show()
	{
		IsHiding = false;
		gameObject.SetActive(true);
		if (m_inputBlocker != null)
		{
			m_inputBlocker.SetActive(true);
		}
	}

	private static void SetText(Text a_text, string a_value)
	{
		if (a_text != null)
		{
			a_text.text = a_value;
		}
	}
}
