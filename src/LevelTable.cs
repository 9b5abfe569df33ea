using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's levels by total XP, with the base stats and the XP it rewards at each level. The
/// highest level reachable depends on rarity and evolution; a difficulty adds levels on top, so
/// harder maps field stronger enemies.
/// </summary>
public class LevelTable : ScriptableObject
{
	[Serializable]
	public class Level
	{
		[SerializeField]
		private int m_nLevel = 1;
		[Tooltip("Total XP needed to reach this level.")]
		public int m_nXP;
		[SerializeField]
		private int m_nRewardXP;
		public CoreAttributes m_Attributes = new CoreAttributes();

		public int LevelVal
		{
			get { return m_nLevel; }
		}

		/// <summary>
		/// The XP a character of this level gives when it is defeated.
		/// </summary>
		public int RewardXP
		{
			get { return m_nRewardXP; }
		}
	}

	/// <summary>
	/// Ascending by XP.
	/// </summary>
	public List<Level> m_Levels = new List<Level>();
	[Tooltip("Highest level per rarity tier, indexed by RarityTier; 0 or a missing entry means no cap.")]
	public int[] m_MaxLevelByRarity = new int[0];
	[Tooltip("Levels each evolution adds to the rarity cap.")]
	public int m_nLevelsPerEvolution;
	[Tooltip("Levels added per difficulty, indexed by DifficultyLevel.")]
	public int[] m_DifficultyLevelBonus = new int[0];

	/// <summary>
	/// Finds the level that a_nXP reaches within the cap of a_eRarity and a_nEvolution, moved up by
	/// the bonus of a_eDifficulty (INVALID adds none). a_refNext is the level after it, or null at
	/// the cap. Returns false, leaving the refs as passed, when no level is reached.
	/// </summary>
	public bool GetLevel(ref Level a_refCurrent, ref Level a_refNext, int a_nXP, RarityTier a_eRarity,
	                     int a_nEvolution, DifficultyLevel a_eDifficulty)
	{
		int cap = 0;
		if ((int)a_eRarity >= 0 && (int)a_eRarity < m_MaxLevelByRarity.Length && m_MaxLevelByRarity[(int)a_eRarity] > 0)
		{
			cap = m_MaxLevelByRarity[(int)a_eRarity] + a_nEvolution * m_nLevelsPerEvolution;
		}

		int index = -1;
		while (index + 1 < m_Levels.Count && m_Levels[index + 1].m_nXP <= a_nXP &&
		       (cap == 0 || m_Levels[index + 1].LevelVal <= cap))
		{
			index++;
		}
		if (index < 0)
		{
			return false;
		}

		if ((int)a_eDifficulty >= 0 && (int)a_eDifficulty < m_DifficultyLevelBonus.Length)
		{
			index = Mathf.Min(index + m_DifficultyLevelBonus[(int)a_eDifficulty], m_Levels.Count - 1);
		}

		a_refCurrent = m_Levels[index];
		a_refNext = null;
		if (index + 1 < m_Levels.Count && (cap == 0 || m_Levels[index + 1].LevelVal <= cap))
		{
			a_refNext = m_Levels[index + 1];
		}
		return true;
	}
}
