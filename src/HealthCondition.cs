/*
 * Compares a named character's health against m_amount using the configured operator, inverted by
 * m_NOT. Health is taken either as raw current health or as a percentage of the HEALTH attribute.
 * The character is looked up by name, or by its "(Clone)" name, at Start and again on each check
 * until it is found. Without a TurnManager or a character, the check returns false whatever m_NOT
 * holds.
 */
using System;
using UnityEngine;
using UI;
using EncounterMap;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class HealthCondition : PopupCondition
{
	[SerializeField]
	private string m_characterName = string.Empty;

	[SerializeField]
	private OPERATOR_TYPE m_operator;

	[SerializeField]
	[Tooltip("Whole numbers only")]
	private int m_amount = 0;

	[SerializeField]
	private bool m_percent = true;

	public const string CLONE_NAME = "(Clone)";

	private Character m_character = null;

	public override void Start(GameObject a_parent)
	{
		FindCharacter();
	}

	public override bool IsSatisfied()
	{
		if (m_character == null)
		{
			FindCharacter();
		}

		if (TurnManager.sm_Instance != null && m_character != null)
		{
			float checkedValue = 0.0f;

			if (m_percent)
			{
				// The float cast keeps the division from truncating. For example, 25 current of
				// 200 maximum gives 25 / 200 * 100 = 12.5, which is then compared with the
				// whole-number m_amount.
				checkedValue = (float)m_character.CurrentHealth / m_character.GetAttribute(AttributeType.HEALTH, true) * 100;
			}
			else
			{
				checkedValue = (float)m_character.CurrentHealth;
			}

			return m_NOT ^ Compare(checkedValue);
		}

		return false;
	}

	public override void Cleanup()
	{

	}

	public bool Compare(float a_value)
	{
		switch(m_operator)
		{

			case OPERATOR_TYPE.OPERATOR_EQUALS:
			{
				if (a_value.CompareTo(m_amount) == 0)
					return true;
				break;
			}
			case OPERATOR_TYPE.OPERATOR_GREATER_THAN:
			{
				if (a_value.CompareTo(m_amount) > 0)
					return true;
				break;
			}
			case OPERATOR_TYPE.OPERATOR_LESS_THAN:
			{
				if (a_value.CompareTo(m_amount) < 0)
					return true;
				break;
			}
			case OPERATOR_TYPE.OPERATOR_GREATER_THAN_EQ:
			{
				if (a_value.CompareTo(m_amount) >= 0)
					return true;
				break;
			}
			case OPERATOR_TYPE.OPERATOR_LESS_THAN_EQ:
			{
				if (a_value.CompareTo(m_amount) <= 0)
					return true;
				break;
			}
			default:
			{
				break;
			}
		}

		// Unknown operators and comparisons that fail both give false.
		return false;
	}

	private void FindCharacter()
	{
		if (TurnManager.sm_Instance != null)
		{
			GameObject characterGO = GameObject.Find(m_characterName);
			if (characterGO == null)
			{
				characterGO = GameObject.Find(m_characterName + CLONE_NAME);
			}

			if (characterGO != null)
			{
				m_character = characterGO.GetComponent<Character>();
			}
		}
	}
}
