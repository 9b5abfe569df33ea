/*
 * Configures a reward that grants a fixed count of rocket boots into the wallet. For display it
 * uses localized name and description text and the global rocket boots icon. RunResult needs the
 * wallet to be ready. It builds purchase info from the participant's analytics data, or from an
 * unknown ledger reason, no reference and TID 0, then adds the boots and copies the count into any
 * loot and reward data. GetLootData wraps the quantity, the icon and the wallet's rocket boots
 * currency in a CurrencyData for loot display.
 */
using UnityEngine;

/// <summary>
/// Grants the participant Rocket Boots
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AddRocketBootsResult : Result, IRewardResult
{
    /// <summary>
    /// Count added per run; it is also the quantity reported by GetQuantity and loot data.
    /// </summary>
    public int                       m_nBoots = 1;
    public LocalizationText          m_BootsName = new LocalizationText("SpaceCats", "RocketBoots");
    public LocalizationText          m_BootsDesc = new LocalizationText("SpaceCats", "RocketBootsDesc");

    public string GetAnalyticsName()
    {
        return "boots";
    }

    public RarityTier GetRarity() { return RarityTier.INVALID; }


    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_RocketBootsCurrencyIcon;
    }

    public int GetQuantity()
    {
        return m_nBoots;
    }

    public string GetDesc()
    {
        return m_BootsDesc.Text;
    }

    public string GetName()
    {
        return m_BootsName.Text;
    }

    public string GetLoggingName()
    {
        return "RocketBoots";
    }

    //Does the actual granting of the boots
    public override bool RunResult(EventParticipant a_participant)
    {
        if (Wallet.Instance().IsReady)
        {
            SpaceCatsAnalytics.AnalyticsParticipantData ourAnalytics = a_participant.GetDataByType<SpaceCatsAnalytics.AnalyticsParticipantData>();
            // Defaults used when no analytics record is attached to the participant.
            Accounting.Ledger.Reason pLedgerReason = Accounting.Ledger.Reason.Unknown;
            string strTransactionRef = null;
            int nGeneratingTID = 0;

            if (ourAnalytics != null)
            {
                pLedgerReason = ourAnalytics.LedgerReason;
                strTransactionRef = ourAnalytics.TransactionRefNum;
                nGeneratingTID = ourAnalytics.GeneratingTID;
            }
            else
            {
                Platform.Logging.Logger.LogError("AddRocketBootsResult", "AddRocketBootsResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
            }

            // Purchase info is built only on this path, so the ledger fields are assembled only
            // when the boots can actually be added.
            Wallet.Instance().RocketBoots.Add(m_nBoots, CatsCurrencyHelper.CreatePurchaseInfo(pLedgerReason, strTransactionRef, nGeneratingTID));
        }
        else
        {
            Platform.Logging.Logger.LogError("AddRocketBootsResult", "Wallet isn't ready.");
            // Returning here skips the loot and reward updates, so those records never list boots
            // that were not added.
            return false;
        }

        //Make loot aware
        LootResultData lootData = a_participant.GetDataByType<LootResultData>();
        if (lootData != null)
        {
            // The loot record shows the configured count.
            lootData.m_pResult.m_nQuanity = m_nBoots;
        }

        //Update RewardData if it exists
        RewardData rewardData = a_participant.GetDataByType<RewardData>();
        if (rewardData != null)
        {
            rewardData.AddReward(this, m_nBoots);
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        // Built from the configured count at call time, with the wallet's rocket boots currency
        // object attached.
        CurrencyData pCurrency = new CurrencyData(GetQuantity(), GetIcon(), Wallet.Instance().RocketBoots, false);

        return pCurrency;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
