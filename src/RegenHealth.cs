using UnityEngine;
using System.Collections.Generic;

// heals the user by the given amount.
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class RegenHealth : AbilityAction
{
	public enum HealOptions
	{
		NO_RAISE,
		RAISE_ON_BOOST,
		RAISE_ALWAYS,
	}

	public bool				m_bAffectTarget			= true;		// if true apply to target, otherwise is self healing.
	public bool				m_bPercent				= false;	// if true heal a percentage instead of a flat amount.
	public bool				m_bApplyPowerScale		= true;		// if true scale this amount by the actor's power.
	public bool				m_bApplyAbilityScale	= true;		// if true scale the recovered amount by the ability's scale.
	public DataPointRef		m_MinAmount				= 1.0f;		// Minimum amount of healing to apply. May be controlled through the script tables.
	public DataPointRef		m_StaticAmount			= 0.0f;		// The static amount to apply to healing. May be controlled through the script tables.
	public DataPointRef		m_RandomAmount			= 0.0f;		// Amount in range [0,m_RandomAmount] to add to healing. May be controlled through the script tables.
	[Tooltip("Percent (0 to 1) of healing to apply to ally characters.")]
	public DataPointRef		m_fSplashPercent		= 0.0f;		// Percent of healing to apply to this character's teammates.
	public bool 			m_bFloatText			= true;		// Display floating text?
	public HealOptions		m_HealOptions;						// How to raise from death if regen amount is enough.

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
			
			// if percentage base adjust to take it off of each person's maximum health.
			if (m_bPercent)
			{
				fRegainAmount			= pTarget.GetAttribute(AttributeType.HEALTH) * fRegainAmount;
			}
			
			// Round to the nearest integer.
			fRegainAmount				= Mathf.Round(fRegainAmount);
			
			// Determine if we should heal a dead player. Use battle options over the heal on boost setting if it's more open.
			// For instance - consumable can use RAISE_ALWAYS on heal where when boosted might be just RAISE_ON_BOOST.
			bool	bHealWhenBoosted		= false;
			if(m_HealOptions == HealOptions.RAISE_ALWAYS)
			{
				bHealWhenBoosted = true;
			}
			else if(m_HealOptions == HealOptions.RAISE_ON_BOOST)
			{
				bHealWhenBoosted = a_pContext.m_isBoosted;
			}
				
			// Apply health regeneration.
			if(bHealWhenBoosted)
			{
				pTarget.HealDamage(fRegainAmount, m_bFloatText, null, null);
			}
			else if(pTarget.IsAlive())
			{
				pTarget.HealDamage(fRegainAmount, m_bFloatText, null, null);
			}
			
			// heal allies if there's a splash amount.
			if(m_fSplashPercent != 0.0f)
			{
				float			fSplahHeal		= m_fSplashPercent * fRegainAmount;
				List<Character>	pTeammates		= a_pContext.GetAlliesAsList(pTarget);
				foreach(Character pCharacter in pTeammates)
				{
					if(pCharacter != null)
					{
						if(pCharacter == pTarget)
						{
							continue;
						}
						if(bHealWhenBoosted)
						{
							pCharacter.HealDamage(fSplahHeal, m_bFloatText, null, null);
						}
						else if(pCharacter.IsAlive())
						{
							pCharacter.HealDamage(fSplahHeal, m_bFloatText, null, null);
						}
					}
				}
			}
		}
	}

	//*************
	// GetMadLibBlock
	// Retrives the info needed to evaluate a madlib string for this action.  Sets the entires in the passed in dictionary.
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_user)
	{
		float		fAmount		= m_MinAmount + Random.Range(0.0f, m_RandomAmount);
		
		// scale the heal needed by power.
		if (m_bApplyPowerScale)
		{
			float		fPower		= Mathf.Max(1.0f, a_user.GetAttribute(AttributeType.POWER));
			fAmount				*= fPower;
		}

		AddToDict(ref a_dict, fAmount);
	}

	//*************
	// GetMadLibBlock
	// Retrives the info needed to evaluate a madlib string for this action.  Sets the entires in the passed in dictionary.
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes)
	{
		float	fAmount		= m_MinAmount + Random.Range(0.0f, m_RandomAmount);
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

		AddToDict(a_dict, "RegenHealth",		a_amount);
		AddToDict(a_dict, "SplashRegenHealth",	m_fSplashPercent * a_amount);
	}
}
