/*
 * Strips up to m_nMaxBuffs debuffs or buffs from the front of each target character's list. It
 * then heals or damages that target in proportion to the summed durations of what was removed.
 * Both effects scale by the user's power when m_bApplyPowerScale is set. The GetMadLibBlock
 * overloads report heal plus damage for one unit of duration under "CleanseDmg".
 */
using UnityEngine;
using System.Collections.Generic;

[PropertyFlags(PropertyFlags.PF_SAVE)]

public class Cleanse : AbilityAction 
{
    public bool m_bAffectTarget = true;
    public bool m_bAffectDebuffs = true;
    public int m_nMaxBuffs = 3;
    public DataPointRef m_fHealingPerDuration = 0f;
    public DataPointRef m_fDamagePerDuration = 0f;
    public bool m_bApplyPowerScale = true;

    public override void OnExecute( AbilityContext a_pContext )
    {
        Character pUser = a_pContext.m_pUserOfAbility;
        
        Character[] targetCharacters = GetTargetCharacters( a_pContext, m_bAffectTarget, true );

        foreach (Character pCurrTarget in targetCharacters)
        {
            int numRemoved = 0;
            int totalDuration = 0;
            // True takes from m_Debuffs and false from m_Buffs, so only one list is cleansed per
            // cast.
            List<Buff.Instance> buffList = m_bAffectDebuffs ? pCurrTarget.m_Debuffs : pCurrTarget.m_Buffs;
            // Index 0 only advances if RemoveBuff drops the instance from this list. The
            // numRemoved cap still ends the loop at m_nMaxBuffs.
            while (buffList.Count > 0 && numRemoved < m_nMaxBuffs)
            {
                Buff.Instance buffInstance = buffList[0];
                totalDuration += buffInstance.Duration;
                ++numRemoved;
                
                pCurrTarget.RemoveBuff(buffInstance.m_pBuff.gameObject, true);
            }

            // Example: removed durations 3 and 2, healing 4 and user power 1.5 give 4 * 5 * 1.5 =
            // 30 healing. A power below 1 is raised to 1.
            if ((float)m_fHealingPerDuration > 0f)
            {
                float fHealAmt = (float)m_fHealingPerDuration * totalDuration;
                if (m_bApplyPowerScale)
                {
                    float power = Mathf.Max(1, pUser.GetAttribute(AttributeType.POWER, true));
                    fHealAmt *= power;
                }

                pCurrTarget.HealDamage(fHealAmt);
            }

            // This runs independently of healing, so one cast can both heal and damage the same
            // target, with the user as damage source.
            if ((float)m_fDamagePerDuration > 0f)
            {
                float fDmgAmt = (float)m_fDamagePerDuration * totalDuration;
                if (m_bApplyPowerScale)
                {
                    float power = Mathf.Max(1, pUser.GetAttribute(AttributeType.POWER, true));
                    fDmgAmt *= power;
                }

                pCurrTarget.TakeDamage(fDmgAmt, AttackType.ENERGY, pUser.gameObject, AttackResult.HIT);
            }
        }
    }
    
    override public void GetMadLibBlock( ref Dictionary< string, float > a_dict, Character a_user )
    {
        float healAmt = ( float )m_fHealingPerDuration;
        if (m_bApplyPowerScale)
        {
            float power = Mathf.Max(1, a_user.GetAttribute(AttributeType.POWER, true));
            healAmt *= power;
        }
        
        float dmgAmt = (float)m_fDamagePerDuration;
        if (m_bApplyPowerScale)
        {
            float power = Mathf.Max(1, a_user.GetAttribute(AttributeType.POWER, true));
            dmgAmt *= power;
        }
        
        AddToDict(a_dict, "CleanseDmg", dmgAmt + healAmt);
    }

    /// <summary>
    /// Unlike the Character overload, m_power is used unclamped here, so a power below 1 lowers the
    /// reported value.
    /// </summary>
    override public void GetMadLibBlock( ref Dictionary< string, float > a_dict, CoreAttributes a_attributes )
    {
        float healAmt = ( float )m_fHealingPerDuration;
        if (m_bApplyPowerScale)
        {
            healAmt *= a_attributes.m_power;
        }
        
        float dmgAmt = (float)m_fDamagePerDuration;
        if (m_bApplyPowerScale)
        {
            dmgAmt *= a_attributes.m_power;
        }

        AddToDict(a_dict, "CleanseDmg", dmgAmt + healAmt);
    }
}
