using UnityEngine;

/// <summary>
/// A reward card of a loot window. CARD_TYPE says what a card shows.
/// </summary>
public class LootReward : MonoBehaviour
{
	public enum CARD_TYPE
	{
		NONE,
		CURRENCY,
		COMPANION,
		TREAT,
		QUEST,
		XP
	}
}
