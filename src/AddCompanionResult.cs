/*
 * Defines a reward result that grants one companion character identified by a prefab template ID.
 * Display accessors load the prefab via the asset cacher and read the Character component's icon,
 * name, description and rarity. RunResult builds a persisted companion record from the prefab's
 * CompanionCharacter (rarity, evolution, type, abilities) and adds it to player data with the
 * analytics reason and transaction type. It then saves and records the reward. GetLootData builds
 * a similar record at evolution 0 for display on a companion loot card.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddCompanionResult : Result, IRewardResult
{
    [TemplateIDField(typeof(GameObject), "Companion", "Companion.")]
    public int m_CompanionTID = 0;


    public string GetAnalyticsName()
    {
        if(m_CompanionTID == 0)
        {
            return "companion";
        }

        return m_CompanionTID.ToString();
    }

    GameObject GetCompanionPrefab()
    {
        if (m_CompanionTID == 0)
        {
            return null;
        }

        return AssetCacher.Instance().CacheAsset(m_CompanionTID, 1, AssetCacher.FlushMethod.Remove);
    }

    public Sprite GetIcon()
    {
        GameObject obj = GetCompanionPrefab();
        if (obj == null)
        {
            return null;
        }

        return obj.GetComponent<Character>().m_Icon;
    }

    /// <summary>
    /// Always one companion per run; this is also the count given to reward data.
    /// </summary>
    public int GetQuantity()
    {
        return 1;
    }

    public string GetDesc()
    {
        GameObject obj = GetCompanionPrefab();
        if (obj == null)
        {
            return null;
        }

        return obj.GetComponent<Character>().m_sDisplayDesc.Text;
    }

    public string GetName()
    {
        GameObject obj = GetCompanionPrefab();
        if (obj == null)
        {
            return null;
        }

        return obj.GetComponent<Character>().m_sDisplayName.Text;
    }

    public RarityTier GetRarity()
    {
        GameObject obj = GetCompanionPrefab();
        if (obj == null)
        {
            return RarityTier.INVALID;
        }

        return obj.GetComponent<Character>().m_eRarity;
    }

    public string GetLoggingName()
    {
        return "TID:" + m_CompanionTID;
    }

    public override bool RunResult(EventParticipant a_participant)
    {
        // Grab the player data.
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();
        if(pPlayerData == null)
        {
            Logger.LogWarning("AddCompanionResult", "pPlayerData is null.");
            return false;
        }

        // Grab the emitter companion.
        PersistManager.Companion companion = new PersistManager.Companion("TID:" + m_CompanionTID);
        GameObject prefab = GetCompanionPrefab();
        
        if(prefab == null)
        {
            Logger.LogWarning("AddCompanionResult", "m_pCompanionPrefab is null.");
            return false;
        }
        
        // Make sure the prefab has the proper components.
        CompanionCharacter pCompanion = prefab.GetComponent<CompanionCharacter>();
        if(pCompanion == null)
        {
            Logger.LogError("AddCompanionResult", "Prefab is missing CompanionCharacter component.");
            return false;
        }
        
        // Store rarity, evolution level, type, and abilities for this character.
        companion.m_eRarity = pCompanion.m_eRarity;
        companion.SetEvolution(pCompanion.EvolutionLevel);
        companion.m_eCharacterType = pCompanion.m_eType;
        // Abilities are picked with argument 0.0f, the same call GetLootData makes.
        companion.m_Abilities = pCompanion.PickAbilities(0.0f);

        // Add to the player data.

        // Get the Analytic Data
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
            Logger.LogError("AddCompanionResult", "AddCompanionResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }
        pPlayerData.AddCompanion(e_TransactionType, e_Reason, companion);

        // The save happens right after the companion is added and before the reward is recorded in
        // reward data.
        PersistManager.Instance().SavePlayerData(false);

        // Add the name and count to the current reward data.
        RewardData pRewardData = a_participant.GetDataByType<RewardData>();
        if (pRewardData != null)
        {
            pRewardData.AddReward(this, GetQuantity());
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        if (m_CompanionTID == 0)
        {
            Logger.LogWarning("AddCompanionResult", "TemplateID is null");
            return null;
        }

        GameObject obj = GetCompanionPrefab();
        CompanionCharacter script = obj.GetComponent<CompanionCharacter>();

        PersistManager.Companion temp = new PersistManager.Companion("TID:" + m_CompanionTID);
        // The loot preview always shows evolution 0, while RunResult uses the prefab's
        // EvolutionLevel.
        temp.SetEvolution(0);
        temp.m_eRarity = GetRarity();
        temp.m_eCharacterType = script.GetComponent<Character>().m_eType;
        temp.m_Abilities = script.PickAbilities(0.0f);
        return temp;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.COMPANION;
    }
}
