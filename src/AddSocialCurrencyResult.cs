/*
 * Configures a social currency reward with an inclusive integer range, granted into the wallet's
 * Social currency. RunResult requires player data and builds purchase info from the participant's
 * analytics data, falling back to an unknown ledger reason, no reference and TID 0. It tags the
 * info "AddSocialCurrencyResult" and rolls the amount. Once the wallet is ready, it adds the
 * amount and copies it into any loot and reward data. The display getters and GetLootData report
 * the minimum bound, because the actual amount exists only inside RunResult.
 */
using System;
using UnityEngine;

/// <summary>
/// Grants the participant Social currency
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AddSocialCurrencyResult : Result, IRewardResult
{
    /// <summary>
    /// Lower bound of the granted amount, also shown as the quantity before any roll.
    /// </summary>
    public int                       m_nMinSocialCurrency = 1;
    /// <summary>
    /// Upper bound, inclusive; RunResult adds 1 before calling Random.Range.
    /// </summary>
    public int                       m_nMaxSocialCurrency = 1;
    public LocalizationText          m_name = new LocalizationText("SpaceCats", "SocialCurrency");
    public LocalizationText          m_desc = new LocalizationText("SpaceCats", "SocialCurrencyDesc");


    public string GetAnalyticsName()
    {
        return "socialCur";
    }

    public RarityTier GetRarity() { return RarityTier.INVALID; }


    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_SocialCurrencyIcon;
    }

    public int GetQuantity()
    {
        // Reports the minimum, since the rolled value is not stored on the object.
        return m_nMinSocialCurrency;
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
        return "SocialCurrency";
    }

    //Does the actual granting of the social currency
    public override bool RunResult(EventParticipant a_participant)
    {
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();

        if (pPlayerData == null)
        {
            Platform.Logging.Logger.LogWarning("AddSocialCurrencyResult", "pPlayerData is null.");
            return false;
        }

        SpaceCatsAnalytics.AnalyticsParticipantData ourAnalytics = a_participant.GetDataByType<SpaceCatsAnalytics.AnalyticsParticipantData>();
        // Defaults used when the participant has no analytics record.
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
            Platform.Logging.Logger.LogError("AddSocialCurrencyResult", "AddSocialCurrencyResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }

        Accounting.PurchaseInfo pInfo = CatsCurrencyHelper.CreatePurchaseInfo(pLedgerReason, strTransactionRef, nGeneratingTID);
        // Labels the ledger entry with this result's name.
        pInfo.gameDetails = "AddSocialCurrencyResult";

        //Calculate how much social currency to give them
        int nAmount = m_nMinSocialCurrency;

        // Unity's integer Random.Range excludes its upper bound, hence the +1. For example, min 1
        // and max 3 give Range(1, 4), which yields 1, 2 or 3.
        nAmount = UnityEngine.Random.Range(m_nMinSocialCurrency, m_nMaxSocialCurrency + 1);

        // The roll has already happened; if the wallet is not ready, it is dropped and false is
        // returned before the loot and reward records change.
        if (Wallet.Instance().IsReady)
        {
            Wallet.Instance().Social.Add(nAmount, pInfo);
        }
        else
        {
            Platform.Logging.Logger.LogWarning("AddSocialCurrencyResult", "Wallet isn't ready.");
            return false;
        }

        //Make loot aware
        LootResultData lootData = a_participant.GetDataByType<LootResultData>();
        if (lootData != null)
        {
            // The loot and reward records get the rolled amount, which may be above GetQuantity.
            lootData.m_pResult.m_nQuanity = nAmount;
        }

        //Update RewardData if it exists
        RewardData rewardData = a_participant.GetDataByType<RewardData>();
        if (rewardData != null)
        {
            rewardData.AddReward(this, nAmount);
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        // Built with the minimum quantity and the wallet's Social currency object.
        CurrencyData pCurrency = new CurrencyData(GetQuantity(), GetIcon(), Wallet.Instance().Social, false);

        return pCurrency;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
