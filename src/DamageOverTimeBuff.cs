/*
 * Deals damage to the target each turn, scaled by the origin's cached power and the instance
 * scale. It can also return a share of the damage actually taken to the origin as health or
 * shield. ApplyBuff and UpdateBuff both route into DoApplyUpdatedShared, which also spawns an
 * optional hit effect on the target's body. The GetMadLibBlock overloads estimate the same amount
 * for description text under the DOTDmg key, using the midpoint of the random range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamageOverTimeBuff : Buff
{
	public AttackType m_AttackType;

	public bool m_bApplyPowerScale = true;

	public DataPointRef m_MinAmount = 0f;

	/// <summary>
	/// Upper bound of the random extra added to m_MinAmount. Each tick rolls a value between 0 and
	/// this bound.
	/// </summary>
	public DataPointRef m_RandomAmount = 0f;

	/// <summary>
	/// Fraction of the damage taken that is returned to the origin as health. A value of 0 or less
	/// disables it. m_fLeechShieldAmount works the same way for shield.
	/// </summary>
	public DataPointRef m_fLeechHealthAmount = 0f;

	public DataPointRef m_fLeechShieldAmount = 0f;

	public bool m_bFloatText = true;

	[TemplateIDField(typeof(GameObject), "hit effect", "hit Effect.")]
	public int m_HitEffectTID;

	/// <summary>
	/// A template ID of 0 means no hit effect is configured.
	/// </summary>
	private GameObject GetHitEffect()
	{
		if (m_HitEffectTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_HitEffectTID, 1, AssetCacher.FlushMethod.Remove);
	}

	/// <summary>
	/// Does the same instantiate-and-destroy pass as the base method, for the hit effect as well.
	/// </summary>
	public override void CacheGameObjects()
	{
		base.CacheGameObjects();
		GameObject effect = GetHitEffect();
		if (effect != null)
		{
			GameObject instance = UnityEngine.Object.Instantiate(effect) as GameObject;
			if (instance != null)
			{
				UnityEngine.Object.DestroyImmediate(instance);
			}
		}
	}

	public override bool IsDebuff()
	{
		return true;
	}

	/// <summary>
	/// Example: min 10, random 4, power 2 and scale 0.5 give (10 to 14) × 2 × 0.5, which is 10 to
	/// 14 damage.
	/// </summary>
	private void DoApplyUpdatedShared(Instance a_pInstance)
	{
		// Once no enemy is alive, the tick does nothing: no damage, leech or effect.
		if (!TurnManager.sm_Instance.IsEnemyPartyAlive())
		{
			return;
		}
		float a_fDamage = (float)m_MinAmount + UnityEngine.Random.Range(0f, (float)m_RandomAmount);
		if (m_bApplyPowerScale)
		{
			a_fDamage *= a_pInstance.GetOriginCharPower();
		}
		a_fDamage *= a_pInstance.m_fScale;
		Sprite reoccuringSprite = GetReoccuringSprite();
		// Without a reoccuring sprite, the overload that takes two trailing nulls is used; with
		// one, the sprite overload is used.
		float damageTaken = ((reoccuringSprite == null) ? a_pInstance.m_pTarget.TakeDamage(a_fDamage, m_AttackType, (a_pInstance.m_pOrigin == null) ? null : a_pInstance.m_pOrigin.gameObject, AttackResult.HIT, null, null) : a_pInstance.m_pTarget.TakeDamage(a_fDamage, m_AttackType, (a_pInstance.m_pOrigin == null) ? null : a_pInstance.m_pOrigin.gameObject, AttackResult.HIT, reoccuringSprite));
		// Leech uses the value TakeDamage returns, not the requested damage. If 8 damage lands and
		// leech is 0.25, the origin heals 2.
		if ((float)m_fLeechHealthAmount > 0f && a_pInstance.m_pOrigin != null)
		{
			if (m_sName != null && !string.IsNullOrEmpty(m_sName.Text) && !string.IsNullOrEmpty(m_sName.Key) && m_sName.Key.CompareTo("??NO_LOCALIZATION_KEY??") != 0)
			{
				a_pInstance.m_pOrigin.HealDamage(damageTaken * (float)m_fLeechHealthAmount, m_bFloatText, GetReoccuringSprite(), m_sName.Text);
			}
			else
			{
				a_pInstance.m_pOrigin.HealDamage(damageTaken * (float)m_fLeechHealthAmount, m_bFloatText);
			}
		}
		if ((float)m_fLeechShieldAmount > 0f && a_pInstance.m_pOrigin != null)
		{
			if (m_sName != null && !string.IsNullOrEmpty(m_sName.Text) && !string.IsNullOrEmpty(m_sName.Key) && m_sName.Key.CompareTo("??NO_LOCALIZATION_KEY??") != 0)
			{
				a_pInstance.m_pOrigin.RegenShield(damageTaken * (float)m_fLeechShieldAmount, m_bFloatText, GetReoccuringSprite(), m_sName.Text);
			}
			else
			{
				a_pInstance.m_pOrigin.RegenShield(damageTaken * (float)m_fLeechShieldAmount, m_bFloatText);
			}
		}
		GameObject hitEffect = GetHitEffect();
		if (hitEffect != null)
		{
			GameObject effectObject = UnityEngine.Object.Instantiate(hitEffect) as GameObject;
			// Passing false keeps the effect's local transform, so it sits relative to the
			// target's body.
			effectObject.transform.SetParent(a_pInstance.m_pTarget.m_pBody.transform, false);
			CheckEffectOrdering(effectObject);
		}
	}

	public override void ApplyBuff(Instance a_pInstance)
	{
		// This class returns false from IsAppliedImmediately, so no damage is dealt here unless a
		// subclass overrides it again. The first damage comes from UpdateBuff.
		if (IsAppliedImmediately())
		{
			DoApplyUpdatedShared(a_pInstance);
		}
		if (m_bFloatText && ShouldSpawnText(SpawnTextType.Apply))
		{
			SpawnReoccuringText(a_pInstance, true);
		}
	}

	public override bool IsAppliedImmediately()
	{
		return false;
	}

	public override void UpdateBuff(Instance a_pInstance)
	{
		DoApplyUpdatedShared(a_pInstance);
		if (!m_bFloatText && ShouldSpawnText(SpawnTextType.Update))
		{
			SpawnReoccuringText(a_pInstance, false);
		}
	}

	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_char, Instance a_Instance)
	{
		base.GetMadLibBlock(ref a_dict, a_char, a_Instance);
		// Uses the midpoint of the roll: min 10 and random 4 give 12 before scaling.
		float amount = (float)m_MinAmount + (float)m_RandomAmount * 0.5f;
		if (m_bApplyPowerScale)
		{
			if (a_Instance != null)
			{
				amount *= a_Instance.GetOriginCharPower();
			}
			else
			{
				// Without an instance, the character's power is used, raised to at least 1.
				amount *= Mathf.Max(1f, a_char.GetAttribute(AttributeType.POWER, true));
			}
		}
		amount *= a_Instance != null ? a_Instance.m_fScale : 1f;
		AddToDict(ref a_dict, amount);
	}

	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes, Instance a_Instance)
	{
		base.GetMadLibBlock(ref a_dict, a_attributes, a_Instance);
		float amount = (float)m_MinAmount + (float)m_RandomAmount * 0.5f;
		if (m_bApplyPowerScale)
		{
			if (a_Instance != null)
			{
				amount *= a_Instance.GetOriginCharPower();
			}
			else
			{
				// Unlike the Character overload, m_power is used as is, with no minimum of 1.
				amount *= a_attributes.m_power;
			}
		}
		if (a_Instance != null)
		{
			amount *= a_Instance.m_fScale;
		}
		AddToDict(ref a_dict, amount);
	}

	private void AddToDict(ref Dictionary<string, float> a_dict, float a_amount)
	{
		AddToDict(a_dict, "DOTDmg", a_amount);
	}
}
