/*
 * Holds PlayerData, the player's save record. The save serializer writes its fields because the
 * class carries PF_SAVE, so its private lists are saved as well. Items held are lists of stacks
 * keyed by "TID:n" prefab strings. Adding an item finds the matching stack and raises its
 * quantity, or appends a new stack. Removing eggs drops a stack once it reaches zero. Other code
 * reads the collections only through read-only views.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Accounting;
using UnityEngine;

public partial class PersistManager
{
	/// <summary>
	/// The player's save record: progress and settings, the crew, the items held and the
	/// encounter map in progress.
	/// </summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public partial class PlayerData
	{
		/// <summary>The hero's level, XP and abilities: the player's own progress.</summary>
		public int m_nLevel = 1;
		public int m_nXP;
		public List<Ability> m_heroAbilities = new List<Ability>();
		public int m_bodyTID;
		public string m_locale = "en-US";
		public decimal m_nHardCurrency;
		public int m_nScanners;
		public int m_nStealthFields;
		public bool m_seenCinematic;
		public bool m_chosenCharacter;
		public bool m_markAllTutorialsSeen;
		public bool m_hasEvolved;
		public bool m_seenFacebookPrompt;
		public bool m_merchantRescued;
		public bool m_pushNotificationsEnabled = true;
		public bool m_enableTestMap;
		public bool m_enableButtonDock;
		public int m_lastCompletedEncounterZone;
		public int m_lastCompletedEncounterId;
		public int m_AbsoluteLastZoneId;
		public int m_DailyMissionLastZoneId;
		public Snack.Category m_snackPreference;
		public List<int> m_tutorialsSeen = new List<int>();
		/// <summary>The IDs of the encounter maps the player has completed.</summary>
		public List<int> m_completedEncounterMaps = new List<int>();

		/// <summary>The encounter map in progress; null when the player is on none.</summary>
		public EncounterMap m_pEncounterMap;

		/// <summary>
		/// Though private, these fields are saved, because the resolver takes non-public fields and
		/// the class-level PF_SAVE flag covers them.
		/// </summary>
		private List<Companion> m_companions = new List<Companion>();
		private List<Resource> m_snacks = new List<Resource>();
		private List<Egg> m_eggs = new List<Egg>();
		private List<QuestItem> m_questItems = new List<QuestItem>();
		private List<int> m_warPlanRefs = new List<int>();
		private int m_nBeacons;

		public ReadOnlyCollection<Companion> Companions
		{
			// AsReadOnly wraps the live list without copying it, so the view shows later additions
			// while callers cannot change the list through it.
			get { return m_companions.AsReadOnly(); }
		}

		/// <summary>The template IDs of the invasions whose war plans the player holds.</summary>
		public ReadOnlyCollection<int> WarPlanRefs
		{
			get { return m_warPlanRefs.AsReadOnly(); }
		}

		public int Beacons
		{
			get { return m_nBeacons; }
		}

		public bool TutorialSeen(int a_id)
		{
			return m_tutorialsSeen.Contains(a_id);
		}

		public void MarkTutorialSeen(int a_id)
		{
			// Each tutorial ID is kept once, so marking the same tutorial again changes nothing.
			if (!m_tutorialsSeen.Contains(a_id))
			{
				m_tutorialsSeen.Add(a_id);
			}
		}

		public bool HasCompletedEncounter(int a_encounterMapID)
		{
			return m_completedEncounterMaps.Contains(a_encounterMapID);
		}

		public void AddCompanion(EconomyEventTransactionType a_transactionType, EconomyEventReason a_reason, Companion a_companion)
		{
			// The crew-size limit of MAX_COMPANIONS is tested by HasRoomForMoreCompanions, not
			// here; this appends unconditionally.
			m_companions.Add(a_companion);
		}

		public void AddSnack(int a_generatingTID, string a_transactionRef, Ledger.Reason a_ledgerReason, CatsItemType a_itemType,
			EconomyEventTransactionType a_transactionType, EconomyEventReason a_reason, string a_id, int a_quantity)
		{
			// Stacks are matched by the exact prefab string. For example, adding 3 of "TID:7"
			// while holding 2 leaves one stack of 5.
			Resource snack = m_snacks.Find(a_item => a_item.m_sPrefabID == a_id);
			if (snack == null)
			{
				m_snacks.Add(new Resource(a_id, a_quantity));
			}
			else
			{
				snack.m_nQuantity += a_quantity;
			}
		}

		/// <summary>Fails for no egg or no quantity.</summary>
		public bool AddEgg(EconomyEventTransactionType a_transactionType, EconomyEventReason a_reason, string a_id, int a_quantity)
		{
			if (string.IsNullOrEmpty(a_id) || a_quantity <= 0)
			{
				return false;
			}
			Egg egg = m_eggs.Find(a_item => a_item.m_sPrefabID == a_id);
			if (egg == null)
			{
				m_eggs.Add(new Egg(a_id, a_quantity));
			}
			else
			{
				egg.m_nQuantity += a_quantity;
			}
			return true;
		}

		/// <summary>Fails, removing nothing, when fewer than a_quantity of the egg are held.</summary>
		public bool RemoveEgg(EconomyEventTransactionType a_transactionType, EconomyEventReason a_reason, string a_id, int a_quantity)
		{
			Egg egg = m_eggs.Find(a_item => a_item.m_sPrefabID == a_id);
			// For example, holding 2 eggs and removing 3 returns false and leaves 2. Removing 2
			// instead empties the stack, which is then taken out of the list.
			if (egg == null || egg.m_nQuantity < a_quantity)
			{
				return false;
			}
			egg.m_nQuantity -= a_quantity;
			if (egg.m_nQuantity == 0)
			{
				m_eggs.Remove(egg);
			}
			return true;
		}

		public void AddQuestItem(GameObject a_prefab, int a_amount)
		{
			// The prefab must carry a TemplateID component. Its prefixed ID becomes the key, in
			// the same form GetQuestItemCount builds from "TID:" plus the number.
			string id = a_prefab.GetComponent<TemplateID>().GetTIDWithPrefix();
			QuestItem item = m_questItems.Find(a_item => a_item.m_prefabID == id);
			if (item == null)
			{
				m_questItems.Add(new QuestItem(id, a_amount));
			}
			else
			{
				item.m_nQuantity += a_amount;
			}
		}

		public int GetQuestItemCount(int a_questItemTID)
		{
			// The key is built from the number so it matches those AddQuestItem stores. An item
			// that isn't held counts as 0.
			QuestItem item = m_questItems.Find(a_item => a_item.m_prefabID == "TID:" + a_questItemTID);
			return item == null ? 0 : item.m_nQuantity;
		}

		public void AddCloakedBeacon(EconomyEventTransactionType a_transactionType, EconomyEventReason a_reason, int a_quantity, int a_beaconTID)
		{
			// Beacons are one running total; a_beaconTID is not recorded.
			m_nBeacons += a_quantity;
		}

		public void AddWarPlans(EconomyEventTransactionType a_transactionType, EconomyEventReason a_reason, int a_invasionTID)
		{
			// Duplicates are kept, so an invasion whose plans are gained twice appears twice in
			// WarPlanRefs.
			m_warPlanRefs.Add(a_invasionTID);
		}
	}
}
