/*
 * Matches a configured quest item template against either a targeted GameObject or a persisted
 * quest item record on the participant. On a match, it also sets eventCount on any
 * GoalProgressEventData to the player's current count of that item. Targets are checked first, and
 * the first match returns immediately.
 */
using UnityEngine;
using Platform.MissionSystem;

public class QuestItemRequirement : Requirement
{
    [TemplateIDField(typeof(GameObject), "Quest Item", "Quest Item.")]
    public int m_QuestItemTID;

	public QuestItemRequirement()
	{
	}

	/// <summary>
	/// Either data type is enough for validation; TestRequirement tries the targets first and then
	/// the quest item record.
	/// </summary>
	public override bool ValidateRequirement(EventParticipant a_participant)
    {
        return ((a_participant.GetDataByType<TargetData>() != null) || (a_participant.GetDataByType<PersistManager.QuestItemData>() != null));
    }

	public override bool TestRequirement(EventParticipant a_participant)
	{
        // A template ID of 0 means unset and fails with an error before any data is read.
        if (0 == m_QuestItemTID)
        {
            Platform.Logging.Logger.LogError("QuestItemReq", "m_QuestItem is null.");
            return (false);
        }
        
        TargetData pTargetData = a_participant.GetDataByType<TargetData>();
        if (null != pTargetData && null != pTargetData.m_pTargets)
        {
            // Null targets and targets without a TemplateID are skipped; the first target whose ID
            // equals m_QuestItemTID wins.
            foreach (GameObject pTarget in pTargetData.m_pTargets)
            {
                if (null == pTarget) { continue; }

                TemplateID pTemplateID = pTarget.GetComponent<TemplateID>();
                if (null == pTemplateID) { continue; }

                if ((int)pTemplateID == m_QuestItemTID)
                {
                    GoalProgressEventData pGoalProgressEventData = a_participant.GetDataByType<GoalProgressEventData>();
                    if (null != pGoalProgressEventData)
                    {
                        // The count is read from persisted player data for this template, not
                        // taken from the event.
                        pGoalProgressEventData.progress.eventCount = PersistManager.Instance().GetPlayerData().GetQuestItemCount((int)m_QuestItemTID);
                    }
                    return (true);
                }
            }
        }

        PersistManager.QuestItemData pQuestItem = a_participant.GetDataByType<PersistManager.QuestItemData>();
        if (null != pQuestItem && null != pQuestItem.m_QuestItem)
        {
            // Quest item records store prefab IDs as "TID:<id>", e.g. "TID:42", so the template ID
            // is formatted the same way; CompareTo returning 0 means the strings are equal.
            string str = "TID:" + m_QuestItemTID;

            if (0 == pQuestItem.m_QuestItem.m_prefabID.CompareTo(str))
            {
                GoalProgressEventData pGoalProgressEventData = a_participant.GetDataByType<GoalProgressEventData>();
                if (null != pGoalProgressEventData)
                {
                    pGoalProgressEventData.progress.eventCount = PersistManager.Instance().GetPlayerData().GetQuestItemCount((int)m_QuestItemTID);
                }
                return (true);
            }
        }
		
		return (false);
	}

    /// <summary>
    /// Returns the first QuestItemRequirement in the list, or null when there is none.
    /// </summary>
    static public QuestItemRequirement FindRequirement( RequirementList a_pList )
    {
      foreach( Requirement pReq in a_pList.m_requirements )
      {
        if( pReq is QuestItemRequirement )
          return (QuestItemRequirement)pReq;
      }

      return null;
    }
}
