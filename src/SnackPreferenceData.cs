/*
 * Resolves snack category names and icons, and the XP multiplier for characters who like a
 * category. Companions keep their liked category in their persist data, while the hero's is in the
 * player data. Every multiplier or liking check first calls SelectSnackCategoryPreference, which,
 * if no preference is set, assigns a random one and saves player data. A category of NONE never
 * counts as liked.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnackPreferenceData : ScriptableObject 
{
	[System.Serializable]
	public class CategoryData
	{
		public Snack.Category m_snackCategory;
		public LocalizationText m_categoryName;
		public Sprite m_categoryIcon;
	}
	public float m_likesMultiplier = 2.0f;

	public List<CategoryData> m_categoryData = new List<CategoryData>();

	public string GetCategoryName(Snack.Category a_cat)
	{
		CategoryData l_data = m_categoryData.Find((x) => {return x.m_snackCategory == a_cat;});
		// A missing category yields the literal fallback string instead of null.
		return l_data == null ? "NoCatString" : l_data.m_categoryName.Text;
	}

	public Sprite GetCategoryIcon(Snack.Category a_cat)
	{
		CategoryData l_data = m_categoryData.Find((x) => {return x.m_snackCategory == a_cat;});
		return l_data == null ? null : l_data.m_categoryIcon;
	}
	
	/// <summary>
	/// The category multiplier scales the template's base XP; for example, a liked snack with 10 XP
	/// gives 20 at the default multiplier of 2.
	/// </summary>
	public float GetSnackXP(Character a_character, Snack a_snackTemplate)
	{
		float l_mult = GetSnackMultiplier(a_character, a_snackTemplate.m_snackCategory);

		return l_mult * a_snackTemplate.m_snackXP.m_Data;
	}

	/// <summary>
	/// A character that is neither a companion nor the hero always gets a multiplier of 1.
	/// </summary>
	public float GetSnackMultiplier(Character a_character, Snack.Category a_snackCategory)
	{
		SelectSnackCategoryPreference(a_character);

		float l_mult = 1;

		if(a_character is CompanionCharacter)
		{
			CompanionCharacter l_char = a_character as CompanionCharacter;
			PersistManager.Companion l_companion = l_char.CompanionPersistData;

			if(a_snackCategory != Snack.Category.NONE && a_snackCategory == l_companion.m_likedSnackCategory)
			{
				l_mult = m_likesMultiplier;
			}
		}
		else if(a_character is HeroCharacter)
		{
			if(a_snackCategory != Snack.Category.NONE && a_snackCategory == PersistManager.Instance().GetPlayerData().m_snackPreference)
			{
				l_mult = m_likesMultiplier;
			}
		}

		return l_mult;
	}

	public bool GetLikesSnack(Character a_character, Snack.Category a_snackCategory)
	{
		SelectSnackCategoryPreference(a_character);

		if(a_character is CompanionCharacter)
		{
			CompanionCharacter l_char = a_character as CompanionCharacter;
			PersistManager.Companion l_companion = l_char.CompanionPersistData;

			if(a_snackCategory != Snack.Category.NONE && a_snackCategory == l_companion.m_likedSnackCategory)
			{
				return true;
			}
		}
		else if(a_character is HeroCharacter)
		{
			if(a_snackCategory != Snack.Category.NONE && a_snackCategory == PersistManager.Instance().GetPlayerData().m_snackPreference)
			{
				return true;
			}
		}

		return false;
	}


	// select a snack preference for a character if they do not currently have one
	public void SelectSnackCategoryPreference(Character a_character)
	{
		if(a_character is CompanionCharacter)
		{
			CompanionCharacter l_char = a_character as CompanionCharacter;
			PersistManager.Companion l_companion = l_char.CompanionPersistData;

			SelectSnackCategoryPreference(l_companion);
		}
		else if(a_character is HeroCharacter)
		{
			if(PersistManager.Instance().GetPlayerData().m_snackPreference == Snack.Category.NONE)
			{
				// The bounds run from FRUIT up to, but not including, the enum member count of 6,
				// so the result is any value from FRUIT to MATERIAL and never NONE. This holds
				// only while the enum values stay sequential from 0.
				int l_random = UnityEngine.Random.Range((int)Snack.Category.FRUIT, System.Enum.GetValues(typeof(Snack.Category)).Length);
				PersistManager.Instance().GetPlayerData().m_snackPreference = (Snack.Category)l_random;
				PersistManager.Instance().SavePlayerData(false);
			}
		}
	}

	// select a snack preference for a character if they do not currently have one
	public void SelectSnackCategoryPreference(PersistManager.Companion a_companionData)
	{
		if(a_companionData.m_likedSnackCategory == Snack.Category.NONE)
		{
			int l_random = UnityEngine.Random.Range((int)Snack.Category.FRUIT, System.Enum.GetValues(typeof(Snack.Category)).Length);
			a_companionData.m_likedSnackCategory = (Snack.Category)l_random;
			PersistManager.Instance().SavePlayerData(false);
		}
	}
	
}
