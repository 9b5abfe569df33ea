/*
 * A snack item template with a category, rarity, icon, texts, XP and sell value. Start logs any
 * required field that is unset, and CompareTo sorts snacks by category and then by rarity.
 */
using UnityEngine;

public class Snack : MonoBehaviour, System.IComparable<Snack>
{
	public enum Category
	{
		NONE = 0,
        FRUIT,
        VEGGIE,
		MEATS,
       	SWEETS,
       	MATERIAL
    }
        
    public Category m_snackCategory;
	public Sprite m_snackIcon;
	public RarityTier m_rarity;
	public LocalizationText m_displayName;
	public LocalizationText m_snackDescription;
	public string m_snackType = string.Empty;
	public DataPointRef m_snackXP = 0.0f;
	
	public DataPointRef m_snackSellAmount = 0.0f;
	
	
	public void LogError(string msg)
	{
		Platform.Logging.Logger.LogError("SnackBehavior", "Snack " + gameObject.name + ": " + msg);
	}

	public void Start()
	{
		if (m_snackCategory == Category.NONE)
		{
			LogError ("snack category not set!");
		}

		if (m_snackType == string.Empty)
		{
			LogError ("snack type not set!");
		}

		if (m_snackIcon == null)
		{
			LogError ("snack icon not set!");
		}
	
		if (m_snackXP == 0)
		{	
			LogError ("snack XP not set!");
		}
	}

	/// <summary>
	/// Category is compared in ascending enum order. Within one category, the higher rarity enum
	/// value sorts first, because this snack returns 1 when its rarity value is lower.
	/// </summary>
	public int CompareTo(Snack other) 
	{
		if (m_snackCategory != other.m_snackCategory)
		{
			return m_snackCategory.CompareTo(other.m_snackCategory);
		}
		
		if (m_rarity != other.m_rarity)
		{
			return (int)m_rarity <= (int)other.m_rarity ? 1 : -1; 
		}
		
		return 0;
	}
}
