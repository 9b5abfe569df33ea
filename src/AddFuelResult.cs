/*
 * Defines a reward result that adds fuel to the wallet. Name and description are localized texts
 * in the SpaceCats table, and the icon comes from GlobalRules. RunResult requires the wallet to be
 * ready and builds purchase info from the participant's ledger reason, transaction reference and
 * generating TID. It then adds m_nFuel and fills the loot log and reward data.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;
using Accounting;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddFuelResult : Result, IRewardResult
{
    public int m_nFuel = 1;
    public LocalizationText m_FuelName = new LocalizationText("SpaceCats", "Fuel");
    public LocalizationText m_FuelDesc = new LocalizationText("SpaceCats", "FuelDesc");

    public string GetAnalyticsName()
    {
        return "fuel";
    }

    public RarityTier GetRarity()
    {
        return RarityTier.INVALID;
    }

    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_FuelIcon;
    }

    public int GetQuantity()
    {
        return m_nFuel;
    }

    public string GetDesc()
    {
        return m_FuelDesc.Text;
    }

    public string GetName()
    {
        return m_FuelName.Text;
    }

    public string GetLoggingName()
    {
        return "Fuel";
    }

    public override bool RunResult(EventParticipant a_participant)
    {
        // When the wallet isn't ready nothing is added, and the loot log and reward data stay
        // untouched.
        if (Wallet.Instance().IsReady)
        {
            AnalyticsParticipantData analyticData = a_participant.GetDataByType<AnalyticsParticipantData>();
            var e_Reason = Ledger.Reason.Unknown;
            string txnId = null;
            // Defaults used when the participant carries no analytics data: Unknown reason, null
            // reference and TID 0.
            int generatingTid = 0; 
            if (analyticData != null)
            {
                e_Reason = analyticData.LedgerReason;
                txnId = analyticData.TransactionRefNum;
                generatingTid = analyticData.GeneratingTID;
            }
            else
            {
                Logger.LogError("AddFuelResult", "AddFuelResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
            }
            Wallet.Instance().Fuel.Add(m_nFuel, CatsCurrencyHelper.CreatePurchaseInfo(e_Reason, txnId, generatingTid));

        }
        else
        {
            Logger.LogError("AddFuelResult", "Wallet isn't ready.");
            return false;
        }

        // Set the quanity field of the loot results.
        LootResultData DetailedLog = a_participant.GetDataByType<LootResultData>();
        if (DetailedLog != null)
        {
            DetailedLog.m_pResult.m_nQuanity = m_nFuel;
        }

        // Add the name and count to the current reward data.
        RewardData pRewardData = a_participant.GetDataByType<RewardData>();
        if (pRewardData != null)
        {
            pRewardData.AddReward(this, m_nFuel);
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        // Fuel cards pass false for the rare effect flag; the generating TID argument is not used
        // here.
        CurrencyData temp = new CurrencyData(GetQuantity(), GetIcon(), Wallet.Instance().Fuel, false );
        return temp;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
