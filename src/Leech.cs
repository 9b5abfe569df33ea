/*
 * Gives a share of a leech amount back as health and as shield to the user, the team or the
 * weakest ally, and attaches an optional effect to each one served. Each share is a percentage
 * field plus the user's matching attribute, and a zero total skips that part.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class Leech : AbilityAction
{
	public bool m_bTeamLeech;
	[Tooltip("Applies leeched amount to the ally with the least health/shield. This is ignored if 'Team Leech' is true.")]
	public bool m_bSmartLeech;
	
	[TemplateIDField(typeof(GameObject), "Leech effect", "Leech Effect.")]
	public int m_LeechEffectTID;
	public float m_LeechAmount;
	public DataPointRef m_fLeechHealthAmount = 0.0f;  // % based. leech from damage done. Lifesteal
	public DataPointRef m_fLeechShieldAmount = 0.0f; // % based.	
	public bool m_bFloatText = true;
	
	public RegenHealth.HealOptions m_HealOptions;

	GameObject   GetLeechEffect()
	{
		// A template ID of 0 means no effect, so both execution and caching skip it.
		if ( m_LeechEffectTID == 0 )
		{
			return null;	
		}

		return AssetCacher.Instance().CacheAsset( m_LeechEffectTID, 1, AssetCacher.FlushMethod.Remove );
	}
	
	
	public override void CacheGameObjects()
	{
		GameObject temp = GetLeechEffect();
		if ( temp != null )
		{
			// The instance is made and destroyed at once; only the asset's load through the cache
			// is kept.
			GameObject instance = GameObject.Instantiate( temp ) as GameObject;
			if ( instance != null )
			{
				GameObject.DestroyImmediate( instance );
			}
		}
	}		
	
	public override void OnExecute(AbilityContext a_pContext)
	{
		Character user = a_pContext.m_pUserOfAbility;
		if ( user == null )
		{
			throw new Exception( "User object is missing Character component." );
		}
		
		bool regenHealth = false;
		// Options other than these two leave dead targets unhealed.
		if (m_HealOptions == RegenHealth.HealOptions.RAISE_ALWAYS)
		{
			regenHealth = true;
		}
		else if (m_HealOptions == RegenHealth.HealOptions.RAISE_ON_BOOST)
		{
			regenHealth = a_pContext.m_isBoosted;
		}

			
		GameObject healEffect = GetLeechEffect();
		// For example 0.2 plus a LEECH_LIFE attribute of 0.1 gives 0.3, so a leech amount of 100
		// heals each target by 30.
		float fLeechHealthAttribute = m_fLeechHealthAmount + user.GetAttribute(AttributeType.LEECH_LIFE, true);
		if (fLeechHealthAttribute != 0)
		{
			// Team Leech wins over Smart Leech when both are set.
			LeechDonee howToLeech = m_bTeamLeech ? LeechDonee.Team : (m_bSmartLeech ? LeechDonee.LeastHealth : LeechDonee.Self);
			List<Character> targets = a_pContext.GetLeechTargets(user, howToLeech, LeechType.Health);
			foreach (Character target in targets)
			{
				// Dead targets are healed only when the heal options allow raising them.
				if (target.IsAlive() || regenHealth)
				{
					target.HealDamage(m_LeechAmount * fLeechHealthAttribute, m_bFloatText, null, null);
			
					if (healEffect != null)
					{
						CreateEffect(target, healEffect);
					}
				}
			}
		}
		
		float fLeechShieldAttribute = m_fLeechShieldAmount + user.GetAttribute(AttributeType.LEECH_SHIELD, true);
		if (fLeechShieldAttribute != 0)
		{
			LeechDonee howToLeech = m_bTeamLeech ? LeechDonee.Team : (m_bSmartLeech ? LeechDonee.LeastHealth : LeechDonee.Self);
			List<Character> targets = a_pContext.GetLeechTargets(user, howToLeech, LeechType.Shield);
			foreach (Character target in targets)
			{		
				float amount = m_LeechAmount * fLeechShieldAttribute;
				
				// Shields only go to living targets, whatever the heal options say.
				if (target.IsAlive())
				{
					target.RegenShield(amount, m_bFloatText, null, null, false);
				
					if (healEffect != null)
					{
						CreateEffect(target, healEffect);
					}
				}
			}
		}
	}
	
	public void CreateEffect (Character a_pTarget, GameObject a_pEffect ) 
    {
		if ( a_pEffect == null )
		{
			return;	
		}

		GameObject instance = GameObject.Instantiate( a_pEffect ) as GameObject;

		// The effect follows the body when there is one, else the character itself; passing false
		// keeps the effect's local offsets relative to its new parent.
		if ( a_pTarget.m_pBody != null )
		{
			instance.transform.SetParent( a_pTarget.m_pBody.transform, false );
		}
		else
		{
			instance.transform.SetParent( a_pTarget.transform, false );
		}

		CheckEffectOrdering(instance);
	}
}
