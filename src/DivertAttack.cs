/*
 * Gives the target absorb and reflect attribute bonuses for one attack type, or for energy,
 * physical and shield at once when m_bDivertAll is set. It also sets the attack type used for
 * reflected damage. ApplyBuff adds m_fDamageReduction to each absorb attribute and
 * m_fDamageReflection to each reflect attribute. RevertBuff subtracts the same amounts from the
 * same attributes. The description block shows both values as whole percentages.
 */
using System.Collections.Generic;
using UnityEngine;

public class DivertAttack : Buff
{
	/// <summary>
	/// When set, m_eAttackType is ignored and all three attack types receive both bonuses.
	/// </summary>
	public bool m_bDivertAll;

	public AttackType m_eAttackType;

	public AttackType m_eReflectReturnAttackType;

	/// <summary>
	/// Fraction added to the absorb attribute. The description shows it times 100, so 0.25 appears
	/// as 25.
	/// </summary>
	public DataPointRef m_fDamageReduction = 0f;

	public DataPointRef m_fDamageReflection = 0f;

	public override bool IsDebuff()
	{
		return false;
	}

	public override void ApplyBuff(Instance a_pInstance)
	{
		// Without immediate application, no attribute or reflect type is changed.
		if (!IsAppliedImmediately())
		{
			return;
		}
		if (!m_bDivertAll)
		{
			// Energy is the default, so any attack type outside the three cases below uses the
			// energy attributes.
			AttributeType absorbAttribute = AttributeType.ABSORB_ENERGY;
			AttributeType reflectAttribute = AttributeType.REFLECT_ENERGY;
			switch (m_eAttackType)
			{
			case AttackType.ENERGY:
				absorbAttribute = AttributeType.ABSORB_ENERGY;
				reflectAttribute = AttributeType.REFLECT_ENERGY;
				break;
			case AttackType.PHYSICAL:
				absorbAttribute = AttributeType.ABSORB_PHYSICAL;
				reflectAttribute = AttributeType.REFLECT_PHYSICAL;
				break;
			case AttackType.SHIELD:
				absorbAttribute = AttributeType.ABSORB_SHIELD;
				reflectAttribute = AttributeType.REFLECT_SHIELD;
				break;
			}
			a_pInstance.m_pTarget.BuffAttribute(absorbAttribute, (float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(reflectAttribute, (float)m_fDamageReflection);
		}
		else
		{
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.ABSORB_ENERGY, (float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.REFLECT_ENERGY, (float)m_fDamageReflection);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.ABSORB_PHYSICAL, (float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.REFLECT_PHYSICAL, (float)m_fDamageReflection);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.ABSORB_SHIELD, (float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.REFLECT_SHIELD, (float)m_fDamageReflection);
		}
		// Set in both the single-type and divert-all paths.
		a_pInstance.m_pTarget.SetReflectAttackType(m_eReflectReturnAttackType);
		if (ShouldSpawnText(SpawnTextType.Apply))
		{
			SpawnReoccuringText(a_pInstance, true);
		}
	}

	public override void UpdateBuff(Instance a_pInstance)
	{
		if (ShouldSpawnText(SpawnTextType.Update))
		{
			SpawnReoccuringText(a_pInstance, false);
		}
	}

	/// <summary>
	/// Must mirror ApplyBuff's choice of attributes, so that each negative adjustment cancels the
	/// matching one added there.
	/// </summary>
	public override void RevertBuff(Instance a_pInstance, bool a_forceOff)
	{
		if (!m_bDivertAll)
		{
			AttributeType absorbAttribute = AttributeType.ABSORB_ENERGY;
			AttributeType reflectAttribute = AttributeType.REFLECT_ENERGY;
			switch (m_eAttackType)
			{
			case AttackType.ENERGY:
				absorbAttribute = AttributeType.ABSORB_ENERGY;
				reflectAttribute = AttributeType.REFLECT_ENERGY;
				break;
			case AttackType.PHYSICAL:
				absorbAttribute = AttributeType.ABSORB_PHYSICAL;
				reflectAttribute = AttributeType.REFLECT_PHYSICAL;
				break;
			case AttackType.SHIELD:
				absorbAttribute = AttributeType.ABSORB_SHIELD;
				reflectAttribute = AttributeType.REFLECT_SHIELD;
				break;
			}
			a_pInstance.m_pTarget.BuffAttribute(absorbAttribute, -(float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(reflectAttribute, -(float)m_fDamageReflection);
		}
		else
		{
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.ABSORB_ENERGY, -(float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.REFLECT_ENERGY, -(float)m_fDamageReflection);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.ABSORB_PHYSICAL, -(float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.REFLECT_PHYSICAL, -(float)m_fDamageReflection);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.ABSORB_SHIELD, -(float)m_fDamageReduction);
			a_pInstance.m_pTarget.BuffAttribute(AttributeType.REFLECT_SHIELD, -(float)m_fDamageReflection);
		}
	}

	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_char, Instance a_Instance)
	{
		base.GetMadLibBlock(ref a_dict, a_char, a_Instance);
		// Rounded to whole percent: 0.333 becomes 33.
		AddToDict(a_dict, "DivertAmt", Mathf.Round((float)m_fDamageReduction * 100f));
		AddToDict(a_dict, "DivertReturnAmt", Mathf.Round((float)m_fDamageReflection * 100f));
	}

	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes, Instance a_Instance)
	{
		// Forwards with a null Character. Neither this class nor the base reads the character when
		// building these keys.
		GetMadLibBlock(ref a_dict, (Character)null, a_Instance);
	}
}
