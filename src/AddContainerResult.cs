/*
 * Defines a reward result that refers to a loot container prefab by template ID. Name and
 * description come from the prefab's PopupDisplayData, and the icon comes from its LootContainer
 * UI icon. Loot data and card type are delegated to the LootContainer component. RunResult checks
 * player data and the TID, then only writes the quantity into the loot log and reward data; it
 * changes no player data or wallet itself.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddContainerResult : SpaceCatsResult, IRewardResult
{
	[TemplateIDField(typeof(GameObject), "Container item", "Container item")]
	public int m_containerTID = 0;
    /// <summary>
    /// Cached LootContainer component, filled on the first access of LootContainerObj.
    /// </summary>
    private LootContainer m_lootContainer;

    public int m_quantity = 1;
    /// <summary>
    /// Looks up the LootContainer once and keeps it; stays null while the TID is 0, so GetLootData
    /// and GetCardType depend on a nonzero TID.
    /// </summary>
    public LootContainer LootContainerObj
    {
        get
        {
            if (m_lootContainer == null && m_containerTID != 0)
            {
                m_lootContainer = GetPrefabFromTID().GetComponent<LootContainer>();
            }

            return m_lootContainer;
        }
    }

    public RarityTier GetRarity()
    {
        return RarityTier.INVALID;
    }

    public string GetAnalyticsName()
    {
        if (m_containerTID == 0)
        {
            return "container";
        }

        return m_containerTID.ToString();
    }

    public Sprite GetIcon()
    {
        // This is because we need to use the UI Icon, which matches the icon used for the loot cards
        // +1 to Any Stat container uses chest.png for its Icon()
        // while its UI Icon() is chest_object_blue_normal.png
        return GetPrefabFromTID().GetComponent<LootContainer>().GetUIIcon();
    }

    public int GetQuantity()
    {
        return m_quantity;
    }

    /// <summary>
    /// Returns null when the prefab or its PopupDisplayData is missing; GetName below follows the
    /// same rule.
    /// </summary>
    public string GetDesc()
    {
        GameObject prefab = GetPrefabFromTID();
        if (prefab != null)
        {
            EncounterMap.Popups.PopupDisplayData data = prefab.GetComponent<EncounterMap.Popups.PopupDisplayData>();
            if (data != null)
            {
                return data.Desciption.Text;
            }
        }
        return null;
    }

    public string GetName()
    {
        GameObject prefab = GetPrefabFromTID();
        if (prefab != null)
        {
            EncounterMap.Popups.PopupDisplayData data = prefab.GetComponent<EncounterMap.Popups.PopupDisplayData>();
            if (data != null)
            {
                return data.DisplayName.Text;
            }
        }
        return null;
    }

    public string GetLoggingName()
    {
        return "TID:" + m_containerTID;
    }

    /// <summary>
    /// Returns false if player data is missing or the TID is 0; otherwise returns true after
    /// writing m_quantity to the loot log and reward data.
    /// </summary>
    public override bool RunResult(EventParticipant a_participant)
    {
        // Grab the player data.
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();
        if (pPlayerData == null)
        {
            Logger.LogWarning("AddResourceResult", "pPlayerData is null.");
            return false;
        }

        if (m_containerTID == 0)
        {
            Logger.LogWarning("AddContainerResult", "m_containerPrefab is null.");
            return false;
        }
        // grab the analytic data
        AnalyticsParticipantData analyticData = a_participant.GetDataByType<AnalyticsParticipantData>();
        if (analyticData != null)
        {
        }
        else
        {
            Logger.LogError("AddContainerResult", "AddContainerResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }
        LootResultData DetailedLog = a_participant.GetDataByType<LootResultData>();
        if (DetailedLog != null)
        {
            DetailedLog.m_pResult.m_nQuanity = m_quantity;
        }
        // Add the name and count to the current reward data.
        RewardData pRewardData = a_participant.GetDataByType<RewardData>();
        if (pRewardData != null)
        {
            pRewardData.AddReward(this, m_quantity);
        }

        return true;
    }

    /// <summary>
    /// Overrides the base check so container rewards report false.
    /// </summary>
    public override bool IsKnownLootReward()
    {
        return false;
    }

    public object GetLootData(int a_generatingTid)
    {
        object temp = LootContainerObj.GetLootData( a_generatingTid );
        return temp;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootContainerObj.DetermineCardType();
    }

    /// <summary>
    /// Loads through AssetCacher on every call with the Remove flush method and performs no TID
    /// check of its own.
    /// </summary>
    public GameObject GetPrefabFromTID()
    {
        return AssetCacher.Instance().CacheAsset(m_containerTID, 1, AssetCacher.FlushMethod.Remove);
    }
}
