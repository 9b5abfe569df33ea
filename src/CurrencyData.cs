/*
 * Describes one reward entry for display: an amount and icon plus either a CatsCurrency record or
 * a localized name and description pair. Whichever constructor is used, the other source is left
 * null, so callers can tell the two kinds apart by checking CurrencyInfo or NameText.
 */
using UnityEngine;

/// <summary>
/// Holds information that represents a currency data type
/// </summary>
public class CurrencyData
{
	#region Properties
	public CatsCurrency CurrencyInfo { get; private set; }
	public LocalizationText NameText { get; private set; }
	public LocalizationText DescriptionText { get; private set; }
	public Sprite Icon { get; private set; }
	public int Amount { get; private set; }
	public bool UseRareEffect { get; private set; }
	#endregion Properties
	
	#region Contructors
	public CurrencyData(int a_amount, Sprite a_icon, CatsCurrency a_currency, bool a_useRareEffect = false)
	{
		Amount = a_amount; Icon = a_icon;
		CurrencyInfo = a_currency;
		
		NameText = null;
		DescriptionText = null;
		UseRareEffect = a_useRareEffect;
	}
	/// <summary>
	/// Text-based entries always get UseRareEffect false; only the CatsCurrency constructor can
	/// turn it on.
	/// </summary>
	public CurrencyData(int a_amount, Sprite a_icon, LocalizationText a_name, LocalizationText a_desc)
	{
		Amount = a_amount; Icon = a_icon;
		
		CurrencyInfo = null;
		NameText = a_name;
		DescriptionText = a_desc;
		UseRareEffect = false;
	}
	#endregion Contructors
	
	#region Destructors
	~CurrencyData()
	{
		CurrencyInfo = null;
		NameText = null;
		DescriptionText = null;
		Icon = null;
	}
	#endregion Destructors
}
