/*
 * Stores display assets for the inspection UI by character type, rarity and faction, along with
 * two scaling vectors. Each lookup scans its serialized list and logs an error when no entry
 * matches, except GetRarityDisplayData, which returns null without logging.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatDisplayData : ScriptableObject
{
	[System.Serializable]
    public class CharacterTypeDisplayData
	{
		public CharacterType m_characterType = CharacterType.INVALID;
		public Sprite m_classTypeBkgBanner;
		public Sprite m_classTypeIcon;
	}

	[System.Serializable]
	public class RarityDisplayData
	{
		public RarityTier m_rarity = RarityTier.INVALID;
		public Vector3 m_offset;
		public Vector3 m_scaling = new Vector3(1.0f, 1.0f, 1.0f);
		/// <summary>
		/// Star sprites are indexed by evolution level in GetEvolutionSprite, so with the default
		/// five slots levels 0 to 4 can show a sprite.
		/// </summary>
		public Sprite[] m_starSprites = new Sprite[5];
	}

	[System.Serializable]
	public class FactionDisplayData
	{
		public FactionType m_factionType = FactionType.INVALID;
		public Sprite m_factionBanner;
	}

	[SerializeField]
	private List<CharacterTypeDisplayData> m_characterTypeDisplayData = new List<CharacterTypeDisplayData>();

	[SerializeField]
	private List<RarityDisplayData> m_rarityDisplayData = new List<RarityDisplayData>();

	[SerializeField]
	private List<FactionDisplayData> m_factionDisplayData = new List<FactionDisplayData>();
	
    [SerializeField]
	private Vector3 m_maxEnemeyScaleInspectionUI = new Vector3(0.65f, 0.65f, 1.0f);
    [SerializeField]
	private Vector3 m_bossScalingInspectionUI = new Vector3(0.65f, 0.65f, 1.0f);

    
    public Vector3 MaxEnemeyScaleInspectionUI
    {
        get{ return m_maxEnemeyScaleInspectionUI; }
    }

    public Vector3 BossScalingInspectionUI
    {
        get{return m_bossScalingInspectionUI;}
    }

	/// <summary>
	/// List.Find returns the first matching entry, or null when none matches.
	/// </summary>
	public RarityDisplayData GetRarityDisplayData(RarityTier a_rare)
	{		
		return m_rarityDisplayData.Find((x) => { return x.m_rarity == a_rare; });
	}

	public Sprite GetFactionBanner(FactionType a_type)
	{
		for (int i = 0; i < m_factionDisplayData.Count; i++)
		{
			if( m_factionDisplayData[i].m_factionType == a_type )
			{
				return m_factionDisplayData[i].m_factionBanner;
			}
		}
		
		Platform.Logging.Logger.LogError("CharacterStatsDisplayData", "There are no settings for rarity teir " + a_type);
		return null;
	}
	
	/// <summary>
	/// The banner is read directly from GetData's result, so a character type with no entry will
	/// not return null here.
	/// </summary>
	public Sprite GetClassTypeBkgBanner(CharacterType a_type)
	{
		CharacterTypeDisplayData l_data = GetData(a_type);
		return l_data.m_classTypeBkgBanner;
	}

	
	public Sprite GetClassTypeIcon(CharacterType a_type)
	{
		CharacterTypeDisplayData l_data = GetData(a_type);
		return l_data.m_classTypeIcon;
	}
	

	/// <summary>
	/// The loop does not stop at a match, so when several entries share a rarity the last one is
	/// used. A level outside the star array returns null without logging, for example level 5 with
	/// five sprites.
	/// </summary>
	public Sprite GetEvolutionSprite(RarityTier a_rarity, int a_level)
	{
		RarityDisplayData l_data = null;
		for (int i = 0; i < m_rarityDisplayData.Count; i++)
		{
			if( m_rarityDisplayData[i].m_rarity == a_rarity )
			{
				l_data = m_rarityDisplayData[i];
			}
		}

		if (l_data == null)
		{
			Platform.Logging.Logger.LogError("CharacterStatsDisplayData", "There are no settings for rarity teir " + a_rarity);
			return null;
		}

		if (a_level >= 0 && a_level < l_data.m_starSprites.Length)
		{
			return l_data.m_starSprites[a_level];
		}
		
		return null;
	}

	public CharacterTypeDisplayData GetData(CharacterType a_type)
	{
		for (int i = 0; i < m_characterTypeDisplayData.Count; i++)
		{
			if( m_characterTypeDisplayData[i].m_characterType == a_type )
			{
				return m_characterTypeDisplayData[i];
			}
		}
		Platform.Logging.Logger.LogError("CharacterStatsDisplayData", "There are no settings for character type " + a_type);
		return null;
	}
}
