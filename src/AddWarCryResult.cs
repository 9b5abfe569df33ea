/*
 * Configures a reward that adds a fixed amount of war cry to the wallet, with localized name and
 * description text and the global war cry icon for display. RunResult requires player data and a
 * ready wallet. It builds purchase info tagged "AddWarCryResult" from the participant's analytics
 * data or from defaults, adds the amount, and copies it into any loot and reward data. GetLootData
 * wraps the amount, the icon and the wallet's war cry currency in a CurrencyData.
 */
using UnityEngine;

/// <summary>
/// Grants the participant War Cry
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AddWarCryResult : Result, IRewardResult
{
    /// <summary>
    /// Fixed amount added per run, and the quantity shown on the reward.
    /// </summary>
    public int                       m_warcryAmt = 1;
    public LocalizationText          m_Name = new LocalizationText("SpaceCats", "WarCry");
    public LocalizationText          m_Desc = new LocalizationText("SpaceCats", "WarCryDesc");

    public string GetAnalyticsName()
    {
        return "warcry";
    }

    public RarityTier GetRarity() { return RarityTier.INVALID; }


    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_WarCryIcon;
    }

    public int GetQuantity()
    {
        return m_warcryAmt;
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
        return "WarCry";
    }

    //Does the actual granting of the war cry
    public override bool RunResult(EventParticipant a_participant)
    {
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();

        if (pPlayerData == null)
        {
            Platform.Logging.Logger.LogWarning("AddPCResult", "pPlayerData is null.");
            return false;
        }

        SpaceCatsAnalytics.AnalyticsParticipantData ourAnalytics = a_participant.GetDataByType<SpaceCatsAnalytics.AnalyticsParticipantData>();
        // Defaults used when no analytics record is attached: unknown ledger reason, no reference,
        // TID 0.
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
            Platform.Logging.Logger.LogError("AddPCResult", "AddPCResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }

        Accounting.PurchaseInfo pInfo = CatsCurrencyHelper.CreatePurchaseInfo(pLedgerReason, strTransactionRef, nGeneratingTID);
        // Labels the ledger entry with this result's name.
        pInfo.gameDetails = "AddWarCryResult";

        // A wallet that is not ready means nothing is added; false is returned before the loot and
        // reward records are touched.
        if (Wallet.Instance().IsReady)
        {
            Wallet.Instance().WarCry.Add(m_warcryAmt,pInfo);
        }
        else
        {
            Platform.Logging.Logger.LogWarning("AddPCResult", "Wallet isn't ready.");
            return false;
        }


        LootResultData lootData = a_participant.GetDataByType<LootResultData>();
        if (lootData != null)
        {
            // The loot record shows the configured amount.
            lootData.m_pResult.m_nQuanity = m_warcryAmt;
        }

        //Update RewardData if it exists
        RewardData rewardData = a_participant.GetDataByType<RewardData>();
        if (rewardData != null)
        {
            rewardData.AddReward(this, m_warcryAmt);
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        // Uses the wallet's war cry currency object alongside the configured amount and icon.
        CurrencyData pCurrency = new CurrencyData(GetQuantity(), GetIcon(), Wallet.Instance().WarCry, false);

        return pCurrency;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
