using System;
using Accounting;
using Platform.Logging;
using UI.Confirmation;
using UnityEngine;
using UnityEngine.EventSystems;
using Logger = Platform.Logging.Logger;

/// <summary>
/// A container of loot (chest, egg, treat platter) on a prefab; events carry it in LootContainerData.
/// A tap opens it; its loot is rolled from its loot table unless it was given some.
/// </summary>
public class LootContainer : LootReward, IPointerClickHandler
{
	public delegate void OnContainerOpen(LootContainer a_container, bool a_error);

	/// <summary>What the backpack says of the container.</summary>
	[Serializable]
	public class Description
	{
		public LocalizationText m_text;
	}

	/// <summary>Where the container is opened: the scene with the hero who opens it.</summary>
	protected class Location
	{
		public GameObject GetHeroObject()
		{
			HeroCharacter hero = FindObjectOfType<HeroCharacter>();
			return hero == null ? null : hero.gameObject;
		}
	}

	/// <summary>Told of each tap; a_error when the container has no loot to give.</summary>
	public OnContainerOpen m_clickCallback;
	public OnContainerOpen m_OpenCallback;

	[TemplateIDField(typeof(LootTable), "Loot table", "What the container gives.")]
	public int m_lootTableTID;
	/// <summary>The percent chance that the container gives nothing.</summary>
	public int m_nothingChance;
	public Sprite m_UIIcon;
	[SerializeField]
	private Description m_description = new Description();

	protected Location m_location = new Location();
	private bool m_opened;

	public Sprite GetUIIcon()
	{
		return m_UIIcon;
	}

	public Description GetDescription()
	{
		return m_description;
	}

	public void SetNothingChance(int a_nChance)
	{
		m_nothingChance = a_nChance;
	}

	public virtual LootType GetLootType()
	{
		return LootType.TREASURE;
	}

	public LootTable GetLootTable()
	{
		GameObject table = m_lootTableTID == 0 ? null : AssetCacher.Instance().CacheAsset(m_lootTableTID, 1, AssetCacher.FlushMethod.Remove);
		return table == null ? null : table.GetComponent<LootTable>();
	}

	/// <summary>The loot the container gave; null until it is rolled.</summary>
	public object GetLootData(int a_generatingTid)
	{
		return UserData;
	}

	/// <summary>The card the loot shows: once rolled its own, before that the one all the table's rewards share, else NONE.</summary>
	public CARD_TYPE DetermineCardType()
	{
		if (UserData != null)
		{
			return LootCardType;
		}
		LootTable table = GetLootTable();
		CARD_TYPE shared = CARD_TYPE.NONE;
		if (table != null)
		{
			foreach (object result in table.Loot.m_results)
			{
				IRewardResult reward = result as IRewardResult;
				if (reward == null || (shared != CARD_TYPE.NONE && reward.GetCardType() != shared))
				{
					return CARD_TYPE.NONE;
				}
				shared = reward.GetCardType();
			}
		}
		return shared;
	}

	/// <summary>Rolls the loot table once, granting what it gives; the loot then becomes UserData.</summary>
	public override void RollLoot(Ledger.Reason a_ledgerReason, string a_transRefNum = null, int a_generatingTID = 0)
	{
		LootTable table = GetLootTable();
		if (table == null)
		{
			Logger.LogError("LootContainer", name + " has no loot table.");
			return;
		}
		EventParticipant participant = new EventParticipant();
		participant.AddData(new RewardData());
		participant.AddData(new SpaceCatsAnalytics.AnalyticsParticipantData(a_generatingTID, a_transRefNum, a_ledgerReason, CatsItemType.Unknown,
			EconomyEventReason.OpenContainer, EconomyEventTransactionType.Loot, "TID:" + (int)GetComponent<TemplateID>()));
		LootTable.LootResult loot = table.RollLoot(m_nothingChance, participant);
		IRewardResult reward = loot == null ? null : loot.m_pResult as IRewardResult;
		if (reward != null)
		{
			UserData = reward.GetLootData(a_generatingTID);
			SetRewardResult(reward, loot.m_nQuanity);
			Init(reward.GetCardType());
		}
	}

	/// <summary>
	/// Hatches the egg the container gave, so that it gives the companion. False when the crew is
	/// full; the player is told so unless a_seenCrewFullError says they were already.
	/// </summary>
	public bool AutoHatchIfEgg(bool a_seenCrewFullError)
	{
		PersistManager.Egg egg = UserData as PersistManager.Egg;
		if (egg == null)
		{
			return true;
		}
		if (!PersistManager.Instance().GetPlayerData().HasRoomForMoreCompanions())
		{
			if (!a_seenCrewFullError && GlobalRules.Instance().m_ConfirmUI != null)
			{
				ConfirmationUI confirmUI = ((GameObject)Instantiate(GlobalRules.Instance().m_ConfirmUI.gameObject)).GetComponent<ConfirmationUI>();
				ConfirmationUI.ConfirmOptions options = new ConfirmationUI.ConfirmOptions();
				options.Prompt = confirmUI.CantHatchInventoryAtMax.Text;
				confirmUI.Show(options);
			}
			return false;
		}
		PersistManager.Companion companion = CompanionEgg.HatchEgg(egg.m_sPrefabID, 0);
		if (companion != null)
		{
			UserData = companion;
			Init(CARD_TYPE.COMPANION);
			FillCard();
		}
		return true;
	}

	/// <summary>A hatched companion shows its own icon.</summary>
	protected override Sprite GetCardIcon()
	{
		PersistManager.Companion companion = UserData as PersistManager.Companion;
		if (companion == null)
		{
			return base.GetCardIcon();
		}
		return AssetCacher.Instance().CacheAsset(companion.m_sPrefabID, 1, AssetCacher.FlushMethod.Remove).GetComponent<Character>().m_Icon;
	}

	public void OnPointerClick(PointerEventData a_eventData)
	{
		if (m_opened)
		{
			return;
		}
		bool error = UserData == null && GetLootTable() == null;
		if (m_clickCallback != null)
		{
			m_clickCallback(this, error);
		}
		if (!error)
		{
			m_opened = true;
			OnContainerOpened();
		}
	}

	/// <summary>Tells the tutorials and the open callback, then the opened container goes away, freeing its spot.</summary>
	protected virtual void OnContainerOpened()
	{
		EventManager.NotifyEventAll(Events.EVENT_ON_CONTAINER_OPENED);
		if (m_OpenCallback != null)
		{
			m_OpenCallback(this, false);
		}
		Destroy(gameObject);
	}
}
