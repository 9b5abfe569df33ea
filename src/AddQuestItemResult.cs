/*
 * Configures a reward that grants a quest item, identified by a template ID, and supplies the
 * name, description, icon and loot data that reward screens read through IRewardResult. The
 * display getters load the prefab through AssetCacher and read its QuestItemBehavior; they return
 * null or empty text when the ID is 0. RunResult adds the item to the persisted player data and
 * raises a mission arc event that carries a QuestItem record. It then saves and writes the amount
 * into any loot and reward data attached to the participant.
 */
using System;
using UnityEngine;

/// <summary>
/// Grants the participant a Quest Item
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class AddQuestItemResult : SpaceCatsResult, IRewardResult
{
	/// <summary>
	/// Template ID of the quest item prefab. A value of 0 means no item is set, and every getter
	/// and RunResult check for 0 before loading the prefab.
	/// </summary>
	[TemplateIDField(typeof(GameObject), "Quest item", "Quest item")]
    public int m_questItemTID;
    /// <summary>
    /// Count granted per run. It is also the quantity shown and stored in the QuestItem record.
    /// </summary>
    public int m_amount = 1;

    public string GetAnalyticsName()
    {
        // With no item set, the generic label "questItem" is returned instead of "0".
        if (m_questItemTID == 0){
            return "questItem";
        }else{
            return m_questItemTID.ToString();
        }
    }

    public RarityTier GetRarity() { return RarityTier.INVALID; }

    public Sprite GetIcon()
    {
        if(m_questItemTID != 0)
            return GetPrefabFromTID().GetComponent<QuestItemBehavior>().Sprite;
        else
        {
            return null;
        }
    }

    public int GetQuantity()
    {
        return m_amount;
    }

    public string GetDesc()
    {
        if(m_questItemTID != 0)
            return GetPrefabFromTID().GetComponent<QuestItemBehavior>().Description.Text;
        else
        {
            return string.Empty;
        }
    }

    public string GetName()
    {
        if (m_questItemTID != 0)
            return GetPrefabFromTID().GetComponent<QuestItemBehavior>().DisplayName.Text;
        else
        {
            return string.Empty;
        }
    }

    public string GetLoggingName()
    {
        return "TID:" + m_questItemTID;
    }
    
    //Does the actual adding of the quest item
    public override bool RunResult(EventParticipant a_participant)
    {
        // Returns before any player data is touched, so an unset ID grants nothing and reports
        // failure.
        if(m_questItemTID == 0)
        {
            Platform.Logging.Logger.LogWarning("AddQuestItemResult", "m_questItemTID is null.");
            return false;
        }

        Platform.Logging.Logger.LogStatus("AddQuestItemResult", 
            String.Format("Adding {1}, Count: {0}",
            m_amount.ToString(),
            m_questItemTID));

        PersistManager.Instance().GetPlayerData().AddQuestItem(GetPrefabFromTID(), m_amount);
        PersistManager.QuestItemData questItemData = new PersistManager.QuestItemData();
        // Builds the same "TID:<id>" record that GetLootData returns; the argument 0 plays no part
        // in the shown GetLootData.
        questItemData.m_QuestItem = (PersistManager.QuestItem)GetLootData(0);
        // The QuestItemData is attached to the mission manager's own participant, not to
        // a_participant, and the arc event is raised with that same participant.
        EventParticipant missionParticipant = MissionManager.Instance.GetEventParticipant();
        missionParticipant.AddData(questItemData);
        MissionManager.Instance.RaiseMissionArcEvent(new QuestItemEvent(), missionParticipant);

        // Saved after both the inventory change and the mission event, before the loot and reward
        // records are updated.
        PersistManager.Instance().SavePlayerData();

        LootResultData lootData = a_participant.GetDataByType<LootResultData>();
        if (lootData != null)
        {
            lootData.m_pResult.m_nQuanity = m_amount;
        }

        //Update RewardData if it exists
        RewardData rewardData = a_participant.GetDataByType<RewardData>();
        if (rewardData != null)
        {
            rewardData.m_rewards.Add(new RewardData.RewardResultData(this, m_amount));
        }

        return true;
    }

    public object GetLootData(int a_generatingTid)
    {
        if(m_questItemTID != 0)
        {
            // For example, ID 42 with amount 3 gives QuestItem("TID:42", 3).
            PersistManager.QuestItem pQuestItem = new PersistManager.QuestItem("TID:" + m_questItemTID.ToString(), m_amount);
            return pQuestItem;
        }
        else
            return null;
    }

    public LootReward.CARD_TYPE GetCardType()
    {
        return LootReward.CARD_TYPE.QUEST;
    }

    public GameObject GetPrefabFromTID()
    {
        return AssetCacher.Instance().CacheAsset(m_questItemTID);
    }
}
