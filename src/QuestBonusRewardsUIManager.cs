/*
 * Keeps the rewards whose conditions pass for the current event participant and that implement
 * IRewardResult, then fills the serialized slots in order and hides any slots left over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Platform.Logging;
using UI.UIAnimations;

public class QuestBonusRewardsUIManager : MonoBehaviour 
{
	[SerializeField]private QuestRewardSlotUI[] m_RewardSlots;

	private List<Result> m_rewards;
	
	public void InitQuestBonusRewardsUI (List<Result> a_Rewards)
	{
		m_rewards = a_Rewards;
		UpdateQuestRewardsUI ();
	}

	public void UpdateQuestRewardsUI ()
	{
		List<IRewardResult> filteredRewards = new List<IRewardResult>();

		EventParticipant participant = MissionManager.Instance.GetEventParticipant();
		
		foreach( Result reward in m_rewards)
		{
			// Null entries are skipped.
			if( reward == null) continue;

			if(!reward.TestConditions (participant) )
			{
				continue;
			}
			
			if( reward as IRewardResult != null)
			{
				filteredRewards.Add( reward as IRewardResult );
			}
		}
		
		int i = 0;

		// Example: 3 rewards pass and there are 5 slots, so slots 0 to 2 are filled and shown and
		// slots 3 and 4 hidden; rewards beyond the slot count are not shown.
		foreach ( QuestRewardSlotUI rewardObj in m_RewardSlots)
		{
			if(i < filteredRewards.Count)
			{
				rewardObj.InitQuestRewardSlotUI (filteredRewards [i++]);
				rewardObj.gameObject.SetActive (true);
			}
			else
			{
				rewardObj.gameObject.SetActive (false);
			}
		}
	}
}
