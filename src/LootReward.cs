using Accounting;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reward card of a loot window. CARD_TYPE says what a card shows; UserData holds the reward
/// (CurrencyData, or a PersistManager Companion, Resource, Egg or QuestItem) once it is known, and
/// RewardResult the result that gave it.
/// </summary>
public abstract class LootReward : MonoBehaviour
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

	private CARD_TYPE m_cardType = CARD_TYPE.NONE;

	public object UserData { get; set; }

	/// <summary>The result that gave the reward, when a result did, and how many it gave.</summary>
	public IRewardResult RewardResult { get; private set; }
	public int Quantity { get; private set; }

	/// <summary>The revealed card, once CreateCard made it.</summary>
	public GameObject Card { get; private set; }

	/// <summary>How a card shows the reward; None while there is no reward to show.</summary>
	public CardUtils.CardUsageType CardType
	{
		get { return UserData == null ? CardUtils.CardUsageType.None : CardUtils.CardUsageType.Reveal; }
	}

	public CARD_TYPE LootCardType
	{
		get { return m_cardType; }
	}

	public void Init(CARD_TYPE a_cardType)
	{
		m_cardType = a_cardType;
	}

	public void SetRewardResult(IRewardResult a_result, int a_quantity)
	{
		RewardResult = a_result;
		Quantity = a_quantity;
	}

	/// <summary>Gives the player the reward, for a_ledgerReason.</summary>
	public abstract void RollLoot(Ledger.Reason a_ledgerReason, string a_transRefNum = null, int a_generatingTID = 0);

	/// <summary>Rolls the reward unless it is known, then makes the card that reveals it, if there is one.</summary>
	public void CreateCard(Ledger.Reason a_ledgerReason, string a_transRefNum = null, int a_generatingTID = 0)
	{
		if (UserData == null)
		{
			RollLoot(a_ledgerReason, a_transRefNum, a_generatingTID);
		}
		if (CardType == CardUtils.CardUsageType.None)
		{
			return;
		}
		if (Card == null)
		{
			Card = Object.Instantiate(AssetCacher.Instance().CacheAsset(GlobalRules.COMMON_REVEAL_CARD_TID));
		}
		FillCard();
	}

	/// <summary>Shows the reward's icon and amount on the card.</summary>
	protected void FillCard()
	{
		if (Card == null)
		{
			return;
		}
		CurrencyData currency = UserData as CurrencyData;
		GameObjectTools.GetComponentInChildren<Image>(Card).sprite = GetCardIcon();
		GameObjectTools.GetComponentInChildren<Text>(Card).text = "x" + (currency != null ? currency.Amount : Quantity);
	}

	protected virtual Sprite GetCardIcon()
	{
		CurrencyData currency = UserData as CurrencyData;
		if (currency != null)
		{
			return currency.Icon;
		}
		return RewardResult == null ? null : RewardResult.GetIcon();
	}
}
