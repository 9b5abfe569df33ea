/*
 * Loot reward whose content is already decided. Init stores the pre-rolled object as UserData
 * along with a flag, and RollLoot grants that object instead of rolling anything. A
 * PersistManager.Resource is added as a snack using its prefab ID and quantity, and a
 * PersistManager.Companion is added as a companion. Any other type, or a false flag, grants
 * nothing.
 */
using System;
using UnityEngine;

// Will already have the data rolled and need to give that instead
public class KnownLootReward : LootReward
{
	bool m_giveReward;

	#region Overridden methods
	public void Init(object a_data, CARD_TYPE a_cardType, bool a_giveReward)
	{
		// CARD_TYPE.NONE throws before any field is assigned, so a rejected Init leaves UserData
		// and the flag as they were.
		if (a_cardType == CARD_TYPE.NONE)
		{
			throw new Exception("Error in KnownLootReward.Init() Card type can not empty");
		}

		UserData = a_data;
		m_giveReward = a_giveReward;

		base.Init(a_cardType);
	}
	public override void RollLoot(Accounting.Ledger.Reason a_ledgerReason, string a_transRefNum, int a_generatingTID)
	{
		if (!m_giveReward)
			return;
		
		if (UserData is PersistManager.Resource)
		{
			PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
			if (playerData != null)
			{
				PersistManager.Resource snack = UserData as PersistManager.Resource;
				playerData.AddSnack(a_generatingTID, a_transRefNum, a_ledgerReason, CatsItemType.Unknown, EconomyEventTransactionType.Loot,  EconomyEventReason.OpenContainer, snack.m_sPrefabID, snack.m_nQuantity);
			}
		}
		else if (UserData is PersistManager.Companion)
		{
			PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
			if (playerData != null)
			{
				PersistManager.Companion companion = UserData as PersistManager.Companion;
				playerData.AddCompanion(EconomyEventTransactionType.Loot, EconomyEventReason.OpenContainer, companion);
			}
		}
	}

	#endregion Overridden methods

	#region Static Creator methods
	public static KnownLootReward CreateKnownLootReward()
	{
		GameObject go = new GameObject("KnownLootObject");
		return go.AddComponent<KnownLootReward>();
	}
	#endregion Static Creator methods
}
