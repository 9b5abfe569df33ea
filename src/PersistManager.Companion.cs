using System.Collections.Generic;

public partial class PersistManager
{
	/// <summary>
	/// A crew member the player owns: which companion it is, its looks, growth, abilities and
	/// party slot.
	/// </summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class Companion : System.IComparable<Companion>
	{
		/// <summary>The companion prefab, as "TID:n".</summary>
		public string m_sPrefabID;
		public string m_sDisplayName;
		public int m_nApperanceID;
		public RarityTier m_eRarity;
		public CharacterType m_eCharacterType;
		public Snack.Category m_likedSnackCategory;
		public bool m_isFavorited;
		public List<Ability> m_Abilities = new List<Ability>();

		private int m_nEvolution;
		private int m_nXP;
		private int m_nLevel;
		private int m_nActiveSlot = -1;
		private int m_nBattleSlot = -1;

		public Companion(string a_sPrefabID)
		{
			m_sPrefabID = a_sPrefabID;
		}

		public int CurrentEvolution
		{
			get { return m_nEvolution; }
		}

		public int CurrentXP
		{
			get { return m_nXP; }
		}

		/// <summary>The level for CurrentXP; 0 until one is worked out.</summary>
		public int CurrentLevel
		{
			get { return m_nLevel; }
		}

		/// <summary>The party slot the companion is in; -1 when it is in none.</summary>
		public int ActiveSlot
		{
			get { return m_nActiveSlot; }
		}

		public void SetEvolution(int a_nEvolution)
		{
			m_nEvolution = a_nEvolution;
		}

		public void SetXP(int a_nXP, int a_nLevel)
		{
			m_nXP = a_nXP;
			m_nLevel = a_nLevel;
		}

		public void SetActiveSlot(int a_nSlot)
		{
			m_nActiveSlot = a_nSlot;
		}

		public void SetBattleSlot(int a_nSlot)
		{
			m_nBattleSlot = a_nSlot;
		}

		/// <summary>Rarer companions come first, then those of higher level, then of more XP.</summary>
		public int CompareTo(Companion a_other)
		{
			if (m_eRarity != a_other.m_eRarity)
			{
				return a_other.m_eRarity.CompareTo(m_eRarity);
			}
			if (m_nLevel != a_other.m_nLevel)
			{
				return a_other.m_nLevel.CompareTo(m_nLevel);
			}
			return a_other.m_nXP.CompareTo(m_nXP);
		}
	}

	/// <summary>A companion's ability option and the level it is upgraded to.</summary>
	[System.Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class Ability
	{
		public int m_nOptionID;
		public int m_nAbilityLevel;

		public Ability(int a_nOptionID, int a_nAbilityLevel)
		{
			m_nOptionID = a_nOptionID;
			m_nAbilityLevel = a_nAbilityLevel;
		}
	}
}
