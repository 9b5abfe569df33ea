/*
 * Grants the target a randomised amount of shield on each update, optionally multiplied by the
 * origin character's power and always by the instance scale, then parents an optional hit effect
 * to the target's body. Because IsAppliedImmediately is overridden here to return false, ApplyBuff
 * skips the shared step, and the first shield comes from UpdateBuff. On update, m_bFloatText
 * decides whether text comes from RegenShield or from the reoccuring text. GetMadLibBlock reports
 * a rounded expected value under "SOTDmg" instead of a roll.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShieldOverTimeBuff : Buff
{
    public bool m_bIsDebuff = false;
    public DataPointRef m_MinAmount = 0.0f;
    /// <summary>
    /// The amount granted is m_MinAmount plus a uniform roll in [0, m_RandomAmount]: min 10, random
    /// 4, power 3 and scale 1 give 30 to 42.
    /// </summary>
    public DataPointRef m_RandomAmount = 0.0f;
    public bool m_bApplyPowerScale = true;
    public bool m_bFloatText = true;
    [TemplateIDField(typeof(GameObject), "hit effect", "hit Effect.", new System.Type[] { })]
    public int m_HitEffectTID = 0;

    /// <summary>
    /// An ID of 0 means no hit effect; any other ID is loaded through AssetCacher.
    /// </summary>
    GameObject GetHitEffect()
    {
        if (m_HitEffectTID == 0)
        {
            return null;
        }

        return AssetCacher.Instance().CacheAsset(m_HitEffectTID, 1, AssetCacher.FlushMethod.Remove);
    }

    public override void CacheGameObjects()
    {
        base.CacheGameObjects();
        // Makes one copy of the hit effect and destroys it at once, so loading and instantiation
        // happen here and nothing stays in the scene.
        var fx = GetHitEffect();
        if (fx != null)
        {
            GameObject element = GameObject.Instantiate(fx) as GameObject;
            if (element != null)
            {
                GameObject.DestroyImmediate(element);
            }
        }
    }

    public override bool IsDebuff()
    {
        return m_bIsDebuff;
    }

    private void ApplyUpdateShared(Instance a_pInstance)
    {
        // Grants no shield and plays no effect once IsEnemyPartyAlive reports false.
        if (!TurnManager.sm_Instance.IsEnemyPartyAlive())
        {
            return;
        }

        float amount = (float)m_MinAmount + Random.Range(0.0f, (float)m_RandomAmount);
        if (m_bApplyPowerScale)
        {
            amount *= a_pInstance.GetOriginCharPower();
        }
        amount *= a_pInstance.m_fScale;

        // Both calls are identical apart from the icon, which is passed only when one exists.
        Sprite icon = GetReoccuringSprite();
        if (icon != null)
        {
            a_pInstance.m_pTarget.RegenShield(amount, m_bFloatText, icon, null, false);
        }
        else
        {
            a_pInstance.m_pTarget.RegenShield(amount, m_bFloatText, null, null, false);
        }

        // Each shield grant spawns a fresh effect copy under the target's body with local
        // placement kept.
        var fx = GetHitEffect();
        if (fx != null)
        {
            GameObject element = GameObject.Instantiate(fx) as GameObject;
            element.transform.SetParent(a_pInstance.m_pTarget.m_pBody.transform, false);
            CheckEffectOrdering(element);
        }
    }

    public override void ApplyBuff(Instance a_pInstance)
    {
        if (IsAppliedImmediately())
        {
            ApplyUpdateShared(a_pInstance);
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
        ApplyUpdateShared(a_pInstance);
        if (!m_bFloatText && ShouldSpawnText(SpawnTextType.Update))
        {
            SpawnReoccuringText(a_pInstance, false);
        }
    }

    public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_char, Instance a_Instance)
    {
        base.GetMadLibBlock(ref a_dict, a_char, a_Instance);
        // Uses the midpoint of the roll, so min 10 and random 4 give 12.
        float average = (float)m_MinAmount + ((float)m_RandomAmount * 0.5f);
        if (m_bApplyPowerScale)
        {
            if (a_Instance != null)
            {
                average *= a_Instance.GetOriginCharPower();
            }
            else
            {
                // Without an instance, power comes from the character's POWER attribute, floored
                // at 1.
                float power = Mathf.Max(1.0f, a_char.GetAttribute(AttributeType.POWER, true));
                average *= power;
            }
        }
        average *= a_Instance != null ? a_Instance.m_fScale : 1f;
        // Rounds to the nearest whole number, so 12 at power 2.6 reports 31.
        average = Mathf.Round(average);
        AddToDict(ref a_dict, average);
    }
    public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes, Instance a_Instance)
    {
        base.GetMadLibBlock(ref a_dict, a_attributes, a_Instance);
        float average = (float)m_MinAmount + ((float)m_RandomAmount * 0.5f);
        if (m_bApplyPowerScale)
        {
            if (a_Instance != null)
            {
                average *= a_Instance.GetOriginCharPower();
            }
            else
            {
                // Unlike the Character overload, this power value is used without a floor of 1.
                average *= a_attributes.m_power;
            }
        }
        
        if (a_Instance != null)
        {
            average *= a_Instance.m_fScale;
        }
        
        average = Mathf.Round(average);
        AddToDict(ref a_dict, average);
    }

    void AddToDict(ref Dictionary<string, float> a_dict, float a_amount)
    {
        Buff.AddToDict(a_dict, "SOTDmg", a_amount);
    }
}
