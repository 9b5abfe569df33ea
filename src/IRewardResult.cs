using UnityEngine;

/// <summary>
/// A result that grants a reward the game can show (loot windows, quests, the loot wheel) and log.
/// </summary>
public interface IRewardResult
{
	Sprite GetIcon();
	int GetQuantity();
	string GetName();
	string GetDesc();
	RarityTier GetRarity();
	string GetAnalyticsName();
	string GetLoggingName();
	/// <summary>The data that describes the reward in a loot window (currency, companion, item, ...).</summary>
	object GetLootData(int a_generatingTid);
	LootReward.CARD_TYPE GetCardType();
}
