/*
 * Defines a reward result that grants the player a number of cloaked beacons of one prefab.
 * Display accessors (icon, name, description) load the prefab by template ID through the asset
 * cacher and read its Image and BeaconBehavior components, returning null when the ID is 0.
 * RunResult takes the analytics reason and transaction type from the participant and adds the
 * beacons to player data. It then notifies the beacon spawn RNG, writes the count into the loot
 * log and reward data, and saves. GetLootData packs quantity, icon and localized texts into
 * CurrencyData for a currency loot card.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddBeaconResult : Result, IRewardResult
{
    [TemplateIDField(typeof(GameObject),"Beacon prefab", "Beacon prefab.")]
    public int m_BeaconTID = 0;
    /// <summary>
    /// Count granted per run; passed unchanged to player data, the loot log, reward data and
    /// GetQuantity.
    /// </summary>
    public int m_nBeacons = 1;

    /// <summary>
    /// Returns "beacon" when no prefab is set, otherwise the decimal TID, e.g. 42 gives "42".
    /// </summary>
    public string GetAnalyticsName()
    {
        if (m_BeaconTID == 0)
        {
            return "beacon";
        }

        return m_BeaconTID.ToString();
    }

    public RarityTier GetRarity()
    {      
        return RarityTier.INVALID;
    }

    /// <summary>
    /// Shared by every display accessor; each call goes through AssetCacher with the Remove flush
    /// method instead of keeping the prefab in a field.
    /// </summary>
    GameObject GetBeaconPrefab()
    {
        if (m_BeaconTID == 0)
        {
            return null;
        }

        return AssetCacher.Instance().CacheAsset(m_BeaconTID, 1, AssetCacher.FlushMethod.Remove);
    }

    public Sprite GetIcon()
    {
        GameObject obj = GetBeaconPrefab();
        if (obj == null)
        {
            return null;
        }

        // The sprite comes from a UI Image on the prefab root; without one an error is logged and
        // null is returned.
        UnityEngine.UI.Image image = obj.GetComponent<UnityEngine.UI.Image>();
        if (image != null)
        {
            return image.sprite;
        }
        else
        {
            Logger.LogError("AddBeaconResult", "Beacon object needs an image component!");
            return null;
        }
    }

    public int GetQuantity()
    {
        return m_nBeacons;
    }

    public LocalizationText GetDescText()
    {
        GameObject obj = GetBeaconPrefab();
        if (obj == null)
        {
            return null;
        }

        BeaconBehavior behavior = obj.GetComponent<BeaconBehavior>();
        if (behavior != null)
        {
            return behavior.Description;
        }

        return null;
    }

    /// <summary>
    /// GetDescText silently returns null here, but this method logs an error and yields an empty
    /// string when BeaconBehavior is missing; a missing prefab still yields null.
    /// </summary>
    public string GetDesc()
    {
        GameObject obj = GetBeaconPrefab();
        if (obj == null)
        {
            return null;
        }

        BeaconBehavior behavior = obj.GetComponent<BeaconBehavior>();
        if (behavior != null)
        {
            return behavior.Description.Text;
        }
        else
        {
            Logger.LogError("AddBeaconResult", "Beacon object must contain a BeaconBehavior script!");
            return string.Empty;
        }
    }

    public LocalizationText GetNameText()
    {
        GameObject obj = GetBeaconPrefab();
        if (obj == null)
        {
            return null;
        }

        BeaconBehavior behavior = obj.GetComponent<BeaconBehavior>();
        if (behavior != null)
        {
            return behavior.Name;
        }

        return null;
    }

    public string GetName()
    {
        GameObject obj = GetBeaconPrefab();
        if (obj == null)
        {
            return null;
        }

        BeaconBehavior behavior = obj.GetComponent<BeaconBehavior>();
        if (behavior != null)
        {
            return behavior.Name.Text;
        }
        else
        {
            Logger.LogError("AddBeaconResult", "Beacon object must contain a BeaconBehavior script!");
            return string.Empty;
        }
    }

    public string GetLoggingName()
    {
        return "TID:" + m_BeaconTID;
    }

    /// <summary>
    /// Returns false only when player data is absent; a missing analytics record is logged and the
    /// defaults Unknown and Loot are used.
    /// </summary>
    public override bool RunResult(EventParticipant a_participant)
    {
        // Grab the player data.
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();
        if (pPlayerData == null)
        {
            Logger.LogWarning("AddBeaconResult", "pPlayerData is null.");
            return false;
        }

        AnalyticsParticipantData analyticData = a_participant.GetDataByType<AnalyticsParticipantData>();
        var e_Reason = EconomyEventReason.Unknown;
        var e_TransactionType = EconomyEventTransactionType.Loot;

        if (analyticData != null)
        {
            e_Reason = analyticData.Reason;
            e_TransactionType = analyticData.TransactionType;
        }
        else
        {
            Logger.LogError("AddBeaconResult", "AddBeaconResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }

        pPlayerData.AddCloakedBeacon(e_TransactionType, e_Reason, m_nBeacons, m_BeaconTID);
        // Called once per run, whatever m_nBeacons is.
        BeaconSpawnRNG.Instance().BeaconCollected();

        // Set the quanity field of the loot results.
        LootResultData DetailedLog = a_participant.GetDataByType<LootResultData>();
        if(DetailedLog != null)
        {
            DetailedLog.m_pResult.m_nQuanity = m_nBeacons;
        }

        // Add the name and count to the current reward data.
        RewardData pRewardData = a_participant.GetDataByType<RewardData>();
        if (pRewardData != null)
        {
            pRewardData.AddReward(this, m_nBeacons);
        }

        // Saving comes last, after the loot log and reward data are filled.
        PersistManager.Instance().SavePlayerData(false);

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        CurrencyData temp = new CurrencyData(GetQuantity(), GetIcon(), GetNameText(), GetDescText());
        return temp;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.CURRENCY;
    }
}
