/*
 * Defines a reward result that adds health vials to the wallet. RunResult first checks that the
 * wallet is ready and builds purchase info from the participant's ledger reason, transaction
 * reference and generating TID. It then writes m_nHealthVial into the loot log and reward data.
 * Display name, description and icon come from localized texts and GlobalRules.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;
using Accounting;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddHealthVialResult : Result, IRewardResult
{
    public int m_nHealthVial = 1;
    public LocalizationText m_HealthVialName = new LocalizationText("SpaceCats", "HealthVials");
    public LocalizationText m_HealthVialDesc = new LocalizationText("SpaceCats", "HealthVialsDesc");

    public string GetAnalyticsName()
    {
        return "healthvial";
    }

    public RarityTier GetRarity()
    {
        return RarityTier.INVALID;
    }

    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_HealthVialCurrencyIcon;
    }

    public int GetQuantity()
    {
        return m_nHealthVial;
    }

    public string GetDesc()
    {
        return m_HealthVialDesc.Text;
    }

    public string GetName()
    {
        return m_HealthVialName.Text;
    }

    public string GetLoggingName()
    {
        return "HealthVial";
    }

    public override bool RunResult(EventParticipant a_participant)
    {
        // Returns false without changing anything when the wallet isn't ready; no player data
        // check is made.
        if (Wallet.Instance().IsReady)
        {
            AnalyticsParticipantData analyticData = a_participant.GetDataByType<AnalyticsParticipantData>();
            var e_Reason = Ledger.Reason.Unknown;
            string txnId = null;
            // Defaults apply when analytics data is missing: Unknown reason, null reference and
            // TID 0.
            int generatingTid = 0;
            if (analyticData != null)
            {
                e_Reason = analyticData.LedgerReason;
                txnId = analyticData.TransactionRefNum;
                generatingTid = analyticData.GeneratingTID;
            }
            else
            {
                Logger.LogError("AddHealthVialResult", "AddHealthVialResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
            }
            Wallet.Instance().HealthVials.Add(m_nHealthVial, CatsCurrencyHelper.CreatePurchaseInfo( e_Reason, txnId, generatingTid ) );
        }
        else
        {
            Logger.LogError("AddHealthVialResult", "Wallet isn't ready.");
            return false;
        }

        // Set the quanity field of the loot results.
        LootResultData DetailedLog = a_participant.GetDataByType<LootResultData>();
        if (DetailedLog != null)
        {
            DetailedLog.m_pResult.m_nQuanity = m_nHealthVial;
        }

        // Add the name and count to the current reward data.
        RewardData pRewardData = a_participant.GetDataByType<RewardData>();
        if (pRewardData != null)
        {
            pRewardData.AddReward(this, m_nHealthVial);
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        // The rare effect flag is always false, and the generating TID is not used.
        CurrencyData temp = new CurrencyData(GetQuantity(), GetIcon(), Wallet.Instance().HealthVials, false) ;
        return temp;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
