using UnityEngine;
using UnityEngine.UI;
using Platform.MissionSystem;
using Platform.Logging;
using EncounterMap.Popups;
using UI.InfoPopups;

public class QuestSlotUI : MonoBehaviour
{
	//lets us play the button pulse
	public Animator m_animator;
	//lets us play the checkmark animation
	public Animator m_checkmarkAnimator;
	//in Progress Plate
	public Image m_PlateImageInProgress;
	//Quest Defined and Ready Plate
	public Image m_PlateImageReady;
	//Quest Complete Plate
	public Image m_PlateImageComplete;
	//Confirm Flag
	public Image m_lootImageHousing;

	//Quest Description Text
	public Text m_BonusMissionDescText;
	//Counter Text
	public Text m_CollectCount;
	//Reward Counter Image
	public Image m_RewardImage;
	//Reward Counter Text
	public Text m_RewardText;

	//"Next" button to claim the quest reward
	public Button m_CompleteButton;
	//The image component of the "Next" button
	public Image m_CompleteButtonImage;
	//The text component on the "Next" button
	public Text m_CompleteButtonText;
	//the object that is shown when the button is disabled
	public GameObject m_CompleteButtonDisabledObject;

	//Checkmark
	public Image m_CheckImage;

	public GameObject m_CounterHousing;

	//Name of the toggle for the pulse animation
	public string m_completePulseAnimation = "NextButtonSmallPulse";

	//The time of the complete animation for the next button
	[SerializeField]
	private float m_completedAnimationTime = 0.75f;

	Platform.MissionSystem.MissionProgress m_pMission;
	MissionArcProgress m_missionArcProgress;
	QuestUI m_QuestUI;

	//set when we need to update the content of the info popup, but it's not set yet
	InfoPopupBaseContentSetter m_popupContentSetter;

	private void Start()
	{
		m_QuestUI = GameObjectTools.GetComponentInParent<QuestUI>( this.gameObject, true );
		MissionArcProgress.sm_OnGoalState += OnGoalState;
		MissionArcProgress.sm_OnMissionState += OnMissionState;
	}

	public void InitQuestSlotUI( Platform.MissionSystem.MissionArcProgress a_arc, Platform.MissionSystem.MissionProgress a_pProgress )
	{
		m_missionArcProgress = a_arc;

		if ( m_popupContentSetter == null )
		{
			//get the content setter here because we know the object is active at this point
			//if we try to get it in Awake, the child object might not be active yet.
			m_popupContentSetter = GameObjectTools.GetComponentThatImplements<InfoPopupBaseContentSetter>( m_RewardImage.gameObject );
		}

		m_pMission = a_pProgress;
		m_QuestUI = GameObjectTools.GetComponentInParent<QuestUI>( this.gameObject, true );
		UpdateQuestSlotUI(true);
	}

	public void UpdateQuestSlotUI(bool a_open)
	{
		if(m_pMission != null && m_pMission.mission != null)
		{
			//update description texts
			if(m_BonusMissionDescText != null)
			{
				string goodDesc = m_pMission.mission.description.Text;

				if(m_pMission.mission.goals.Length > 0)
				{
					goodDesc = m_pMission.mission.goals[ 0 ].goalDesc.Text;
				}
				m_BonusMissionDescText.text = goodDesc;
			}

			//update counter
			if(m_CollectCount != null)
			{
				int completed = 0;
				foreach(GoalProgress goalProgress in m_pMission.goalProgress)
				{
					if( goalProgress.completed )
					{
						completed++;
					}
				}

				int progressEventCount = 0;
				if ( m_pMission.goalProgress.Count > 0 )
				{
					progressEventCount = m_pMission.goalProgress[0].eventCount;
				}

				int missionEventCount = 0;
				if ( m_pMission.mission.goals.Length > 0 )
				{
					missionEventCount = m_pMission.mission.goals[ 0 ].eventCount;
				}

				progressEventCount = Mathf.Clamp( progressEventCount, 0, missionEventCount );

				m_CollectCount.text = progressEventCount
					+ "/"
					+ missionEventCount;
			}
			
			//set the rewards from the first indexed to keep track of. (no utility for multiple first rewards)
			UpdateUIFromProgress(a_open);

			ResultList resultList = m_pMission.mission.FinishResults;
			EventParticipant instance = MissionManager.Instance.GetEventParticipant();
			
			if( resultList != null && resultList.m_results != null && resultList.m_results.Count > 0 )
			{
				IRewardResult resultReward = null;
				//if this is a random result choose whatever one was randomly determined for us.
				RandomResultListResult randomResult = resultList.m_results[0] as RandomResultListResult;
				if( randomResult != null )
				{
					resultReward = randomResult.RewardResult;
				}

				//find the first result whose conditions are met
				int conditionIndex = -1;
				for ( int i = 0; (i < resultList.m_results.Count) && (conditionIndex == -1); ++i )
				{
					Result result = resultList.GetResult(i);
					if ( result == null )
					{
						continue;
					}
					
					if ( result.TestConditions( instance ) == true )
					{
						conditionIndex = i;
					}
				}

				//if we didn't meet the last condition, then we have no option but to default to the first one
				if ( conditionIndex == -1 )
				{
					conditionIndex = 0;
				}

				//if we don't yet have our reward result
				if ( resultReward == null )
				{
					//get the result at the condition index or whatever default one is left
					resultReward = resultList.m_results[ conditionIndex ] as IRewardResult;
				}

				if ( resultReward != null )
				{
					m_RewardImage.sprite = resultReward.GetIcon();
					int quantityAmount = resultReward.GetQuantity();
					m_RewardText.text = "x" + quantityAmount;

					if(m_popupContentSetter != null)
					{
						//display specifically for loot containers if we are dealing with one
						if(resultReward is AddContainerResult && (resultReward as AddContainerResult).LootContainerObj != null)
						{
							LootContainer prefabContainer = (resultReward as AddContainerResult).LootContainerObj;

							//we want to use the container's display data if we can.
							PopupDisplayData displayData = prefabContainer.GetComponent<PopupDisplayData>();
							if(displayData != null)
							{
								m_popupContentSetter.TitleString = displayData.DisplayName.Text;
								m_popupContentSetter.ContentString = displayData.Desciption.Text;
							}
							else
							{
								m_popupContentSetter.TitleString = resultReward.GetName();
								m_popupContentSetter.ContentString = resultReward.GetDesc();
							}
						}
						else
						{
							m_popupContentSetter.TitleString = resultReward.GetName();
							m_popupContentSetter.ContentString = resultReward.GetDesc();
						}
					}
				}
			}
		}
	}

	private void UpdateUIFromProgress(bool a_open)
	{
		m_PlateImageInProgress.gameObject.SetActive(false);
		m_PlateImageReady.gameObject.SetActive(false);
		m_PlateImageComplete.gameObject.SetActive(false);

		m_BonusMissionDescText.gameObject.SetActive(false);
		m_CollectCount.gameObject.SetActive(false);
		m_RewardImage.gameObject.SetActive(false);
		m_RewardText.gameObject.SetActive(false);

		m_CompleteButton.gameObject.SetActive( true );
		m_CompleteButtonText.gameObject.SetActive( true );
		m_CompleteButtonImage.gameObject.SetActive( true );

		m_CompleteButtonText.text = m_QuestUI.m_CompleteButtonLocalizationText.Text;

		m_CheckImage.gameObject.SetActive(false);
		m_CompleteButtonDisabledObject.SetActive(true);

		m_CounterHousing.SetActive( true );

		//this keeps the UI from pulsing while the checkmark animation is playing.
		m_animator.enabled = false;
		//this make sure the checkmark animator is disabled by default. it get's turned on later if the animation is needed.
		m_checkmarkAnimator.enabled = false;
		m_lootImageHousing.enabled = true;

		if(m_pMission.IsFinished)
		{
			m_PlateImageComplete.gameObject.SetActive(true);
			m_CheckImage.gameObject.SetActive(true);
			m_BonusMissionDescText.gameObject.SetActive( true );

			m_CounterHousing.SetActive( false );

			m_CompleteButton.gameObject.SetActive( false );
			m_CompleteButtonText.gameObject.SetActive( false );
			m_CompleteButtonImage.gameObject.SetActive( false );

			m_lootImageHousing.enabled = false;
			m_checkmarkAnimator.enabled = true;

			//if it's not open we want to play checkmark anim
			if(a_open == false)
			{
				m_checkmarkAnimator.SetTrigger("CheckmarkComplete");
			}
		}
		else if(m_pMission.IsComplete)
		{
			m_animator.enabled = true;

			//Collectible's Complete
			m_CompleteButton.interactable = true;
			
			m_PlateImageReady.gameObject.SetActive(true);
			
			m_BonusMissionDescText.gameObject.SetActive(true);
			m_CollectCount.gameObject.SetActive(true);
			m_RewardImage.gameObject.SetActive(true);
			m_RewardText.gameObject.SetActive(true);


			//Enables next button
			m_CompleteButtonDisabledObject.SetActive( false );
		}
		else
		{
			//In-Progress
			
			//complete states
			m_CompleteButton.interactable = false;
			
			//panels set
			
			m_PlateImageInProgress.gameObject.SetActive(true);
			
			m_BonusMissionDescText.gameObject.SetActive( true );
			m_CollectCount.gameObject.SetActive( true );
			m_RewardImage.gameObject.SetActive( true );
			m_RewardText.gameObject.SetActive( true );
		}
	}
	
	private void OnDestroy()
	{
		MissionArcProgress.sm_OnGoalState -= OnGoalState;
		MissionArcProgress.sm_OnMissionState -= OnMissionState;
	}

	private void OnMissionState(MissionArcProgress a_pInstance, MissionProgress a_pMission)
	{
		if(a_pMission == m_pMission)
		{
			UpdateQuestSlotUI(false);
		}
	}
	
	private void OnGoalState( MissionArcProgress a_pInstance, MissionProgress a_pMission, GoalProgress a_pProgress )
	{
		//update Quest UI due to changing goal progress
		if(a_pMission == m_pMission)
		{
			UpdateQuestSlotUI(false);
		}
	}

	//Event handler for when a player clicks on the complete button
	public void OnCompleteButtonClicked()
	{
		if ( m_QuestUI.RewardWindowOpen || m_QuestUI.AnimatingCompleteButton )
		{
			return;
		}

		m_QuestUI.AnimatingCompleteButton = true;

		MissionManager.Instance.FinishMission( m_missionArcProgress, m_pMission );

		UpdateUIFromProgress(false);

		//play reward overlay after the complete animation
		Invoke( "ShowReward", m_completedAnimationTime );
	}

	private void ShowReward()
	{
		//show reward after waiting for animation to happen.
		m_QuestUI.AnimatingCompleteButton = false;
		m_QuestUI.LaunchRewardOverlay( m_pMission.mission.FinishResults.m_results, false, false );
	}
}
