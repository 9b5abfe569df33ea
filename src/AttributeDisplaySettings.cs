/*
 * Holds one icon, pop-up text and name entry for each of six attribute types, and looks up the
 * entry for a given type.
 */
using UnityEngine;

public class AttributeDisplaySettings : ScriptableObject
{
	public AttributeDisplay m_accuracy = new AttributeDisplay();
	public AttributeDisplay m_health = new AttributeDisplay();
	public AttributeDisplay m_power = new AttributeDisplay();
	public AttributeDisplay m_shield = new AttributeDisplay();
	public AttributeDisplay m_crit = new AttributeDisplay();
	public AttributeDisplay m_dodge = new AttributeDisplay();


	[System.Serializable]
	public class AttributeDisplay
	{
		public LocalizationText m_popUpText;
		public Sprite m_icon;
		public LocalizationText m_attributeName;
	}


	/// <summary>
	/// Any type outside the six cases falls through to an error log and null, so callers must check
	/// the result.
	/// </summary>
	public AttributeDisplay GetAttributeDisplaySettings(AttributeType a_type)
	{
		switch( a_type )
		{
		case AttributeType.ACCURACY:
			return m_accuracy;

		case AttributeType.CRIT:
			return m_crit;

		case AttributeType.DODGE:
			return m_dodge;

		case AttributeType.HEALTH:
			return m_health;

		case AttributeType.POWER:
			return m_power;

		case AttributeType.SHIELD:
			return m_shield;
		}

		Platform.Logging.Logger.LogError("Level","requested stat not found! " + a_type);


		return null;
	}
}
