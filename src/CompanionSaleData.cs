/*
 * Computes a companion's sale price from its rarity, evolution level and level, using tunable
 * multipliers and per-rarity values.
 */
using UnityEngine;

public class CompanionSaleData : ScriptableObject 
{
	public float m_rarityMod = 1.0f;
    public float m_evolutionMod = 1.0f;
    public float m_levelMod = 1.0f;

	public float m_commonRarityValue = 1.0f;
	public float m_uncommonRarityValue = 1.25f;
	public float m_rareRarityValue = 1.5f;
	public float m_epicRarityValue = 1.75f;
	public float m_legendaryRarityValue = 2.0f;

	/// <summary>
	/// The three factors are multiplied together and the result is truncated to an int. With the
	/// defaults, a RARE companion at evolution 2 and level 10 gives 1.5 × 2 × 10 = 30. Evolution or
	/// level 0, or an unhandled rarity, gives 0.
	/// </summary>
	public int ComputeSaleCost(RarityTier a_rarity, int a_evolutionLevel, int a_level)
	{
		float l_raritymod = 0;

		switch(a_rarity)
		{
		case RarityTier.COMMON: l_raritymod = m_commonRarityValue; break;
		case RarityTier.UNCOMMON: l_raritymod = m_uncommonRarityValue; break;
		case RarityTier.RARE: l_raritymod = m_rareRarityValue; break;
		case RarityTier.EPIC: l_raritymod = m_epicRarityValue; break;
		case RarityTier.LEGENDARY: l_raritymod = m_legendaryRarityValue; break;
		default: Platform.Logging.Logger.LogError("SaleCost", "ComputeSaleCost: attempting to compute sale cost for companion with unhandled rarity of " + a_rarity + ". Using value of 0."); break;
		}

        return (int)((m_rarityMod * l_raritymod) * (m_evolutionMod * a_evolutionLevel) * (m_levelMod * a_level));
	}
}
