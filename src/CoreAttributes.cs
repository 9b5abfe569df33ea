using System;

/// <summary>
/// The base stats of a character at one level, before evolution and buffs.
/// </summary>
[Serializable]
public class CoreAttributes
{
	public float m_health;
	public float m_shield;
	public float m_power = 1.0f;
	public float m_accuracy = 1.0f;
	public float m_crit;
	public float m_dodge;

	/// <summary>
	/// The stat of the given type; the leech, absorb and reflect types have no base value.
	/// </summary>
	public float GetAttribute(AttributeType a_eType)
	{
		switch (a_eType)
		{
		case AttributeType.HEALTH:
			return m_health;
		case AttributeType.SHIELD:
			return m_shield;
		case AttributeType.POWER:
			return m_power;
		case AttributeType.ACCURACY:
			return m_accuracy;
		case AttributeType.CRIT:
			return m_crit;
		case AttributeType.DODGE:
			return m_dodge;
		}
		return 0.0f;
	}
}
