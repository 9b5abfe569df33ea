using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The salvage research settings that GlobalRules holds: each research's upgrades, of which the
/// player owns the ones up to their upgrade index (0, the first, is owned from the start).
/// </summary>
[Serializable]
public class SalvageSettings
{
	[Serializable]
	public class Upgrade
	{
		[SerializeField] private float m_upgradeModifier = 1.0f;
		[SerializeField] private int m_upgradeCost;

		public float UpgradeModifier
		{
			get { return m_upgradeModifier; }
		}

		public int UpgradeCost
		{
			get { return m_upgradeCost; }
		}
	}

	[Serializable]
	public class SalvageInfo
	{
		[SerializeField] private int m_id;
		[SerializeField] private Sprite m_icon;
		[SerializeField] private LocalizationText m_title;
		[SerializeField] private LocalizationText m_description;
		[SerializeField] private bool m_showUpgrade;
		[SerializeField] private List<Upgrade> m_upgradeInfo = new List<Upgrade>();

		public int Id { get { return m_id; } }
		public Sprite Icon { get { return m_icon; } }
		public LocalizationText Title { get { return m_title; } }
		public LocalizationText Description { get { return m_description; } }
		public bool ShowUpgrade { get { return m_showUpgrade; } }
		public List<Upgrade> UpgradeInfo { get { return m_upgradeInfo; } }
	}

	[SerializeField] private SalvageInfo m_furyBot = new SalvageInfo();
	[SerializeField] private SalvageInfo m_combatXP = new SalvageInfo();
	[SerializeField] private SalvageInfo m_gemBoost = new SalvageInfo();
	[SerializeField] private SalvageInfo m_stardustBoost = new SalvageInfo();
	[SerializeField] private SalvageInfo m_secondChance = new SalvageInfo();

	public SalvageInfo FuryBotInfo { get { return m_furyBot; } }
	public SalvageInfo CombatXPInfo { get { return m_combatXP; } }
	public SalvageInfo GemBoostInfo { get { return m_gemBoost; } }
	public SalvageInfo StardustBoostInfo { get { return m_stardustBoost; } }
	public SalvageInfo SecondChanceInfo { get { return m_secondChance; } }

	public int GetUpgradePlayerIndex(int a_id)
	{
		return PersistManager.Instance().GetPlayerData().GetSalvageUpgradeIndex(a_id);
	}

	/// <summary>Gives the player the next upgrade of the research a_id, when there is one.</summary>
	public void UpgradePlayerIndex(int a_id)
	{
		SalvageInfo info = GetInfo(a_id);
		int index = GetUpgradePlayerIndex(a_id);
		if (info != null && index + 1 < info.UpgradeInfo.Count)
		{
			PersistManager.Instance().GetPlayerData().SetSalvageUpgradeIndex(a_id, index + 1);
			PersistManager.Instance().SavePlayerData();
		}
	}

	public Upgrade GetPlayerGemBoostUpgrade()
	{
		return GetPlayerUpgrade(m_gemBoost);
	}

	public Upgrade GetPlayerStardustBoostUpgrade()
	{
		return GetPlayerUpgrade(m_stardustBoost);
	}

	/// <summary>The upgrade the player owns of a_info; one that changes nothing when it has none.</summary>
	private Upgrade GetPlayerUpgrade(SalvageInfo a_info)
	{
		int index = GetUpgradePlayerIndex(a_info.Id);
		return index < a_info.UpgradeInfo.Count ? a_info.UpgradeInfo[index] : new Upgrade();
	}

	private SalvageInfo GetInfo(int a_id)
	{
		SalvageInfo[] infos = { m_furyBot, m_combatXP, m_gemBoost, m_stardustBoost, m_secondChance };
		return Array.Find(infos, a_info => a_info.Id == a_id);
	}
}
