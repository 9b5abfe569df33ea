/*
 * Configures a reward that grants a snack resource, identified by a template ID. The display
 * getters load the prefab through AssetCacher and read the Snack component found among its
 * children, falling back to null or empty text when there is none. RunResult first checks that
 * player data exists and that the ID is set. It copies the ledger and economy analytics fields
 * from the participant's AnalyticsParticipantData when present, passes them to AddSnack with a
 * "TID:<id>" key, and saves. It then sets the quantity in loot and reward data and asks an open
 * inventory grid to reload.
 */
using UnityEngine;

/// <summary>
/// Grants the participant a Snack
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AddResourceResult : SpaceCatsResult, IRewardResult
{
    /// <summary>
    /// Template ID of the snack prefab. A value of 0 means unset; RunResult and GetLootData refuse
    /// to grant or describe an item in that case.
    /// </summary>
    [TemplateIDField(typeof(GameObject), "Resource item", "Resource item")]
    public int m_resourceTID;
    public int m_nQuantity = 1;

    public string GetAnalyticsName()
    {
        // With no prefab set, this logs at critical level and returns a placeholder label instead
        // of "0".
        if (m_resourceTID == 0) {

            Platform.Logging.Logger.LogCritical("AddResourceResult", "object's analytical name requested however no prefab exists");
            return "NO PREFAB SO NO ANALYTIC NAME";

        }
        else
        {
            return m_resourceTID.ToString();
        }
    }

    public Sprite GetIcon()
    {
        // The Snack may sit on a child object rather than on the prefab root, so the child search
        // is used.
        Snack pSnack = GameObjectTools.GetComponentInChildren<Snack>(GetPrefabFromTID());

        if (pSnack != null)
            return pSnack.m_snackIcon;
        else
            return null;
    }

    public int GetQuantity()
    {
        return m_nQuantity; 
    }

    public string GetDesc()
    {
        Snack pSnack = GameObjectTools.GetComponentInChildren<Snack>(GetPrefabFromTID());
        if (pSnack != null)
            return pSnack.m_snackDescription.Text;
        else
            return string.Empty;
    }

    public string GetName()
    {
        Snack pSnack = GameObjectTools.GetComponentInChildren<Snack>(GetPrefabFromTID());
        if (pSnack != null)
            return pSnack.m_displayName.Text;
        else
            return string.Empty;
    }

    public RarityTier GetRarity()
    {
        Snack pSnack = GameObjectTools.GetComponentInChildren<Snack>(GetPrefabFromTID());
        return pSnack.m_rarity;
    }

    public string GetLoggingName()
    {
        return "TID:" + m_resourceTID;
    }

    //Does the actual adding of the snack
    public override bool RunResult(EventParticipant a_participant)
    {
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();

        if (pPlayerData == null)
        {
            Platform.Logging.Logger.LogWarning("AddResourceResult", "pPlayerData is null.");
            return false;
        }

        if (m_resourceTID == 0)
        {
            Platform.Logging.Logger.LogWarning("AddResourceResult", "m_resourceTID is null.");
            return false;
        }

        SpaceCatsAnalytics.AnalyticsParticipantData ourAnalytics = a_participant.GetDataByType<SpaceCatsAnalytics.AnalyticsParticipantData>();

        // Defaults used when the participant carries no analytics data: unknown reason and item
        // type, a loot transaction, a reward ledger reason, no transaction reference and
        // generating TID 0.
        EconomyEventReason pEventReason = EconomyEventReason.Unknown;
        EconomyEventTransactionType pTransactionType = EconomyEventTransactionType.Loot;
        CatsItemType pItemType = CatsItemType.Unknown;
        string strTransactionRef = null;
        Accounting.Ledger.Reason pLedgerReason = Accounting.Ledger.Reason.Reward;
        int nGeneratingTID = 0;

        if (ourAnalytics != null)
        {
            // All six values are taken from the one analytics record, so the ledger and economy
            // event describe the same transaction.
            pEventReason = ourAnalytics.Reason; pTransactionType = ourAnalytics.TransactionType; pLedgerReason = ourAnalytics.LedgerReason; strTransactionRef = ourAnalytics.TransactionRefNum; nGeneratingTID = ourAnalytics.GeneratingTID; pItemType = ourAnalytics.ItemType;
        }
        else
        {
            Platform.Logging.Logger.LogError("AddResourceResult", "AddResourceResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }

        // The item key is the template ID prefixed with "TID:". For example, ID 17 with quantity 2
        // adds two of "TID:17".
        pPlayerData.AddSnack(nGeneratingTID, strTransactionRef, pLedgerReason, pItemType, pTransactionType, pEventReason, "TID:" + m_resourceTID.ToString(), m_nQuantity);

        PersistManager.Instance().SavePlayerData();
        PersistManager.Instance().SavePlayerData();

        LootResultData lootData = a_participant.GetDataByType<LootResultData>(); 
        if (lootData != null)
        {
            // The loot record shows the configured quantity.
            lootData.m_pResult.m_nQuanity = m_nQuantity;
        }

        //Update RewardData if it exists
        RewardData rewardData = a_participant.GetDataByType<RewardData>();
        if (rewardData != null)
        {
            rewardData.AddReward(this, m_nQuantity);
        }

        // The grid is reloaded only when an instance exists, so an open inventory view reflects
        // the new snack.
        if(UI.Selection.InventorySelectionGridUI.Instance != null)
        {
            UI.Selection.InventorySelectionGridUI.Instance.ClearAndReloadGrid();
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        if (m_resourceTID == 0)
        {
            Platform.Logging.Logger.LogWarning("AddResourceResult", "TemplateID is null");
            return null;
        }

        // Loot data depends only on the configured ID and quantity, in the same "TID:<id>" form
        // used by RunResult.
        PersistManager.Resource pItem = new PersistManager.Resource("TID:" + m_resourceTID.ToString(), m_nQuantity);
        return pItem;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.TREAT;
    }

    private GameObject GetPrefabFromTID()
    {
        return AssetCacher.Instance().CacheAsset(m_resourceTID);
    }
}
