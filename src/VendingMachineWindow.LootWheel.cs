/*
 * Picks each wheel section's reward from one of the machine's loot tables and keeps the picks in
 * the machine's entry of GlobalRules.VendingData, so reopening the window shows the same rewards
 * until a spin. The window then builds the wheel and answers its callbacks with the cost, the gem
 * charge and the rewards. SetUserSpun marks the entry so that the next Start picks again.
 */
using System;
using Accounting;
using UnityEngine;

/// <summary>
/// The vending machine menu opens the loot wheel, whose sections hold a reward picked from each of
/// the machine's loot tables, and charges gems for each spin.
/// </summary>
public partial class VendingMachineWindow : LootWheelUI.LootWheelUICallbacks
{
	[SerializeField] private int m_machineIndex;
	[SerializeField] private LootWheelUI m_lootWheelPrefab;
	[SerializeField] private int[] m_lootTableTIDs = new int[LootWheelUI.NUM_SECTIONS];
	[SerializeField] private int m_spinCost;
	[SerializeField] private int m_transactionTID;

	/// <summary>
	/// Creates the machine's entry on first use; m_machineIndex must be within the VendingData
	/// array.
	/// </summary>
	private VendingMachineSoftPersistData Data
	{
		get
		{
			VendingMachineSoftPersistData[] all = GlobalRules.Instance().VendingData;
			if (all[m_machineIndex] == null)
			{
				all[m_machineIndex] = new VendingMachineSoftPersistData();
			}
			return all[m_machineIndex];
		}
	}

	private void Start()
	{
		// Picks rewards when there are none yet or after a spin; otherwise the earlier picks are
		// kept.
		if (Data.m_sectionRewards == null || Data.m_userSpun)
		{
			Data.m_sectionRewards = new Result[m_lootTableTIDs.Length];
			for (int i = 0; i < m_lootTableTIDs.Length; ++i)
			{
				LootTable table = GetLootTable(m_lootTableTIDs[i]);
				// A table that fails to load leaves its section's reward null.
				Data.m_sectionRewards[i] = table == null ? null : table.Loot.PickResult();
			}
			Data.m_userSpun = false;
		}
		((LootWheelUI)Instantiate(m_lootWheelPrefab, transform)).Init(this);
	}

	private static LootTable GetLootTable(int a_tid)
	{
		GameObject table = AssetCacher.Instance().CacheAsset(a_tid, 1, AssetCacher.FlushMethod.Remove);
		return table == null ? null : table.GetComponent<LootTable>();
	}

	public static bool HasCompanionInLootTables(int[] a_lootTableTIDs)
	{
		foreach (int tid in a_lootTableTIDs)
		{
			LootTable table = GetLootTable(tid);
			if (table != null && table.HasResult<AddCompanionResult>())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Charges a spin in gems; false, charging nothing, when the player has too few.</summary>
	public bool SubtractCurrency(ref string a_outTransRefNum, string a_ledgerGameDetail)
	{
		// A new reference is made for each charge and handed back even when the subtraction fails.
		a_outTransRefNum = Guid.NewGuid().ToString();
		PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo(Ledger.Reason.Purchase, CatsItemType.SpinWheel, 1, a_outTransRefNum, m_transactionTID);
		info.gameDetails = a_ledgerGameDetail;
		return Wallet.Instance().SpaceGems.Subtract(m_spinCost, info);
	}

	public int GetSpinCost()
	{
		return m_spinCost;
	}

	public Sprite GetSpinCostSprite()
	{
		return GlobalRules.Instance().m_HardCurrencyIcon;
	}

	public int[] GetLootTableTIDs()
	{
		return m_lootTableTIDs;
	}

	public void SetUserSpun()
	{
		Data.m_userSpun = true;
	}

	public int GetTransactionTID()
	{
		return m_transactionTID;
	}

	public Result[] GetSectionRewards()
	{
		return Data.m_sectionRewards;
	}
}
