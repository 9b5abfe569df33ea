using System.Collections.Generic;
using Platform.Logging;
using UnityEngine;

/// <summary>
/// The research (salvage) screen: a row for each research, and buying a row's next upgrade with
/// paw coins.
/// </summary>
public class ResearchUI : MonoBehaviour
{
	[SerializeField] private ResearchEntry m_entryPrefab;
	[SerializeField] private Transform m_entryParent;

	private void Start()
	{
		SalvageSettings settings = GlobalRules.Instance().m_salvageSettings;
		foreach (SalvageSettings.SalvageInfo info in new List<SalvageSettings.SalvageInfo> { settings.FuryBotInfo, settings.CombatXPInfo, settings.GemBoostInfo, settings.StardustBoostInfo, settings.SecondChanceInfo })
		{
			ResearchEntry entry = (ResearchEntry)Instantiate(m_entryPrefab);
			entry.transform.SetParent(m_entryParent, false);
			entry.Init(this, info);
		}
	}

	/// <summary>
	/// Buys the next upgrade of the row's research when the player has the paw coins for it.
	/// </summary>
	public void ClickedUpgrade(ResearchEntry a_entry)
	{
		SalvageSettings settings = GlobalRules.Instance().m_salvageSettings;
		SalvageSettings.SalvageInfo info = a_entry.SalvageInfo;
		int index = settings.GetUpgradePlayerIndex(info.Id);
		if (index + 1 >= info.UpgradeInfo.Count)
		{
			return;
		}
		Accounting.PurchaseInfo purchase = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Purchase, a_templateId: info.Id);
		purchase.gameDetails = "Research Upgrade";
		if (!Wallet.Instance().PawCoins.Subtract(info.UpgradeInfo[index + 1].UpgradeCost, purchase))
		{
			Logger.LogStatus("ResearchUI", "Not enough paw coins for research " + info.Id);
			return;
		}
		settings.UpgradePlayerIndex(info.Id);
		a_entry.PurchasedUpgrade();
	}
}
