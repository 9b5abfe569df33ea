/*
 * Defines a reward result that grants one companion egg identified by a prefab template ID.
 * Display accessors read the CompanionEgg component of the cached prefab. RunResult adds the egg
 * to player data under the key "TID:" plus the ID. On success it saves, records the reward and
 * refreshes the crew catalog grid if that UI exists; on failure it lists this result in the reward
 * data's failed rewards.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddEggResult : Result, IRewardResult
{
	[TemplateIDField(typeof(GameObject), "Egg item", "Egg item")]
	public int m_eggTID = 0;

    public RarityTier GetRarity()
    {
        return RarityTier.INVALID;
    }

    public string GetAnalyticsName()
    {
        if (m_eggTID == 0)
        {
            return "egg";
        }

        return m_eggTID.ToString();
    }

    public Sprite GetIcon()
    {
        GameObject obj = GetPrefabFromTID();
        if (obj == null)
            return null;

        return obj.GetComponent<CompanionEgg>().m_Icon;
    }

    public int GetQuantity()
    {
        return 1;
    }

    public string GetDesc()
    {
        GameObject obj = GetPrefabFromTID();
        // A missing prefab yields an empty name or description rather than null.
        if (obj == null)
            return string.Empty;

        return obj.GetComponent<CompanionEgg>().m_DisplayDesc.Text;
    }

    public string GetName()
    {
        GameObject obj = GetPrefabFromTID();
        if (obj == null)
            return string.Empty;

        return obj.GetComponent<CompanionEgg>().m_DisplayName.Text;
    }

    public string GetLoggingName()
    {
        return "TID:" + m_eggTID;
    }

    public override bool RunResult(EventParticipant a_participant)
    {
        // Grab the player data.
        PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();
        if (pPlayerData == null)
        {
            Logger.LogWarning("AddEggResult", "pPlayerData is null.");
            return false;
        }

        // Returns false for TID 0 before any analytics lookup.
        if (m_eggTID == 0)
        {
            Logger.LogWarning("AddEggResult", "m_eggTID is null.");
            return false;
        }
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
            Logger.LogError("AddEggResult", "AddEggResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect");
        }
        // AddEgg receives a count of 1; when it returns false nothing is saved, yet RunResult
        // still returns true, so the failure shows only through m_failedRewards.
        if (!pPlayerData.AddEgg(e_TransactionType, e_Reason, "TID:" + m_eggTID, 1))
        {
            RewardData pRewardData = a_participant.GetDataByType<RewardData>();
            if (pRewardData != null)
            {
                pRewardData.m_failedRewards.Add(this);
            }
        }
        else
        {
            PersistManager.Instance().SavePlayerData(false);

            // Add the name and count to the current reward data.
            RewardData pRewardData = a_participant.GetDataByType<RewardData>();
            if (pRewardData != null)
            {
                pRewardData.AddReward(this, GetQuantity());
            }
            // The refresh is skipped when the crew catalog UI has no instance.
            if((UI.Crew.CrewCatalogUI.Instance != null))
            {
                UI.Crew.CrewCatalogUI.Instance.RefreshCrewGrid();
            }
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        if (m_eggTID == 0)
        {
            Logger.LogWarning("AddEggResult", "m_eggTID is null.");
            return false;
        }
        // The preview egg uses the same "TID:" key and count 1 as RunResult, e.g. TID 5 gives
        // "TID:5".
        PersistManager.Egg egg = new PersistManager.Egg("TID:" + m_eggTID, 1);
        return egg;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        // Eggs use the companion card type.
        return LootReward.CARD_TYPE.COMPANION;
    }

    public GameObject GetPrefabFromTID()
    {
        return AssetCacher.Instance().CacheAsset(m_eggTID, 1, AssetCacher.FlushMethod.Remove);
    }
}
