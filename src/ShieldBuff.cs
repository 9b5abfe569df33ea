/*
 * Adds the set amount, scaled by the instance, to the target's shield multiplier on apply and
 * subtracts that product on revert.
 */
using UnityEngine;

public class ShieldBuff : Buff
{
    public DataPointRef m_fAmount = 0.5f;

    public override bool IsDebuff()
    {
        // Only the sign decides debuff status, so a zero amount counts as a buff.
        return m_fAmount < 0;
    }

    public override void ApplyBuff(Instance a_pInstance)
    {
        if (!IsAppliedImmediately())
        {
            return;
        }

        float amount = m_fAmount;
        amount *= a_pInstance.m_fScale;
        a_pInstance.m_pTarget.m_fShieldScale += amount;
        if (ShouldSpawnText(SpawnTextType.Apply))
        {
            SpawnReoccuringText(a_pInstance, true);
        }
    }

    public override void RevertBuff(Instance a_pInstance, bool a_forceOff)
    {
        float amount = m_fAmount;
        amount *= a_pInstance.m_fScale;
        a_pInstance.m_pTarget.m_fShieldScale -= amount;
    }

    public override void UpdateBuff(Instance a_pInstance)
    {
        if (ShouldSpawnText(SpawnTextType.Update))
        {
            SpawnReoccuringText(a_pInstance, false);
        }
    }
}
