using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents an attack that has it's attack amount defined by the target's health percentage.
/// </summary>
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class PercentageBasedAttack : AbilityAction
{
	public enum PercentageType
	{
		DAMAGETOPERCENT,	// deals damage to target such that it's health equals a percent of it's maximum health.
		DAMAGEBYPERCENT,	// deals damage as a percent of the target's maximum health.
	}

	public PercentageType	m_ePercentageType;							// Type of percentage calc to use.
	public AttackType		m_eAttackType		= AttackType.ENERGY;	// Type of attack this is.
	public float			m_fPercentage		= 0.1f;					// Attack amount in percent.
	public bool				m_UseNextLeechAction = false;				// Sets the leech action parameters to match the values of the next leech action in the queue.
	public bool				m_bTeamLeech		= false;				// True if leeched amounts should be applied to ally that did not make the attack.
	[Tooltip("Applies leeched amount to the ally with the least health/shield. This is ignored if 'Team Leech' is true.")]
	public bool				m_bSmartLeech		= false;				// Applies leeched amount to the ally with the least health/shield. This is ignored if 'Team Leech' is true.
	public DataPointRef		m_fAdditionalMiss	= 0.0f;					// Additional multiplier to apply to the user's miss chance calculation when rolling.
	public DataPointRef		m_MinAmount			= 0.0f;					// Minimum amount of attack. May be controlled through the script tables.
	public DataPointRef		m_StaticAmount		= 0.0f;					// The static amount to apply to attack. This will not be effected by power or character level scale.  May be controlled through the script tables.
	public DataPointRef		m_RandomAmount		= 0.0f;					// Amount in range [0,m_RandomAmount] to add to the attack.  May be controlled through the script tables.
	[TemplateIDFieldAttribute(typeof(GameObject), "Miss effect", "Miss Effect.")]
	public int				m_MissEffectTID		= 0;					// Miss effect to play.
	[TemplateIDFieldAttribute(typeof(GameObject), "hit effect", "hit Effect.")]
	public int				m_HitEffectTID		= 0;					// Hit effect to play.
	[TemplateIDFieldAttribute(typeof(GameObject), "crit effect", "crit Effect.")]
	public int				m_CritEffectTID		= 0;					// Crit effect to play.
	[TemplateIDFieldAttribute(typeof(GameObject), "hit effect 2", "hit Effect 2.")]
	public int				m_HitEffect2TID		= 0;					// Hit effect to play.
	[TemplateIDFieldAttribute(typeof(GameObject), "crit effect 2", "crit Effect 2.")]
	public int				m_CritEffect2TID	= 0;					// Crit effect to play.
	[TemplateIDFieldAttribute(typeof(GameObject), "leech effect", "leech effect.")]
	public int				m_LeechEffectTID	= 0;					// Leech effect to play.
	public bool				m_bEnableLeech		= true;					// Enable Leech.
	public DataPointRef		m_fLeechHealthAmount= 0f;					// Percent of leeched damage applied to caster's health.
	public DataPointRef		m_fLeechShieldAmount= 0f;					// Percent of leeched damage applied to caster's shields.
	[Tooltip("Percent (0 to 1) of damage to apply to ally characters.")]
	public DataPointRef		m_fSplashPercent	= 0f;					// Percent of damage to apply to this character's teammates.
	private AttackResult	m_attackResult		= AttackResult.MISS;	// The result of the attack roll.
	public bool				m_canNotCrit		= false;				// If true the attack cannot crit.
	public bool				m_canNotReflect		= false;				// If true ignore reflect if the attack hits.
	public bool				m_bFloatText		= true;					// Display floating text?
	public FloatText.FloatTextAnchor	m_FloatTextAnchor	= FloatText.FloatTextAnchor.UpperCenter;	// Where to anchor the floating text.
	public RegenHealth.HealOptions m_HealOptions;						// How to handle if healing will raise the target from death.


	//*************
	// GetMissEffect
	// Retreives the miss effect while also creating a copy in memory if the form is in the database. 
	private GameObject GetMissEffect()
	{
		if (m_MissEffectTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_MissEffectTID, AdvAssetTracker.CacheState.CACHE_STAY, AssetCacher.FlushMethod.Remove);
	}
	//*************
	// GetHitEffect
	// Retreives the hit effect while also creating a copy in memory if the form is in the database. 
	private GameObject GetHitEffect()
	{
		if (m_HitEffectTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_HitEffectTID, AdvAssetTracker.CacheState.CACHE_STAY, AssetCacher.FlushMethod.Remove);
	}
	//*************
	// GetCritEffect
	// Retreives the crit effect while also creating a copy in memory if the form is in the database. 
	private GameObject GetCritEffect()
	{
		if (m_CritEffectTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_CritEffectTID, AdvAssetTracker.CacheState.CACHE_STAY, AssetCacher.FlushMethod.Remove);
	}
	//*************
	// GetHitEffect2
	// Retreives the second hit effect while also creating a copy in memory if the form is in the database. 
	private GameObject GetHitEffect2()
	{
		if (m_HitEffect2TID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_HitEffect2TID, AdvAssetTracker.CacheState.CACHE_STAY, AssetCacher.FlushMethod.Remove);
	}
	//*************
	// GetCritEffect2
	// Retreives the second crit effect while also creating a copy in memory if the form is in the database. 
	private GameObject GetCritEffect2()
	{
		if (m_CritEffect2TID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_CritEffect2TID, AdvAssetTracker.CacheState.CACHE_STAY, AssetCacher.FlushMethod.Remove);
	}
	//*************
	// GetLeechEffect
	// Retreives the leech effect for this attack while also creating a copy in memory if the form is in the database. 
	private GameObject GetLeechEffect()
	{
		if (m_LeechEffectTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_LeechEffectTID, AdvAssetTracker.CacheState.CACHE_STAY, AssetCacher.FlushMethod.Remove);
	}
	
	//*************
	// CacheGameObjects
	// Makes sure CreateEffect doesn't hitch.
	public override void CacheGameObjects()
	{
		GameObject pGO = GetMissEffect();
		if (pGO != null)
		{
			GameObject pEffect = Object.Instantiate(pGO) as GameObject;
			if (pEffect != null)
			{
				Object.DestroyImmediate(pEffect);
			}
		}
		
		pGO = GetHitEffect();
		if (pGO != null)
		{
			GameObject pEffect = Object.Instantiate(pGO) as GameObject;
			if (pEffect != null)
			{
				Object.DestroyImmediate(pEffect);
			}
		}
		
		pGO = GetCritEffect();
		if (pGO != null)
		{
			GameObject pEffect = Object.Instantiate(pGO) as GameObject;
			if (pEffect != null)
			{
				Object.DestroyImmediate(pEffect);
			}
		}

		pGO = GetHitEffect2();
		if (pGO != null)
		{
			GameObject pEffect = Object.Instantiate(pGO) as GameObject;
			if (pEffect != null)
			{
				Object.DestroyImmediate(pEffect);
			}
		}

		pGO = GetCritEffect2();
		if (pGO != null)
		{
			GameObject pEffect = Object.Instantiate(pGO) as GameObject;
			if (pEffect != null)
			{
				Object.DestroyImmediate(pEffect);
			}
		}

		pGO = GetLeechEffect();
		if (pGO != null)
		{
			GameObject pEffect = Object.Instantiate(pGO) as GameObject;
			if (pEffect != null)
			{
				Object.DestroyImmediate(pEffect);
			}
		}
	}
	
	//*************
	// OnExecute
	// Performs this ability.
	public override void OnExecute(AbilityContext a_pContext)
	{
		Character pUser = a_pContext.m_pUserOfAbility;
		if (pUser == null)
		{
			throw new System.Exception("User object is missing Character component.");
		}
		
		// modify attacker's miss chance by the miss amount.
		if(m_fAdditionalMiss > 0.0f)
		{
			pUser.BuffAttribute(AttributeType.ACCURACY, -m_fAdditionalMiss);
		}
		
		// Get all the targets.
		Character[] pTargets = GetTargetCharacters(a_pContext, true, true);
		
		// set if this attack should be using the heal on boost reflect functionality.
		bool				bHealWhenBoosted	= false;
		if(m_HealOptions == RegenHealth.HealOptions.RAISE_ALWAYS)
		{
			bHealWhenBoosted = true;
		}
		else if(m_HealOptions == RegenHealth.HealOptions.RAISE_ON_BOOST)
		{
			bHealWhenBoosted = a_pContext.m_isBoosted;
		}
		
		// what attriubte to use for reflect calc?
		AttributeType		eReflectAttType		= AttributeType.REFLECT_ENERGY;
		switch(m_eAttackType)
		{
		case AttackType.ENERGY:
			eReflectAttType = AttributeType.REFLECT_ENERGY;
			break;
		case AttackType.PHYSICAL:
			eReflectAttType = AttributeType.REFLECT_PHYSICAL;
			break;
		case AttackType.SHIELD:
			eReflectAttType = AttributeType.REFLECT_SHIELD;
			break;
		}
		
		// Cycle through a roll a result for each valid target.
		bool				bCrittedSomething	= false;	// Flag that is set if this attack has crited against anyone.
		GameObject			pLeechEffect		= GetLeechEffect();		// get the leech effect.
		float				fNextLeechAmount	= 0.0f;		// Total damage passed on to the next leech action.
		m_attackResult								= AttackResult.MISS;
		foreach(Character pTarget in pTargets)
		{
			// Check to see if we should apply the crit multiplier.
			float				fCritMultiplier		= 0.0f;
			if (m_eAttackType == AttackType.ENERGY &&
			    pTarget.CurrentShield <= 0.0f)
			{
				fCritMultiplier = GlobalRules.Instance().m_fNoShieldCritBuff;
				if (fCritMultiplier > 0.0f)
				{
					pUser.BuffAttribute(AttributeType.CRIT, fCritMultiplier);
				}
			}

			// Call the attack roll.
			AttackResult		eResult				= pUser.RollAttack(pTarget, m_bFloatText, m_FloatTextAnchor);
			if (eResult != AttackResult.MISS)
			{
				m_attackResult						= eResult;
			}

			// Generate the results effect.
			CreateEffect(pTarget, eResult);
			
			// Flag that we actually did some crit to trigger the screen shake effect.
			if(!m_canNotCrit)
			{
				bCrittedSomething						|= (eResult == AttackResult.CRIT);
			}
			
			// Apply results if hit or crit.
			if(eResult != AttackResult.MISS)
			{
				// Get the random bonus.
				float			fAmount				= Random.Range(0.0f, m_RandomAmount);

				// Get the target's health.
				float			fTargetHealth		= pTarget.CurrentHealth;
				
				if (m_ePercentageType == PercentageType.DAMAGETOPERCENT)
				{
					// Calculate the damage needed to match health to percent.
					float			fTargetMaxHealth	= pTarget.GetAttribute(AttributeType.HEALTH);
					float			fHealthToBe			= fTargetHealth - fTargetMaxHealth * m_fPercentage;
					if (fHealthToBe < 0.0f)
					{
						fHealthToBe						= 0.0f;
					}
					fAmount								+= fHealthToBe;
				}
				else
				{
					// Calculate the damage as a percent of the target's health.
					float			fTargetMaxHealth	= pTarget.GetAttribute(AttributeType.HEALTH);
					float			fDamage				= fTargetMaxHealth * m_fPercentage;
					fAmount								+= fDamage;
				}

				fAmount = Mathf.Max((float)m_MinAmount, fAmount);
				fAmount									+= m_StaticAmount;

				// Round to the nearest integer.
				fAmount									= Mathf.Round(fAmount);
				
				// Apply damage to target.
				float			fShield				= pTarget.CurrentShield;
				pTarget.TakeDamage(fAmount, m_eAttackType, pUser.gameObject, eResult, null, null, true, false, true);
				
				// Apply Leech.
				if (m_bEnableLeech)
				{
					if (!m_UseNextLeechAction)
					{
						// get the leech values for both shield and health.
						float			fHealth				= m_fLeechHealthAmount + pUser.GetAttribute(AttributeType.LEECH_LIFE, true);
						float			fShields			= m_fLeechShieldAmount + pUser.GetAttribute(AttributeType.LEECH_SHIELD, true);

						// Apply health leech.
						if (fHealth != 0.0f)
						{							
							LeechDonee		eLeechTeam	= (m_bTeamLeech ? LeechDonee.Team : m_bSmartLeech ? LeechDonee.LeastHealth : LeechDonee.Self);
							List<Character>	pLeechOn	= a_pContext.GetLeechTargets(pUser, eLeechTeam, LeechType.Health);

							foreach(Character pLeech in pLeechOn)
							{
								// don't apply healing to something dead unless the flag has been set.
								if (pLeech.IsAlive() || bHealWhenBoosted)
								{
									pLeech.HealDamage(fAmount * fHealth, m_bFloatText, null, null);
									CreateEffect(pLeech, pLeechEffect);
								}
							}
						}
						
						// apply shield leech.
						if (fShields != 0.0f)
						{
							LeechDonee		eLeechTeam	= (m_bTeamLeech ? LeechDonee.Team : m_bSmartLeech ? LeechDonee.LeastHealth : LeechDonee.Self);
							List<Character>	pLeechOn	= a_pContext.GetLeechTargets(pUser, eLeechTeam, LeechType.Shield);
							
							foreach(Character pLeech in pLeechOn)
							{
								//RegenAmount = modifier value * damage dealt to that character
								float regenAmount = fAmount * fShields;
								//the amount of damage you do cannot exceed the targets armor
								if(fAmount > fShield)
								{
									//set the regen amount to the targets armor * modifier
									regenAmount = fShield * fShields;
								}
								
								// don't apply shield to something dead.
								if (pLeech.IsAlive())
								{
									pLeech.RegenShield(regenAmount, m_bFloatText, null, null, false);
									CreateEffect(pLeech, pLeechEffect);
								}
							}
						}
					}
					else
					{
						// get the index of this leech action.
						int					iIndex				= -1;
						for (int i = 0; i < a_pContext.m_PendingActions.Count && iIndex < 0; ++i)
						{
							if(a_pContext.m_PendingActions[i] == this)
							{
								iIndex = i;
							}
						}
						
						// didn't find the index, bail.
						if (iIndex >= 0)
						{
							// search until we find a leech action.
							Leech		pLeech		= null;
							for (int i = iIndex; i < a_pContext.m_PendingActions.Count && pLeech == null; ++i)
							{
								AbilityAction	pAction	= a_pContext.m_PendingActions[i];
								Leech			pCast	= pAction as Leech;
								if(pCast != null)
								{
									pLeech = pCast;
								}
							}
							
							// did we find one match it's effects to ours.
							if (pLeech != null)
							{
								pLeech.m_bTeamLeech				= m_bTeamLeech;
								pLeech.m_bSmartLeech			= m_bSmartLeech;
								pLeech.m_fLeechHealthAmount		= m_fLeechHealthAmount;
								pLeech.m_fLeechShieldAmount		= m_fLeechShieldAmount;
								pLeech.m_LeechEffectTID			= m_LeechEffectTID;
								pLeech.m_bFloatText				= m_bFloatText;
								fNextLeechAmount				+= fAmount;
								pLeech.m_LeechAmount			= fNextLeechAmount;
								pLeech.m_HealOptions			= m_HealOptions;
							}
						}
					}
				}
				
				// Apply Splash.
				if (m_fSplashPercent > 0.0f)
				{
					float			fSplashAmount		= m_fSplashPercent * fAmount;
					List<Character>	pTeammates			= a_pContext.GetAlliesAsList(pTarget);
					foreach(Character pCharacter in pTeammates)
					{
						if(pCharacter != null && pCharacter.IsAlive() == true)
						{
							if(pCharacter == pTarget)
							{
								continue;
							}
							pCharacter.TakeDamage(fSplashAmount, m_eAttackType, pUser.gameObject, eResult, null, null, true, false, true);
							CreateEffect(pCharacter, eResult);
						}
					}
				}
				
				// Only a target that is still alive and able to counter may counter attack.
				if (pTarget.IsAlive() && !pTarget.IsStunned() && pTarget.m_nEnableCounterAttack > 0
				    && !pUser.IsCounterAttacking)
				{
					TurnManager.sm_Instance.AddCounterAttack(pTarget, pUser);
				}
				
				// Handle reflect. Any and all results of this are handled in TakeDamage methods below.  Will potentially cause 
				// recursion.
				float			fReflectMultiplier	= pTarget.GetAttribute(eReflectAttType);
				float			fReflectAmount		= fAmount * fReflectMultiplier;
				if (!m_canNotReflect &&
				    fReflectAmount > 0.0f)
				{
					pUser.TakeDamage(fReflectAmount, pTarget.GetReflectAttackType(), pTarget.gameObject,
					                 AttackResult.HIT, null, null, false, false, true);
				}
			}
			
			
			// remove buff if it's still in effect.
			if(fCritMultiplier > 0.0f)
			{
				pUser.BuffAttribute(AttributeType.CRIT, -fCritMultiplier);
			}
		}
		
		// remove buff if it's still in effect.
		if(m_fAdditionalMiss > 0.0f)
		{
			pUser.BuffAttribute(AttributeType.ACCURACY, m_fAdditionalMiss);
		}
		
		if(bCrittedSomething)
		{
			TurnManager.sm_Instance.ShakeCameraStart(5f, 0.0f, 0.5f, TurnManager.CameraShake.TOP);
		}
		
		// So we can keep track of shooting through cover.
		m_success = (m_attackResult != AttackResult.MISS);
	}
	
	//*************
	// CreateEffect
	// Creates the hit/miss effect on the target passed in.
	public void CreateEffect(Character a_pTarget, AttackResult a_eResult)
	{
		GameObject			pEffectBase			= null;
		GameObject			pEffectAttacked		= null;
		GameObject			pMissEffect			= GetMissEffect();
		GameObject			pHitEffect			= GetHitEffect();
		GameObject			pCritEffect			= GetCritEffect();
		GameObject			pHitEffect2			= GetHitEffect2();
		GameObject			pCritEffect2		= GetCritEffect2();

		bool				bCheckAttacked		= false;
		switch(a_eResult)
		{
		case AttackResult.MISS:
			pEffectBase				= pMissEffect;
			break;
		case AttackResult.HIT:
			pEffectBase				= pHitEffect;
			pEffectAttacked			= pHitEffect2;
			bCheckAttacked			= true;
			break;
		case AttackResult.CRIT:
			pEffectBase				= pCritEffect;
			pEffectAttacked			= pCritEffect2;
			bCheckAttacked			= true;
			break;
		}
		
		// check the target's self-buff effects, if there's an attacked effect set use that.
		if(bCheckAttacked)
		{
			GameObject				pAttackedEffect		= null;
			
			// Check the attacked effects.
			pAttackedEffect = GetAttackedEffect(a_pTarget.m_Buffs);

			// If we didn't find a buff effectt check the debuffs.
			if(pAttackedEffect == null)
			{
				pAttackedEffect = GetAttackedEffect(a_pTarget.m_Debuffs);
			}
			
			if(pAttackedEffect != null)
			{
				CreateEffect(a_pTarget, pAttackedEffect);
			}
		}
		
		// play it.
		CreateEffect(a_pTarget, pEffectBase);
		if(pEffectAttacked != null)
		{
			CreateEffect(a_pTarget, pEffectAttacked);
		}
	}

	/// <summary>
	/// Gets the attacked effect from the buff list.
	/// </summary>
	private GameObject GetAttackedEffect(List<Buff.Instance> a_buffList)
	{
		GameObject effect = null;
		
		// Cycle through the buff effecst and see if there's an attacked effect.
		for (int i = 0; i < a_buffList.Count && effect == null; i++)
		{
			Buff.Instance	pInst		= a_buffList[i];
			if(pInst == null ||
			   pInst.m_pBuff == null)
			{
				continue;
			}
			
			// get the attacked from the instance.
			effect = pInst.m_pBuff.GetAttackedEffect();
		}
		return effect;
	}

	//*************
	// CreateEffect
	// Creates the hit/miss effect on the target passed in.
	public void CreateEffect(Character a_pTarget, GameObject a_pEffect)
	{
		if(a_pEffect != null)
		{
			GameObject				pNewEffect		= Object.Instantiate(a_pEffect) as GameObject;
			if(a_pTarget.m_pBody != null)
			{
				pNewEffect.transform.SetParent(a_pTarget.m_pBody.transform, false);
			}
			else
			{
				pNewEffect.transform.SetParent(a_pTarget.transform, false);
			}
			CheckEffectOrdering(pNewEffect);
		}
	}
	
	//*************
	// GetMadLibBlock
	// Retrives the info needed to evaluate a madlib string for this action.  Sets the entires in the passed in dictionary.
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_char)
	{
		float	fAmount		= m_MinAmount;
		fAmount				*= CharacterHelper.GetHitModifier(AttackResult.HIT);
		
		AddToDict(ref a_dict, fAmount);
	}
	
	//*************
	// GetMadLibBlock
	// Retrives the info needed to evaluate a madlib string for this action.  Sets the entires in the passed in dictionary.
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes)
	{
		float	fAmount		= m_MinAmount;
		
		AddToDict(ref a_dict, fAmount);
	}
	
	//*************
	// AddToDict
	private void AddToDict(ref Dictionary<string, float> a_dict, float a_amount)
	{
		a_amount += m_StaticAmount;
		
		// Round to the nearest integer.
		a_amount = Mathf.Round(a_amount);

		AddToDict(a_dict, "AtkDmg",		a_amount);
		AddToDict(a_dict, "SplashDmg",	m_fSplashPercent * a_amount);
	}
}
