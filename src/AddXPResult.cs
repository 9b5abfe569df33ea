/*
 * Configures an XP reward whose amount is a DataPointRef, truncated to int through float.
 * RunResult looks up the participant's user object and its Character component, and fails when
 * either is missing. It then queues the XP or adds it directly depending on m_bQueueXP. The same
 * amount is recorded in any loot and reward data.
 */
using UnityEngine;

/// <summary>
/// Grants the participant DataPointRef amount of xp
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AddXPResult : Result, IRewardResult
{
    /// <summary>
    /// When true, XP goes through QueueXP; otherwise AddXP is called with an upper-center float
    /// text anchor.
    /// </summary>
    public bool                     m_bQueueXP;
    /// <summary>
    /// XP amount, read as (int)(float) in RunResult, so 12.7 grants 12.
    /// </summary>
    public DataPointRef             m_nXP = 1;
    public LocalizationText         m_name = new LocalizationText("SpaceCats", "XP");
    public LocalizationText         m_desc = new LocalizationText("SpaceCats", "XPDec");


    public string GetAnalyticsName()
    {
        return "xp";
    }

    public RarityTier GetRarity() { return RarityTier.INVALID; }


    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_XPIcon;
    }

    public int GetQuantity()
    {
        // Reads the m_Data field with a direct int cast, rather than the float conversion
        // RunResult uses.
        return (int)m_nXP.m_Data;
    }

    public string GetDesc()
    {
        return m_desc.Text;
    }

    public string GetName()
    {
        return m_name.Text;
    }

    public string GetLoggingName()
    {
        return "XPResult";
    }
    
    //Adds xp
    public override bool RunResult(EventParticipant a_participant)
    {
        UserData pUserData = a_participant.GetDataByType<UserData>();

        // Without user data there is no character to credit, so nothing is granted and no records
        // change.
        if (pUserData == null)
            return false;

        Character pCharacter = pUserData.m_pUser.GetComponent<Character>();

        if (pCharacter == null)
            return false;


        if (m_bQueueXP)
        {
            pCharacter.QueueXP((int)(float)m_nXP);
        }
        else
        {
            pCharacter.AddXP((int)(float)m_nXP, false, FloatText.FloatTextAnchor.UpperCenter, false);
        }

        LootResultData lootData = a_participant.GetDataByType<LootResultData>();
        if (lootData != null)
        {
            lootData.m_pResult.m_nQuanity = (int)(float)m_nXP;
        }

        //Update RewardData if it exists
        RewardData rewardData = a_participant.GetDataByType<RewardData>();
        if (rewardData != null)
        {
            rewardData.AddReward(this, (int)(float)m_nXP);
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        // Passes the localization text objects rather than resolved strings, together with the
        // current quantity and icon.
        CurrencyData pCurrency = new CurrencyData(GetQuantity(), GetIcon(), m_name, m_desc);

        return pCurrency;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.XP;
    }
}
