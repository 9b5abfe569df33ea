/*
 * Defines a reward result that adds paw coins to the wallet. RunResult checks player data, builds
 * purchase info tagged "AddPCResult" from the participant's analytics data, and adds m_pawCoins
 * once the wallet is ready. It then fills the loot log and reward data and can open a loot window
 * showing this single reward. When that window is destroyed, pending currency display deltas are
 * released.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;
using Accounting;
using System.Collections.Generic;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddPCResult : Result, IRewardResult
{
    private const int USE_RARE_EFFECT_TID = 912988199;

    public int m_pawCoins = 1;
    public LocalizationText m_Name = new LocalizationText("SpaceCats", "PawCoins");
    public LocalizationText m_Desc = new LocalizationText("SpaceCats", "PawCoinsDesc");
    [SerializeField]
    private bool m_openInLootWindow = false;
    [SerializeField] public LocalizationText m_lootWindowTitle = new LocalizationText("LootWindow", "ResearchLabTutorial"); //this is the default title, but other titles are sent through this localization


    public string GetAnalyticsName()
    {
        return "pawcoins";
    }

    public RarityTier GetRarity()
    {
        return RarityTier.INVALID;
    }

    public Sprite GetIcon()
    {
        return GlobalRules.Instance().m_PawCoinsIcon;
    }

    public int GetQuantity()
    {
        return m_pawCoins;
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
        return "PawCoins";
    }

    public override bool RunResult(EventParticipant a_participant)
    {
        // Grab the player data.
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();

        if (pPlayerData == null)
        {
            Logger.LogWarning("AddPCResult", "pPlayerData is null.");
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
            Logger.LogError("AddPCResult", "AddPCResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }
        PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo(e_Reason, txnId, generatingTid);
        info.gameDetails = "AddPCResult";

        // Add to the player data
        if (Wallet.Instance().IsReady)
        {
            Wallet.Instance().PawCoins.Add(m_pawCoins, info);
        }
        else
        {
            Logger.LogWarning("AddPCResult", "Wallet isn't ready.");
            return false;
        }
       

        // Set the quanity field of the loot results.
        LootResultData DetailedLog = a_participant.GetDataByType<LootResultData>();
        if (DetailedLog != null)
        {
            DetailedLog.m_pResult.m_nQuanity = m_pawCoins;
        }

        // Add the name and count to the current reward data.
        RewardData pRewardData = a_participant.GetDataByType<RewardData>();
        if (pRewardData != null)
        {
            pRewardData.AddReward(this, m_pawCoins);
        }

        if (m_openInLootWindow)
        {
            List<IRewardResult> rewards = new List<IRewardResult>();
            rewards.Add(this);
            // The window is parented under the HUD and receives the same reason, reference and
            // generating TID used for the wallet purchase info; LootWindowDestroyed runs as its
            // callback.
            LootWindowUI.CreateLootWindow(LootWindowDestroyed, rewards, m_lootWindowTitle.Text, HudController.instance.transform, false, e_Reason, txnId, generatingTid, false);       
        }

        return true;
    }

    /// <summary>
    /// Loot window callback; does nothing if the currency display has no instance.
    /// </summary>
    private void LootWindowDestroyed()
    {
        if (CurrencyDisplayUI.Instance() != null)
        {
            CurrencyDisplayUI.Instance().ReleaseAllDeltas();
        }
    }

    public object GetLootData(int a_generatingTid)
    {
        bool rareEffect = false;
        // Only the matching generating TID sets the rare effect; any other value leaves it off.
        if (a_generatingTid == USE_RARE_EFFECT_TID)
        {
            rareEffect = true;
        }
        CurrencyData temp = new CurrencyData(GetQuantity(), GetIcon(), Wallet.Instance().PawCoins, rareEffect );
        return temp;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
