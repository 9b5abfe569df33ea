/*
 * Shifts the target's healing multiplier by a set amount scaled by the instance, reverses that
 * shift on revert, and writes the same amount into the dictionary that GetMadLibBlock builds. The
 * apply and revert steps each recompute the change from m_fAmount and m_fScale, so they cancel
 * only while both values stay unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealingBuff : Buff
{
    /// <summary>
    /// When true the direction flips: Apply lowers m_fHealingScale, Revert raises it, and IsDebuff
    /// reports true.
    /// </summary>
    public bool			m_bIsDebuff				= false;
    /// <summary>
    /// Base change to the multiplier, multiplied by the instance's m_fScale, so 0.5 at scale 2
    /// moves it by 1.0.
    /// </summary>
    public DataPointRef m_fAmount				    = 0.5f;
    /// <summary>
    /// Affects only the reported figure: with it set, 0.5 is reported as 50, while the multiplier
    /// itself still moves by 0.5.
    /// </summary>
    public bool     	m_MadLibExtra100Multiply	    = false;

    public override bool IsDebuff()
    {
        return m_bIsDebuff;
    }

    public override void ApplyBuff(Instance a_pInstance)
    {
        // Returns without touching the multiplier or spawning text when the buff is not applied
        // immediately.
        if (!IsAppliedImmediately())
        {
            return;
        }
       
	    float amount = m_fAmount;
        amount *= a_pInstance.m_fScale;
        if (m_bIsDebuff)
		{ 
			 a_pInstance.m_pTarget.m_fHealingScale -= amount;
		}
		else
		{
			a_pInstance.m_pTarget.m_fHealingScale += amount;
		}
        if (ShouldSpawnText(SpawnTextType.Apply))
        {
            SpawnReoccuringText(a_pInstance, true);
        }
    }

    public override void RevertBuff(Instance a_pInstance, bool a_forceOff)
    {
        // Undoes ApplyBuff by recomputing the same product with the opposite sign.
        float amount = m_fAmount;
        amount *= a_pInstance.m_fScale;
        if (m_bIsDebuff)
		{ 
			 a_pInstance.m_pTarget.m_fHealingScale += amount;
		}
		else
		{
			a_pInstance.m_pTarget.m_fHealingScale -= amount;
		}
    }

    public override void UpdateBuff(Instance a_pInstance)
    {
        if (ShouldSpawnText(SpawnTextType.Update))
        {
            SpawnReoccuringText(a_pInstance, false);
        }
    }

    public override void GetMadLibBlock( ref Dictionary<string, float> a_dict, Character a_char, Instance a_Instance)
    {
        base.GetMadLibBlock( ref a_dict, a_char, a_Instance );
        float mulitply = 1;
        if(m_MadLibExtra100Multiply)
        {
            mulitply = 100;
        }
        float amount =(float)m_fAmount*mulitply;
        // With no instance the reported amount is left unscaled.
        if(a_Instance != null)
        {
            amount *= a_Instance.m_fScale;
        }

        AddToDict( ref a_dict,  amount);
    }
    public override void GetMadLibBlock( ref Dictionary<string, float> a_dict, CoreAttributes a_attributes, Instance a_Instance)
    {
        base.GetMadLibBlock( ref a_dict, a_attributes, a_Instance );
        float mulitply = 1;
        if(m_MadLibExtra100Multiply)
        {
            mulitply = 100;
        }
        float amount =(float)m_fAmount*mulitply;
        if(a_Instance != null)
        {
            amount *= a_Instance.m_fScale;
        }

        AddToDict( ref a_dict,  amount);
    }

    void AddToDict( ref Dictionary<string, float> a_dict,float a_amount)
    {
        Buff.AddToDict( a_dict, "HealingBuffAmt", a_amount );
    }
}
