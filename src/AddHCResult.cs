/*
 * Defines a reward result that adds hard currency (space gems) to the wallet. RunResult checks
 * player data and builds purchase info tagged "AddHCResult" from the participant's analytics data.
 * It scales the configured amount by the player's gem boost upgrade, adds it once the wallet is
 * ready, then fills the loot log and reward data. GetLootData turns on the rare card effect when
 * the generating TID matches a fixed constant.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;
using Accounting;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddHCResult : Result, IRewardResult
{
    /// <summary>
    /// Generating TID that switches on the rare effect in GetLootData.
    /// </summary>
    private const int USE_RARE_EFFECT_TID = 912988199;

    public int m_nHardCurrency = 1;
    public LocalizationText m_Name = new LocalizationText("SpaceCats", "HardCurrency");
    public LocalizationText m_Desc = new LocalizationText("SpaceCats", "HardCurrencyDesc");

    public string GetAnalyticsName()
    {
        return "hardCurrency";
    }

    public RarityTier GetRarity()
    {
        return RarityTier.INVALID;
    }

    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_HardCurrencyIcon;
    }

    public int GetQuantity()
    {
        return m_nHardCurrency;
    }

    public string GetDesc()
    {
        return m_Desc.Text;
    }

    public string GetName()
    {
        return m_Name.Text;
    }

    public string GetLoggingName()
    {
        return "HardCurrency";
    }

    public override bool RunResult(EventParticipant a_participant)
    {
        // Grab the player data.
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();

        if (pPlayerData == null)
        {
            Logger.LogWarning("AddHCResult", "pPlayerData is null.");
            return false;
        }

        AnalyticsParticipantData analyticData = a_participant.GetDataByType<AnalyticsParticipantData>();
        Ledger.Reason e_Reason = Ledger.Reason.Unknown;
        string txnId = null;
        int generatingTid = 0; 
        if (analyticData != null)
        {
            e_Reason = analyticData.LedgerReason;
            txnId = analyticData.TransactionRefNum;
            generatingTid = analyticData.GeneratingTID;
        }
        else
        {
            Logger.LogError("AddHCResult", "AddHCResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }
        PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo( e_Reason, txnId, generatingTid );
        info.gameDetails = "AddHCResult";

        // The boosted amount rounds up: with m_nHardCurrency 3 and a modifier of 1.5, 4.5 becomes
        // 5.
        int amount = Mathf.CeilToInt(m_nHardCurrency * GlobalRules.Instance().m_salvageSettings.GetPlayerGemBoostUpgrade().UpgradeModifier);

        // Add to the player data    
        if (Wallet.Instance().IsReady)
        {
            Wallet.Instance().SpaceGems.Add(amount, info);
        }
        else
        {
            Logger.LogWarning("AddHCResult", "Wallet isn't ready.");
            return false;
        }

        // Set the quanity field of the loot results.
        LootResultData DetailedLog = a_participant.GetDataByType<LootResultData>();
        // The loot log and reward data receive m_nHardCurrency rather than the boosted amount,
        // e.g. 3 in the example above.
        if (DetailedLog != null)
        {
            DetailedLog.m_pResult.m_nQuanity = m_nHardCurrency;
        }

        // Add the name and count to the current reward data.
        RewardData pRewardData = a_participant.GetDataByType<RewardData>();
        if (pRewardData != null)
        {
            pRewardData.AddReward(this, m_nHardCurrency);
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        bool rareEffect = false;
        // Any other TID, including 0, leaves the effect off.
        if (a_generatingTid == USE_RARE_EFFECT_TID)
        {
            rareEffect = true;
        }
        CurrencyData temp = new CurrencyData(GetQuantity(), GetIcon(), Wallet.Instance().SpaceGems, rareEffect );
        return temp;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }

    
}
