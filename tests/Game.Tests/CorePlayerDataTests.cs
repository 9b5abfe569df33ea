/*
 * Tests for player persistence and the wallet. Each test runs on a fresh engine scene from
 * SceneTest, with its own temporary persistent data folder. The round-trip test fills the live
 * player data, saves it, runs one frame and resets the engine, then compares the data loaded
 * afresh. The ready test checks that delegates registered before and after loading each run
 * exactly once. The wallet test checks that a spend it cannot afford changes neither the balance,
 * the ledger nor the change events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Accounting;
using UnityEngine;
using Xunit;

public class CorePlayerDataTests : SceneTest, IDisposable
{
	/// <summary>
	/// Captured by the field initializer, before the constructor changes the path, so Dispose can
	/// put back the folder the other tests use.
	/// </summary>
	private readonly string m_previousPath = Application.persistentDataPath;

	public CorePlayerDataTests()
	{
		// A new GUID per test gives an unused folder, so no save from an earlier run can be
		// loaded.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "CorePlayerDataTests-" + Guid.NewGuid());
	}

	public override void Dispose()
	{
		base.Dispose();
		// The test's own folder is deleted before the path is restored; in the other order the
		// delete would target the shared folder.
		Directory.Delete(Application.persistentDataPath, true);
		Application.persistentDataPath = m_previousPath;
	}

	[Fact]
	public void SavedPlayerDataLoadsBackEqual()
	{
		// GetPlayerData returns the live object that SavePlayerData writes, so the changes below
		// are made to it directly.
		PersistManager.PlayerData saved = PersistManager.Instance().GetPlayerData();
		PersistManager.Companion companion = new PersistManager.Companion("TID:42");
		companion.m_eRarity = RarityTier.RARE;
		companion.SetXP(120, 3);
		companion.SetActiveSlot(1);
		companion.m_Abilities.Add(new PersistManager.Ability(7, 2));
		saved.AddCompanion(EconomyEventTransactionType.Loot, EconomyEventReason.Unknown, companion);
		saved.AddEgg(EconomyEventTransactionType.Loot, EconomyEventReason.Unknown, "TID:9", 2);
		saved.MarkTutorialSeen(5);
		saved.m_nHardCurrency = 12.5m;
		saved.m_pEncounterMap = new PersistManager.EncounterMap { m_nEncounterMapID = 77 };
		saved.m_pEncounterMap.m_lootCollected.Add("TID:3");
		saved.m_pEncounterMap.m_CompanionHealthInfo[1].m_initialized = true;
		saved.m_pEncounterMap.m_CompanionHealthInfo[1].m_health = 40;
		// After the save one frame is run, and Engine.Reset then discards the singleton, so the
		// next Instance() has to load the data from the file.
		PersistManager.Instance().SavePlayerData(false);
		Frames(1);
		Engine.Reset();

		PersistManager.PlayerData loaded = PersistManager.Instance().GetPlayerData();
		// NotSame proves the values checked below come from a fresh load and not from the object
		// that was just saved.
		Assert.NotSame(saved, loaded);
		PersistManager.Companion back = Assert.Single(loaded.Companions);
		Assert.Equal(("TID:42", RarityTier.RARE, 120, 3, 1), (back.m_sPrefabID, back.m_eRarity, back.CurrentXP, back.CurrentLevel, back.ActiveSlot));
		Assert.Equal(2, Assert.Single(back.m_Abilities).m_nAbilityLevel);
		// Removing two eggs of that ID succeeding shows both the egg ID and its count came back
		// from the file.
		Assert.True(loaded.RemoveEgg(EconomyEventTransactionType.Delete, EconomyEventReason.OpenContainer, "TID:9", 2));
		Assert.True(loaded.TutorialSeen(5));
		Assert.Equal(12.5m, loaded.m_nHardCurrency);
		Assert.Equal(77, loaded.m_pEncounterMap.m_nEncounterMapID);
		Assert.Equal(new[] { "TID:3" }, loaded.m_pEncounterMap.m_lootCollected);
		Assert.True(loaded.m_pEncounterMap.m_CompanionHealthInfo[1].m_initialized);
		Assert.Equal(40, loaded.m_pEncounterMap.m_CompanionHealthInfo[1].m_health);
	}

	[Fact]
	public void ReadyDelegatesRunOnceTheDataIsLoaded()
	{
		GameObject owner = new GameObject("PersistManager");
		// Unity does not start components on an inactive object, so the first delegate is
		// registered before any loading can happen.
		owner.SetActive(false);
		PersistManager persist = owner.AddComponent<PersistManager>();
		int early = 0;
		int late = 0;
		persist.AddOnPersistReadyDelegate(() => ++early);
		Assert.False(persist.IsLoaded);

		owner.SetActive(true);
		Frames(2);
		// No frame runs after this call, yet late must be 1, so a delegate added once the data is
		// loaded is called straight away.
		persist.AddOnPersistReadyDelegate(() => ++late);

		Assert.True(persist.IsLoaded);
		Assert.Equal((1, 1), (early, late));
		// The component added here becomes the instance that PersistManager.Instance() returns.
		Assert.Same(persist, PersistManager.Instance());
	}

	[Fact]
	public void AWalletSpendThatCannotBeAffordedIsRefusedAndLeavesNoLedgerEntry()
	{
		Wallet wallet = Wallet.Instance();
		wallet.Initialize();
		CatsCurrency gems = wallet.SpaceGems;
		List<decimal> changes = new List<decimal>();
		Action<string, decimal> onChanged = (a_id, a_amount) => changes.Add(a_amount);
		// BalanceChanged is static, so the handler is removed in finally to keep it from outliving
		// the test.
		Currency.BalanceChanged += onChanged;
		try
		{
			// Adding 5 first makes sure the balance is at least 5, so the spend of 5 below can be
			// afforded.
			gems.Add(5, CatsCurrencyHelper.CreatePurchaseInfo(Ledger.Reason.Reward));
			decimal balance = gems.Balance;
			int entries = Exchange.Ledger.Entries.Count;
			PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo(Ledger.Reason.Purchase, CatsItemType.UpgradeSkill, 1);

			// Asks for one more than the whole balance (6 if the balance is 5); the refusal must
			// leave the balance, the ledger and the event list untouched.
			Assert.False(gems.Subtract((int)balance + 1, info));
			Assert.Equal(balance, gems.Balance);
			Assert.Equal(entries, Exchange.Ledger.Entries.Count);

			Assert.True(gems.Subtract(5, info));
			// The successful spend is written at index entries, the count taken before the refused
			// spend, with a negative amount and the balance after the spend.
			Ledger.Entry entry = Exchange.Ledger.Entries[entries];
			Assert.Equal((SpaceCatsCurrency.PremiumSpaceGems.m_str, -5m, balance - 5, Ledger.Reason.Purchase),
				(entry.m_sCurrencyID, entry.m_amount, entry.m_balance, entry.m_info.reason));
			// Only the add and this spend appear, so the refused spend raised no BalanceChanged
			// event.
			Assert.Equal(new[] { 5m, -5m }, changes);
		}
		finally
		{
			Currency.BalanceChanged -= onChanged;
		}
	}
}
