/*
 * Configures a reward that grants one set of war plans tied to an invasion template. Display data
 * comes from a war plans prefab loaded by template ID: the icon from its UI Image component, and
 * the name and description from its WarPlansBehavior. Null is returned when no prefab is set.
 * RunResult requires player data and passes the economy reason and transaction type from the
 * participant's analytics data to AddWarPlans, along with the invasion ID. It then notifies the
 * WarPlansSpawnRNG singleton, records a quantity of 1 in loot and reward data, and saves.
 * GetLootData builds its CurrencyData from localization text objects instead of resolved strings.
 */
using System;
using Platform.Utility;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grants the participant War Plans
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AddWarPlansResult : SpaceCatsResult, IRewardResult
{
    /// <summary>
    /// Prefab supplying the icon, name and description. A value of 0 means none, and those getters
    /// then return null.
    /// </summary>
    [TemplateIDField(typeof(GameObject), "warplans prefab", "warplans prefab.")]
    public int m_WarPlansTID;

    /// <summary>
    /// Invasion template handed to AddWarPlans; this ID, not the prefab ID, is what RunResult
    /// records in player data.
    /// </summary>
    [TemplateIDField(typeof(GameObject), "invasion prefab", "invasion prefab.")]
    public int m_invasionTID;

    public string GetAnalyticsName()
    {
        // With no prefab set, the generic label "warplans" is used instead of "0".
        if (m_WarPlansTID == 0)
            return "warplans";
        return m_WarPlansTID.ToString();
    }

    public RarityTier GetRarity() { return RarityTier.INVALID; }

    private GameObject GetWarPlansPrefab()
    {
        // ID 0 yields null without asking AssetCacher to load anything, which lets every caller
        // test for null.
        return (m_WarPlansTID == 0) ? null : AssetCacher.Instance().CacheAsset(m_WarPlansTID);
    }

    public Sprite GetIcon()
    {
        var prefab = GetWarPlansPrefab();
        if (prefab == null)
            return null;
        // The sprite is read from a UI Image on the prefab root; a prefab without one logs an
        // error and gives no icon.
        var image = prefab.GetComponent<Image>();
        if (image != null)
            return image.sprite;
        Platform.Logging.Logger.LogError("AddWarPlansResult", "WarPlans object needs an image component!");
        return null;
    }

    public int GetQuantity()
    {
        // Each run grants exactly one, matching the 1 written to the loot and reward data.
        return 1;
    }

    /// <summary>
    /// Returns the LocalizationText object itself so CurrencyData can carry it. Null covers both a
    /// missing prefab and a missing behavior, with no log.
    /// </summary>
    public LocalizationText GetDescText()
    {
        var prefab = GetWarPlansPrefab();
        if (prefab == null)
            return null;
        var warChestBehav = prefab.GetComponent<WarPlansBehavior>();
        if (warChestBehav != null)
        {
            return warChestBehav.Description;
        }        
        return null;
    }

    public string GetDesc()
    {
        var prefab = GetWarPlansPrefab();
        // A missing prefab gives null, while a prefab without WarPlansBehavior logs an error and
        // gives an empty string.
        if (prefab == null)
            return null;  
        var warChestBehav = prefab.GetComponent<WarPlansBehavior>();
        if (warChestBehav != null)
        {
            return warChestBehav.Description.Text;
        }
        Platform.Logging.Logger.LogError("AddWarChestResult", "WarChest object must contain a WarChestBehavior script!");
        return String.Empty;
    }

    public LocalizationText GetNameText()
    {
        var prefab = GetWarPlansPrefab();
        if (prefab == null)
            return null;
        var warChestBehav = prefab.GetComponent<WarPlansBehavior>();
        if (warChestBehav != null)
        {
            return warChestBehav.Name;
        }
        return null;
    }

    public string GetName()
    {
        var prefab = GetWarPlansPrefab();
        if (prefab == null)
            return null;  
        var warChestBehav = prefab.GetComponent<WarPlansBehavior>();
        if (warChestBehav != null)
        {
            return warChestBehav.Name.Text;
        }
        Platform.Logging.Logger.LogError("AddWarChestResult", "WarChest object must contain a WarChestBehavior script!");
        return String.Empty;
    }

    public string GetLoggingName()
    {
        return "TID:" + m_WarPlansTID;
    }

    //Does the actual adding of the war plans
    public override bool RunResult(EventParticipant a_participant)
    {
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();

        if (pPlayerData == null)
        {
            Platform.Logging.Logger.LogWarning("AddWarChestResult", "pPlayerData is null.");
            return false;
        }

        SpaceCatsAnalytics.AnalyticsParticipantData ourAnalytics = a_participant.GetDataByType<SpaceCatsAnalytics.AnalyticsParticipantData>();

        EconomyEventReason pEventReason = EconomyEventReason.Unknown;
        // Default transaction type when no analytics record is present; the reason defaults to
        // unknown.
        EconomyEventTransactionType pTransactionType = EconomyEventTransactionType.Loot;

        if (ourAnalytics != null)
        {
            pEventReason = ourAnalytics.Reason; pTransactionType = ourAnalytics.TransactionType;
        }
        else
        {
            Platform.Logging.Logger.LogError("AddWarChestResult", "AddWarChestResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }

        pPlayerData.AddWarPlans(pTransactionType, pEventReason, m_invasionTID);

        // Called after the grant so the spawn RNG learns that plans were collected.
        MonoSingleton<WarPlansSpawnRNG>.Instance.WarPlansCollected();

        LootResultData lootData = a_participant.GetDataByType<LootResultData>();
        if (lootData != null)
        {
            lootData.m_pResult.m_nQuanity = 1;
        }

        //Update RewardData if it exists
        RewardData rewardData = a_participant.GetDataByType<RewardData>();
        if (rewardData != null)
        {
            rewardData.AddReward(this, 1);
        }

        // Saved last, after the player data, the spawn RNG and the loot and reward records have
        // been updated.
        PersistManager.Instance().SavePlayerData();

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        // Uses the CurrencyData form that takes localization texts, where the wallet-backed
        // results pass a wallet currency instead.
        CurrencyData pCurrency = new CurrencyData(GetQuantity(), GetIcon(), GetNameText(), GetDescText());
        return pCurrency;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
