/*
 * Marks the target as stealthed through a counter that is raised once per instance and lowered on
 * revert. If the newly stealthed character is the current enemy target, TurnManager is given a
 * replacement target.
 */
using UnityEngine;
using System.Collections.Generic;

public class StealthBuff : Buff
{

    public override bool IsDebuff()
    {
        return false;
    }

    void ApplyUpdateShared(Instance a_pInstance)
    {
        // Apply and every Update pass through here, but m_bFirstApply limits the increment to one
        // per instance, matching the single decrement in RevertBuff.
        if (a_pInstance.m_bFirstApply)
        {
            a_pInstance.m_pTarget.IncrementStealthField();
            //if we stealth ourself and are the current target then choose a new one
            EnemyCharacter curTarget = TurnManager.sm_Instance.EnemyTarget;
            if (curTarget != null && curTarget == a_pInstance.m_pTarget)
            {

                List<EnemyCharacter> enemies = TurnManager.sm_Instance.EnemiesList;
                EnemyCharacter targetToSet = null;
                // Takes the first enemy in list order that is visible and alive, stopping there;
                // if none qualifies, null is passed to SetEnemyTarget.
                for (int i = 0; i < enemies.Count && targetToSet == null; i++)
                {
                    if (!enemies[i].IsHidden() && enemies[i].IsAlive())
                    {
                        targetToSet = enemies[i];
                    }
                }
                TurnManager.sm_Instance.SetEnemyTarget(targetToSet, false, true);
            }
            a_pInstance.m_bFirstApply = false;
        }
    }

    public override void ApplyBuff(Instance a_pInstance)
    {
        if (!IsAppliedImmediately())
        {
            return;
        }

        ApplyUpdateShared(a_pInstance);
        if (ShouldSpawnText(SpawnTextType.Apply))
        {
            SpawnReoccuringText(a_pInstance, true);
        }
    }

    public override void RevertBuff(Instance a_pInstance, bool a_forceOff)
    {
        a_pInstance.m_pTarget.DecrementStealthField();
    }

    public override void UpdateBuff(Instance a_pInstance)
    {
        ApplyUpdateShared(a_pInstance);

        if (ShouldSpawnText(SpawnTextType.Update))
        {
            SpawnReoccuringText(a_pInstance, false);
        }
    }
}
