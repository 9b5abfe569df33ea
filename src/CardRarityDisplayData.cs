/*
 * Maps each rarity tier to a card frame, a placard sprite and an optional reveal-effect template
 * ID. Every getter goes through a linear search that returns the first entry matching the tier.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardRarityDisplayData : ScriptableObject
{
	[System.Serializable]
	public class RarityDisplayData
	{
		public RarityTier m_rarityTier;
		public Sprite m_cardFrame;
		public Sprite m_cardPlacard;
		/// <summary>
		/// A value of 0 means no reveal effect; GetRevealEffectPrefab returns null for it.
		/// </summary>
		public int m_revealEffectTID = 0;
	}

	public List<RarityDisplayData> m_rarityTierDisplayData = new List<RarityDisplayData>();

	private void OnDestroy()
	{
		m_rarityTierDisplayData = null;
	}

	public RarityDisplayData GetDisplayData(RarityTier a_rarityTeir)
	{
		for (int i = 0; i < m_rarityTierDisplayData.Count; ++i)
		{
			if (m_rarityTierDisplayData[i].m_rarityTier == a_rarityTeir)
			{
				return m_rarityTierDisplayData[i];
			}
		}

		return null;
	}

	public Sprite GetCardFramePrefab(RarityTier a_rarityTier)
	{
		RarityDisplayData l_data = GetDisplayData(a_rarityTier);
		if(l_data != null)
		{
			return l_data.m_cardFrame;
		}
		return null;
	}

	public Sprite GetCardPlacardPrefab(RarityTier a_rarityTier)
	{
		RarityDisplayData l_data = GetDisplayData(a_rarityTier);
		if(l_data != null)
		{
			return l_data.m_cardPlacard;
		}
		return null;
	}

	/// <summary>
	/// A non-zero template ID is resolved through AssetCacher, and null comes back when the tier
	/// has no entry.
	/// </summary>
	public GameObject GetRevealEffectPrefab(RarityTier a_rarityTier)
	{
		RarityDisplayData l_data = GetDisplayData(a_rarityTier);
		if(l_data != null && l_data.m_revealEffectTID != 0)
		{
			return AssetCacher.Instance().CacheAsset(l_data.m_revealEffectTID, 1, AssetCacher.FlushMethod.Remove);
		}
		return null;
	}
}
