using UnityEngine;
using Platform.MissionSystem;
using System.Collections.Generic;
using Platform.Logging;

public class QuestSlotUIManager : MonoBehaviour
{
	//these are our actual mission slot UIs
	public QuestSlotUI[] m_QuestSlotUIs;
	//manager for the bonus rewards UI
	public QuestBonusRewardsUIManager m_QuestRewardSlotUIManager;
	
	//we just want to go through and set the search contents of each slot ui to the params coming in
	//this is called from the QuestUI Updateuientries()
	public void UpdateMissionSlotsUI( )
	{
		
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		List<MissionArcProgress> dailyMissionArcs = playerData.GetDailyMissionArcs();
		if(dailyMissionArcs == null)
		{
			//< or could log an error... doing this since it's not necessarily an error to have zero active daily missions
			return;
		}
		
		int nSlot = 0;
		List<Result> collectibleResults= new List<Result>();
		foreach ( MissionArcProgress missionArc in dailyMissionArcs )		
		{
			//collate all collectible rewards
			
			MissionArcTemplate missionArcTemplate = missionArc.MissionArc;
			List<MissionProgress> listOfProgress = new List<MissionProgress>();

			if ( missionArcTemplate.results != null && missionArcTemplate.results.m_results != null )
			{
				foreach ( Result result in missionArcTemplate.results.m_results)
				{
					collectibleResults.Add( result );
				}
			}
			else //not an error, just a warning.
			{
				Platform.Logging.Logger.LogWarning( "QuestSlotUIManager", "Mission arc " + missionArcTemplate.displayName.Text + " id[ " + missionArcTemplate.ArcID + "] has no results!" );
			}



			
			foreach ( MissionProgress missionProgress in missionArc.MissionProgress )
			{
				//go through and collect all collectibles
				listOfProgress.Add(missionProgress);


				foreach ( Result resultReward in missionProgress.mission.CompletionResults.m_results )
				{
					collectibleResults.Add( resultReward );
				}

				foreach ( Result resultReward in missionProgress.mission.FinishResults.m_results )
				{
					collectibleResults.Add( resultReward );
				}
			}
			
			if(nSlot < m_QuestSlotUIs.Length)
			{
				QuestSlotUI slotUI = m_QuestSlotUIs[nSlot];
				slotUI.InitQuestSlotUI( missionArc, listOfProgress[0] );
				
				slotUI.gameObject.SetActive( true );
				nSlot++;
			}
		}
		
		//set up daily rewards now.
		m_QuestRewardSlotUIManager.InitQuestBonusRewardsUI( MissionManager.Instance.BonusDailyCompletionLoot );
		
		
	}
}
