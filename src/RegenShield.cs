using UnityEngine;
using System.Collections.Generic;

// regenerates the shield of the target or the user.
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class RegenShield : AbilityAction
{
	public bool			m_bAffectTarget			= true;		// if true apply to target, otherwise is self healing.
	public bool			m_bApplyPowerScale		= true;		// if true scale this amount by the actor's power.
	public bool			m_bApplyAbilityScale	= true;		// if true scale the recovered amount by the ability's scale.
	public DataPointRef	m_MinAmount				= 1.0f;		// Minimum amount of shield to apply. May be controlled through the script tables.
	public DataPointRef	m_StaticAmount			= 0.0f;		// The static amount to apply to shield. May be controlled through the script tables.
	public DataPointRef	m_RandomAmount			= 0.0f;		// Amount in range [0,m_RandomAmount] to add to shield. May be controlled through the script tables.
	public DataPointRef	m_fSplashPercent		= 0.0f;		// Percent of shield to apply to this character's teammates.
	public bool 		m_bFloatText			= true;		// Display floating text?

	//*************
	// OnExecute
	// Performs this ability.
	public override void OnExecute(AbilityContext a_pContext)
	{
		Character		pUser		= a_pContext.m_pUserOfAbility;
		if (pUser == null)
		{
			throw new System.Exception("User is missing Character component.");
		}
		
		// Get all the targets.
		Character[]		pTargets	= GetTargetCharacters(a_pContext, m_bAffectTarget, true);
		
		// heal each target.
		foreach(Character pTarget in pTargets)
		{
			float			fRegainAmount		= m_MinAmount + Random.Range(0.0f, m_RandomAmount);
			
			// scale the heal needed by power.
			if (m_bApplyPowerScale)
			{
				float		fPower		= Mathf.Max(1.0f, pUser.GetAttribute(AttributeType.POWER));
				fRegainAmount			*= fPower;
			}
			
			// add the static amount.
			fRegainAmount				+= m_StaticAmount;
			
			// scale it by the power of the ability.
			if (m_bApplyAbilityScale)
			{
				fRegainAmount			*= a_pContext.m_fScale;
			}
			
			// Round to the nearest integer.
			fRegainAmount				= Mathf.Round(fRegainAmount);

			// Apply shield regeneration.
			pTarget.RegenShield(fRegainAmount, m_bFloatText, null, null, false);

			// Apply splash regeneration.
			if(m_fSplashPercent != 0.0f)
			{
				float			fSplahRegen		= m_fSplashPercent * fRegainAmount;
				List<Character>	pTeammates		= a_pContext.GetAlliesAsList(pTarget);
				foreach(Character pCharacter in pTeammates)
				{
					if(pCharacter != null)
					{
						if(pCharacter == pTarget)
						{
							continue;
						}
						
						pCharacter.RegenShield(fSplahRegen, m_bFloatText, null, null, false);
					}
				}
			}
		}
	}

	//*************
	// GetMadLibBlock
	// Retrives the info needed to evaluate a madlib string for this action.  Sets the entires in the passed in dictionary.
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_char)
	{
		float		fAmount		= m_MinAmount;
		
		// scale the heal needed by power.
		if (m_bApplyPowerScale)
		{
			float		fPower		= Mathf.Max(1.0f, a_char.GetAttribute(AttributeType.POWER));
			fAmount				*= fPower;
		}

		AddToDict(ref a_dict, fAmount);
	}

	//*************
	// GetMadLibBlock
	// Retrives the info needed to evaluate a madlib string for this action.  Sets the entires in the passed in dictionary.
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes)
	{
		float	fAmount		= m_MinAmount;
		if (m_bApplyPowerScale)
		{
			fAmount			*= a_attributes.m_power;
		}
		
		AddToDict(ref a_dict, fAmount);
	}

	//*************
	// AddToDict
	private void AddToDict(ref Dictionary<string, float> a_dict, float a_amount)
	{
		a_amount += m_StaticAmount;
		
		// Round to the nearest integer.
		a_amount = Mathf.Round(a_amount);
		
		AddToDict(a_dict, "RegenShield",		a_amount);
		AddToDict(a_dict, "SplashRegenShield",	m_fSplashPercent * a_amount);
	}
}
