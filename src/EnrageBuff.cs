/*
 * Raises the target's power in proportion to its missing health, recomputing the bonus on each
 * apply and update. An EnrageInstance remembers the bonus it last added, so each recompute first
 * takes that amount back, and RevertBuff removes exactly it.
 */
using System;
using UnityEngine;

public class EnrageBuff : Buff
{
	public class EnrageInstance : Instance
	{
		/// <summary>
		/// Power currently added to the target by this instance; RevertBuff subtracts it.
		/// </summary>
		public float m_fPowerIncrease;

		public EnrageInstance(Buff a_pBuff, Character a_pTarget, Character a_pOrigin, float a_fScale)
			: base(a_pBuff, a_pTarget, a_pOrigin, a_fScale)
		{
		}
	}

	public DataPointRef m_PowerIncreaseScale = 1f;

	public override bool IsDebuff()
	{
		return false;
	}

	/// <summary>
	/// Creates the subtype that DoApplyUpdateShared and RevertBuff require; any other instance type
	/// makes them throw.
	/// </summary>
	public override Instance AddBuff(Character a_pTarget, Character a_pOrigin, float a_fScale)
	{
		return new EnrageInstance(this, a_pTarget, a_pOrigin, a_fScale);
	}

	private void DoApplyUpdateShared(Instance a_pInstance)
	{
		EnrageInstance enrageInstance = a_pInstance as EnrageInstance;
		if (enrageInstance == null)
		{
			throw new Exception("Instance not the correct type.");
		}
		// Removing the old bonus before adding the new one keeps the bonuses from piling up across
		// turns.
		if (enrageInstance.m_fPowerIncrease > 0f)
		{
			RevertBuff(a_pInstance, false);
		}
		// Example: max health 100, current 60, scale 1 and m_PowerIncreaseScale 0.5 give a power
		// bonus of 20.
		float missingHealth = a_pInstance.m_pTarget.GetAttribute(AttributeType.HEALTH, true) - a_pInstance.m_pTarget.CurrentHealth;
		missingHealth *= a_pInstance.m_fScale;
		enrageInstance.m_fPowerIncrease = missingHealth * (float)m_PowerIncreaseScale;
		enrageInstance.m_pTarget.BuffAttribute(AttributeType.POWER, enrageInstance.m_fPowerIncrease);
	}

	public override void ApplyBuff(Instance a_pInstance)
	{
		if (IsAppliedImmediately())
		{
			DoApplyUpdateShared(a_pInstance);
			if (ShouldSpawnText(SpawnTextType.Apply))
			{
				SpawnReoccuringText(a_pInstance, true);
			}
		}
	}

	public override void UpdateBuff(Instance a_pInstance)
	{
		DoApplyUpdateShared(a_pInstance);
		if (ShouldSpawnText(SpawnTextType.Update))
		{
			SpawnReoccuringText(a_pInstance, false);
		}
	}

	/// <summary>
	/// Only a positive stored bonus is subtracted; the stored value itself is left unchanged.
	/// </summary>
	public override void RevertBuff(Instance a_pInstance, bool a_forceOff)
	{
		EnrageInstance enrageInstance = a_pInstance as EnrageInstance;
		if (enrageInstance == null)
		{
			throw new Exception("Instance not the correct type.");
		}
		if (enrageInstance.m_fPowerIncrease > 0f)
		{
			enrageInstance.m_pTarget.BuffAttribute(AttributeType.POWER, 0f - enrageInstance.m_fPowerIncrease);
		}
	}
}
