/// <summary>
/// Rules shared by all characters.
/// </summary>
public static class CharacterHelper
{
	public const float CRIT_MODIFIER = 1.5f;

	/// <summary>
	/// The damage multiplier of an attack roll: none for a miss, CRIT_MODIFIER for a critical hit.
	/// </summary>
	public static float GetHitModifier(AttackResult a_eResult)
	{
		switch (a_eResult)
		{
		case AttackResult.MISS:
			return 0.0f;
		case AttackResult.CRIT:
			return CRIT_MODIFIER;
		}
		return 1.0f;
	}

	/// <summary>
	/// What a selection card shows of a companion before its prefab is loaded, and sorts by:
	/// rarest first, then by name.
	/// </summary>
	[System.Serializable]
	public class FixedDescription : System.IComparable<FixedDescription>
	{
		public RarityTier m_rarity;
		public string m_name;
		public CharacterType m_type;

		public FixedDescription()
		{
		}

		public FixedDescription(PersistManager.Companion a_companion)
		{
			m_rarity = a_companion.m_eRarity;
			m_name = a_companion.m_sDisplayName;
			m_type = a_companion.m_eCharacterType;
		}

		public int CompareTo(FixedDescription a_other)
		{
			if (m_rarity != a_other.m_rarity)
			{
				return a_other.m_rarity.CompareTo(m_rarity);
			}
			return string.CompareOrdinal(m_name, a_other.m_name);
		}
	}
}
